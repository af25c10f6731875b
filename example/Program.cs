// Plays the AutoCAD host's part on the stand-ins in stubs/: it lists the machine's devices, puts
// the Rand_Flag settings into the open drawing, runs a typed command from the loaded ACAD2009
// assembly and prints the drawing's Hardware_Id record.
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- COMMAND [ITEM ...]");
                return 2;
            }
            ListDevice("Win32_Processor", "CPU0", "ProcessorId", "BFEBFBFF000906EA");
            ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE0", "Model", "WDC WD10EZEX-08WN4A0", "SerialNumber", "     WD-WCC6Y3KL7N2P");
            ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE1", "Model", "Samsung SSD 860 EVO 500GB", "SerialNumber", "S3Z2NB0K_712345E.");
            ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE2", "Model", "KINGSTON SA400S37240G", "SerialNumber", "50026B7782A1C3D4");
            string[] items = new string[args.Length - 1];
            Array.Copy(args, 1, items, 0, items.Length);
            PutRandFlag(items);
            if (!RunCommand(args[0]))
            {
                Console.WriteLine("Unknown command \"" + args[0] + "\".");
                return 1;
            }
            foreach (TypedValue value in ReadHardwareId())
            {
                Console.WriteLine(value.TypeCode + " " + value.Value);
            }
            return 0;
        }
        /// <summary>
        /// Lists a device of the given WMI class, with its properties given as name, value, ...
        /// </summary>
        public static void ListDevice(string className, string deviceId, params string[] properties)
        {
            ManagementObject mo = new ManagementObject(@"\\.\root\cimv2:" + className + ".DeviceID=\"" + deviceId + "\"");
            for (int i = 0; i + 1 < properties.Length; i += 2)
            {
                mo.Properties.Add(properties[i], properties[i + 1]);
            }
            ManagementClass.Devices.Add(mo);
        }
        /// <summary>
        /// Puts the Rand_Flag record into the open drawing: items 0 to 5 as integers, the rest as
        /// text. With no item the drawing gets no Rand_Flag dictionary.
        /// </summary>
        public static void PutRandFlag(string[] items)
        {
            if (items.Length == 0)
            {
                return;
            }
            ResultBuffer data = new ResultBuffer();
            for (int i = 0; i < items.Length; i++)
            {
                if (i < 6)
                {
                    data.Add(new TypedValue((int)DxfCode.Int32, int.Parse(items[i])));
                }
                else
                {
                    data.Add(new TypedValue((int)DxfCode.Text, items[i]));
                }
            }
            Database db = Acad.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                DBDictionary gd = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                DBDictionary m_Dictionary = new DBDictionary();
                gd.SetAt("Rand_Flag", m_Dictionary);
                transaction.AddNewlyCreatedDBObject(m_Dictionary, true);
                Xrecord m_Xrecord = new Xrecord();
                m_Xrecord.Data = data;
                m_Dictionary.SetAt("Rand_Flag", m_Xrecord);
                transaction.AddNewlyCreatedDBObject(m_Xrecord, true);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Runs the command of the loaded ACAD2009 assembly whose CommandMethod name is the typed
        /// one, ignoring case, on a new instance of its class. Returns false when none is.
        /// </summary>
        public static bool RunCommand(string name)
        {
            foreach (Type type in Assembly.Load("ACAD2009").GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null && string.Equals(command.GlobalName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        method.Invoke(Activator.CreateInstance(type), null);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the open drawing's Hardware_Id record.
        /// </summary>
        public static List<TypedValue> ReadHardwareId()
        {
            Database db = Acad.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                DBDictionary gd = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                DBDictionary m_Hardware_Id = transaction.GetObject(gd.GetAt("Hardware_Id"), OpenMode.ForRead) as DBDictionary;
                Xrecord result = transaction.GetObject(m_Hardware_Id.GetAt("Hardware_Id"), OpenMode.ForRead) as Xrecord;
                transaction.Commit();
                return new List<TypedValue>(result.Data);
            }
        }
    }
}
