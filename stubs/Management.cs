// Stand-in for WMI (System.Management): it reports the devices that the host lists, instead of
// asking Windows. It holds no device values of its own.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass
    {
        // The machine's devices, as the host lists them.
        public static List<ManagementObject> Devices { get; } = new List<ManagementObject>();

        private readonly string m_ClassName;

        public ManagementClass(string className)
        {
            m_ClassName = className;
        }
        /// <summary>
        /// Returns the listed devices of this class: those whose path names it, as in
        /// \\.\root\cimv2:Win32_DiskDrive.DeviceID="...".
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection instances = new ManagementObjectCollection();
            foreach (ManagementObject mo in Devices)
            {
                if (mo.ToString().Contains(":" + m_ClassName + "."))
                {
                    instances.Add(mo);
                }
            }
            return instances;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        private readonly string m_Path;

        public ManagementObject(string path)
        {
            m_Path = path;
        }
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        // The object's WMI path.
        public override string ToString()
        {
            return m_Path;
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> m_Properties = new Dictionary<string, PropertyData>();

        public void Add(string propertyName, object propertyValue)
        {
            m_Properties[propertyName] = new PropertyData(propertyValue);
        }
        // A property that the device does not list reads as null.
        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                return m_Properties.TryGetValue(propertyName, out data) ? data : new PropertyData(null);
            }
        }
    }

    public class PropertyData
    {
        public PropertyData(object value)
        {
            Value = value;
        }
        public object Value { get; private set; }
    }
}
