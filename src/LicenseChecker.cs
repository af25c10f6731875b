using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Management;

namespace ACAD2009
{
    public class LicenseChecker
    {
        #region Rand_Flag
        public static int m_Rand_Flag = 0;
        public static int m_CAD_Edtion = 0;
        public static int m_rand1 = 0;
        public static int m_rand2 = 0;
        public static int m_rand3 = 0;
        public static int m_Is_Get_Hardware_Id = 1;
        public static string m_str_CPU_ID;
        public static string m_str_Disk_Model1;
        public static string m_str_Disk_ID1;
        public static string m_str_Disk_Model2;
        public static string m_str_Disk_ID2;
        public static string m_str_Test_Information;
        #endregion
        /// <summary>
        /// Loads the record named "Rand_Flag", kept inside the dictionary of the same name, into
        /// the static fields by position. Items 0 to 5 are integers and item 6 is text. Extra items
        /// are ignored. If the dictionary is missing, the fields keep their previous values, which
        /// start as 0 for the numbers, 1 for the hardware switch and null for the text.
        /// </summary>
        public void Rand_Flag_Read()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                DBDictionary gd = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (gd.Contains("Rand_Flag") == true)
                {
                    DBDictionary m_Dictionary = transaction.GetObject(gd.GetAt("Rand_Flag"), OpenMode.ForRead) as DBDictionary;
                    Xrecord result = transaction.GetObject(m_Dictionary.GetAt("Rand_Flag"), OpenMode.ForRead) as Xrecord;
                    int index = 0;
                    foreach (TypedValue value in result.Data)
                    {
                        if (index == 0)
                        {
                            m_Rand_Flag = Convert.ToInt32(value.Value);
                        }
                        else if (index == 1)
                        {
                            m_CAD_Edtion = Convert.ToInt32(value.Value);
                        }
                        else if (index == 2)
                        {
                            m_rand1 = Convert.ToInt32(value.Value);
                        }
                        else if (index == 3)
                        {
                            m_rand2 = Convert.ToInt32(value.Value);
                        }
                        else if (index == 4)
                        {
                            m_rand3 = Convert.ToInt32(value.Value);
                        }
                        else if (index == 5)
                        {
                            m_Is_Get_Hardware_Id = Convert.ToInt32(value.Value);
                        }
                        else if (index == 6)
                        {
                            m_str_Test_Information = Convert.ToString(value.Value);
                        }
                        index++;
                    }
                }
                // Committing a read-only transaction ends it without changing the drawing.
                transaction.Commit();
            }
        }
        /// <summary>
        /// Replaces four consecutive capital letters with '*', '&lt;', '?' and ':'. The first
        /// letter is picked by the current day of month modulo 9. For example, on day 20 the result
        /// is 2, so C, D, E and F become '*', '&lt;', '?' and ':'. Only capital letters are
        /// touched, so lowercase input passes through unchanged.
        /// </summary>
        private static string Tran1(string str)
        {
            DateTime currentDateAndTime = DateTime.Now;
            int d = currentDateAndTime.Day;
            //替换ASCII码
            if (d % 9 == 0)
            {
                str = str.Replace("A", "*");
                str = str.Replace("B", "<");
                str = str.Replace("C", "?");
                str = str.Replace("D", ":");
            }
            else if (d % 9 == 1)
            {
                str = str.Replace("B", "*");
                str = str.Replace("C", "<");
                str = str.Replace("D", "?");
                str = str.Replace("E", ":");
            }
            else if (d % 9 == 2)
            {
                str = str.Replace("C", "*");
                str = str.Replace("D", "<");
                str = str.Replace("E", "?");
                str = str.Replace("F", ":");
            }
            else if (d % 9 == 3)
            {
                str = str.Replace("D", "*");
                str = str.Replace("E", "<");
                str = str.Replace("F", "?");
                str = str.Replace("G", ":");
            }
            else if (d % 9 == 4)
            {
                str = str.Replace("E", "*");
                str = str.Replace("F", "<");
                str = str.Replace("G", "?");
                str = str.Replace("H", ":");
            }
            else if (d % 9 == 5)
            {
                str = str.Replace("F", "*");
                str = str.Replace("G", "<");
                str = str.Replace("H", "?");
                str = str.Replace("I", ":");
            }
            else if (d % 9 == 6)
            {
                str = str.Replace("G", "*");
                str = str.Replace("H", "<");
                str = str.Replace("I", "?");
                str = str.Replace("J", ":");
            }
            else if (d % 9 == 7)
            {
                str = str.Replace("H", "*");
                str = str.Replace("I", "<");
                str = str.Replace("J", "?");
                str = str.Replace("K", ":");
            }
            else
            {
                str = str.Replace("I", "*");
                str = str.Replace("J", "<");
                str = str.Replace("K", "?");
                str = str.Replace("L", ":");
            }
            return str;
        }
        /// <summary>
        /// Same scheme as Tran1, but keyed by the current month modulo 9, using the letters M to X
        /// and the symbols '&gt;', '.', '-' and '_'. For example, in month 11 the remainder is 2,
        /// so O, P, Q and R are replaced. Months 10, 11 and 12 reuse the patterns for remainders 1,
        /// 2 and 3. Tran1 touches only A to L and Tran2 only M to X, so the two steps never
        /// overwrite each other's output.
        /// </summary>
        private static string Tran2(string str)
        {
            DateTime currentDateAndTime = DateTime.Now;
            int d = currentDateAndTime.Month;
            //替换ASCII码
            if (d % 9 == 0)
            {
                str = str.Replace("M", ">");
                str = str.Replace("N", ".");
                str = str.Replace("O", "-");
                str = str.Replace("P", "_");
            }
            else if (d % 9 == 1)
            {
                str = str.Replace("N", ">");
                str = str.Replace("O", ".");
                str = str.Replace("P", "-");
                str = str.Replace("Q", "_");
            }
            else if (d % 9 == 2)
            {
                str = str.Replace("O", ">");
                str = str.Replace("P", ".");
                str = str.Replace("Q", "-");
                str = str.Replace("R", "_");
            }
            else if (d % 9 == 3)
            {
                str = str.Replace("P", ">");
                str = str.Replace("Q", ".");
                str = str.Replace("R", "-");
                str = str.Replace("S", "_");
            }
            else if (d % 9 == 4)
            {
                str = str.Replace("Q", ">");
                str = str.Replace("R", ".");
                str = str.Replace("S", "-");
                str = str.Replace("T", "_");
            }
            else if (d % 9 == 5)
            {
                str = str.Replace("R", ">");
                str = str.Replace("S", ".");
                str = str.Replace("T", "-");
                str = str.Replace("U", "_");
            }
            else if (d % 9 == 6)
            {
                str = str.Replace("S", ">");
                str = str.Replace("T", ".");
                str = str.Replace("U", "-");
                str = str.Replace("V", "_");
            }
            else if (d % 9 == 7)
            {
                str = str.Replace("T", ">");
                str = str.Replace("U", ".");
                str = str.Replace("V", "-");
                str = str.Replace("W", "_");
            }
            else
            {
                str = str.Replace("U", ">");
                str = str.Replace("V", ".");
                str = str.Replace("W", "-");
                str = str.Replace("X", "_");
            }
            return str;
        }
        public void HardwareId_Write()
        {
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                DBDictionary gd = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                DBDictionary m_Hardware_Id;
                if (gd.Contains("Hardware_Id") == true)
                {
                    ObjectId m_Hardware_Id_Id = gd.GetAt("Hardware_Id");
                    m_Hardware_Id = transaction.GetObject(m_Hardware_Id_Id, OpenMode.ForWrite) as DBDictionary;
                }
                else
                {
                    m_Hardware_Id = new DBDictionary();
                    // Created only when missing, so later runs reuse the same sub-dictionary.
                    gd.SetAt("Hardware_Id", m_Hardware_Id);
                    transaction.AddNewlyCreatedDBObject(m_Hardware_Id, true);
                }
                ResultBuffer m_data = new ResultBuffer();
                // 5000 minus the stored edition value. For example, an edition of 18 is written as
                // 4982.
                m_data.Add(new TypedValue((int)(DxfCode.Int32), Convert.ToInt32(5000 - m_CAD_Edtion)));
                // The generator is seeded with the stored flag, so the same flag always yields the
                // same value in the range 0 to 5 in this record.
                Random rnd = new Random(m_Rand_Flag);
                m_data.Add(new TypedValue((int)(DxfCode.Int32), Convert.ToInt32(rnd.Next(0, 6))));
                // The test text read from item 6 is stored unchanged. If that item is absent, it
                // is null, and the conversion stores an empty string.
                m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString((object)m_str_Test_Information)));
                // The stored flag decides which of the five hardware fields comes first. The CPU
                // identifier moves from position 1 to 5 for remainders 0 to 4. Remainders 5 and 6
                // both use the reversed layout, which puts the CPU identifier third. A reader must
                // use the same flag to find each field.
                if (m_Rand_Flag % 7 == 0)
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                }
                else if (m_Rand_Flag % 7 == 1)
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                }
                else if (m_Rand_Flag % 7 == 2)
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                }
                else if (m_Rand_Flag % 7 == 3)
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                }
                else if (m_Rand_Flag % 7 == 4)
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                }
                else
                {
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model2)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_CPU_ID)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_Model1)));
                    m_data.Add(new TypedValue((int)(DxfCode.Text), Convert.ToString(m_str_Disk_ID1)));
                }
                Xrecord m_Xrecord = new Xrecord();
                m_Xrecord.Data = m_data;
                // SetAt under an existing key replaces that entry, so each run leaves a single
                // hardware record in the dictionary.
                m_Hardware_Id.SetAt("Hardware_Id", m_Xrecord);
                // A new record must be added to the transaction before Commit, or it is not kept
                // in the drawing.
                transaction.AddNewlyCreatedDBObject(m_Xrecord, true);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Command entry point. It clears the hardware fields, reads the stored settings,
        /// optionally collects and encodes the hardware identifiers, then writes the record.
        /// </summary>
        [CommandMethod("Data_Write")]
        public void Data_Write()
        {
            // Cleared first so that, when hardware reading is turned off or fails, the record
            // holds empty strings instead of values left over from a previous run.
            m_str_CPU_ID = "";
            m_str_Disk_Model1 = "";
            m_str_Disk_ID1 = "";
            m_str_Disk_Model2 = "";
            m_str_Disk_ID2 = "";

            Rand_Flag_Read();
            // Any stored value other than 1 skips hardware collection and writes the five fields
            // empty.
            if (m_Is_Get_Hardware_Id == 1)
            {
                m_str_CPU_ID = GetCpuID();
                GetDiskID();
                // Cleaning must run before Tran1 and Tran2, because it strips every symbol those
                // two steps later put in. That way any '*', '<', '?', ':', '>', '.', '-' or '_' in
                // the stored text can only have come from a substituted letter.
                m_str_CPU_ID = str_solve(m_str_CPU_ID);
                m_str_Disk_Model1 = str_solve(m_str_Disk_Model1);
                m_str_Disk_ID1 = str_solve(m_str_Disk_ID1);
                m_str_Disk_Model2 = str_solve(m_str_Disk_Model2);
                m_str_Disk_ID2 = str_solve(m_str_Disk_ID2);
                // The output depends on the date on which the command runs, so the same machine
                // gives different stored text on different days and months.
                m_str_CPU_ID = Tran1(m_str_CPU_ID);
                m_str_Disk_Model1 = Tran1(m_str_Disk_Model1);
                m_str_Disk_ID1 = Tran1(m_str_Disk_ID1);
                m_str_Disk_Model2 = Tran1(m_str_Disk_Model2);
                m_str_Disk_ID2 = Tran1(m_str_Disk_ID2);
                m_str_CPU_ID = Tran2(m_str_CPU_ID);
                m_str_Disk_Model1 = Tran2(m_str_Disk_Model1);
                m_str_Disk_ID1 = Tran2(m_str_Disk_ID1);
                m_str_Disk_Model2 = Tran2(m_str_Disk_Model2);
                m_str_Disk_ID2 = Tran2(m_str_Disk_ID2);
            }
            HardwareId_Write();
        }
        /// <summary>
        /// Returns an empty string for null input. It removes spaces, characters not allowed in
        /// file names, and '.', '_' and '-'. For example, "WD-10 A.B" becomes "WD10AB".
        /// </summary>
        private static string str_solve(string str)
        {
            if (str == null)
            {
                return string.Empty;
            }
            str = str.Replace(" ", String.Empty);
            //替换非法字符
            str = str.Replace("<", string.Empty);
            str = str.Replace(">", string.Empty);
            str = str.Replace("\\", string.Empty);
            str = str.Replace("|", string.Empty);
            str = str.Replace("/", string.Empty);
            str = str.Replace("*", string.Empty);
            str = str.Replace("\"", string.Empty);
            str = str.Replace("?", string.Empty);
            str = str.Replace(":", string.Empty);
            //扩充
            str = str.Replace(".", string.Empty);
            str = str.Replace("_", string.Empty);
            str = str.Replace("-", string.Empty);
            return str;
        }
        /// <summary>
        /// Returns the ProcessorId of the last processor instance enumerated. It returns an empty
        /// string if the query throws, for example when the property value is null.
        /// </summary>
        private static String GetCpuID()
        {
            try
            {
                //获取CPU序列号代码
                String cpuInfo = "";//cpu序列号
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
                return cpuInfo;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Fills the model and serial fields for the drives whose object path contains
        /// PHYSICALDRIVE0 and PHYSICALDRIVE1, and ignores the other drives. A failure part way
        /// through leaves whatever was set before it. Any field not set keeps its cleared empty or
        /// null value, which str_solve turns into an empty string.
        /// </summary>
        private static void GetDiskID()
        {
            try
            {
                //获取硬盘ID
                String HDid = "";
                ManagementClass mc = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    HDid = mo.ToString();//硬盘ID     

                    HDid.ToUpper();
                    if (HDid.Contains("PHYSICALDRIVE0"))
                    {
                        // The cast gives null when the property is absent. str_solve later maps
                        // that null to an empty string.
                        m_str_Disk_Model1 = (string)mo.Properties["Model"].Value;
                        m_str_Disk_ID1 = (string)mo.Properties["SerialNumber"].Value;
                    }
                    else if (HDid.Contains("PHYSICALDRIVE1"))
                    {
                        m_str_Disk_Model2 = (string)mo.Properties["Model"].Value;
                        m_str_Disk_ID2 = (string)mo.Properties["SerialNumber"].Value;
                    }
                }
                return;
            }
            catch
            {
            }
        }
    }
}
