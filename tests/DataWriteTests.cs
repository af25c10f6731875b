using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using ACAD2009;
using Autodesk.AutoCAD.DatabaseServices;
using Example;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;

// LicenseChecker keeps its state in static fields, and the stand-ins keep the drawing and devices.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class DataWriteTests
    {
        public DataWriteTests()
        {
            // Each test starts with a new drawing and no listed devices.
            Acad.DocumentManager.Add();
            ManagementClass.Devices.Clear();
        }

        // Lowercase passes through the date encoding unchanged, so these show the field order.
        private static void ListLowercaseDevices()
        {
            Program.ListDevice("Win32_Processor", "CPU0", "ProcessorId", "cpu");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE0", "Model", "m1", "SerialNumber", "s1");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE1", "Model", "m2", "SerialNumber", "s2");
        }

        private static List<object> DataWrite(params string[] items)
        {
            Program.PutRandFlag(items);
            Assert.True(Program.RunCommand("Data_Write"));
            List<object> values = new List<object>();
            foreach (TypedValue value in Program.ReadHardwareId())
            {
                values.Add(value.Value);
            }
            return values;
        }

        // Today's encoding: the four letters from 'A' + day % 9 become * < ? : and the four from
        // 'M' + month % 9 become > . - _.
        private static string Encoded(string s)
        {
            int day = DateTime.Now.Day % 9;
            int month = DateTime.Now.Month % 9;
            StringBuilder result = new StringBuilder();
            foreach (char c in s)
            {
                int i = c - 'A' - day;
                int j = c - 'M' - month;
                result.Append(i >= 0 && i < 4 ? "*<?:"[i] : j >= 0 && j < 4 ? ">.-_"[j] : c);
            }
            return result.ToString();
        }

        [Fact]
        public void DataWrite_WritesHardwareIdRecord()
        {
            Program.ListDevice("Win32_Processor", "CPU0", "ProcessorId", "BFEBFBFF000906EA");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE0", "Model", "WDC WD10EZEX-08WN4A0", "SerialNumber", " WD-WCC6Y3KL7N2P");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE1", "Model", "Samsung SSD 860", "SerialNumber", "S3Z2_71E.");

            List<object> values = DataWrite("3", "18", "1", "2", "3", "1", "Test");

            List<int> codes = Program.ReadHardwareId().ConvertAll(value => value.TypeCode);
            // Group code 90 holds the two integers and code 1 the six strings.
            Assert.Equal(new[] { 90, 90, 1, 1, 1, 1, 1, 1 }, codes);
            // The second value is the first draw of a Random seeded with item 0; the hardware
            // fields follow the flag 3 order, without spaces, hyphens, underscores or periods.
            Assert.Equal(new object[] { 4982, new Random(3).Next(0, 6), "Test",
                Encoded("WDCWD10EZEX08WN4A0"), Encoded("WDWCC6Y3KL7N2P"), Encoded("SamsungSSD860"),
                Encoded("BFEBFBFF000906EA"), Encoded("S3Z271E") }, values);
        }

        [Fact]
        public void Fields_AreCleanedThenEncodedByDate()
        {
            // The space and every punctuation mark here are dropped before encoding.
            Program.ListDevice("Win32_Processor", "CPU0", "ProcessorId", "ABCDEF GHIJKL<>\\|/*\"?:._-MNOPQRSTUVWX");

            List<object> values = DataWrite("0", "0", "0", "0", "0", "1", "");

            Assert.Equal(Encoded("ABCDEFGHIJKLMNOPQRSTUVWX"), values[3]);
        }

        /// <summary>
        /// Flags 12 and 13 give the same order.
        /// </summary>
        [Theory]
        [InlineData(7, "cpu m1 s1 m2 s2")]
        [InlineData(8, "m1 cpu s1 m2 s2")]
        [InlineData(9, "m1 s1 cpu m2 s2")]
        [InlineData(10, "m1 s1 m2 cpu s2")]
        [InlineData(11, "m1 s1 m2 s2 cpu")]
        [InlineData(12, "s2 m2 cpu m1 s1")]
        [InlineData(13, "s2 m2 cpu m1 s1")]
        public void FieldOrder_FollowsFlagModuloSeven(int flag, string order)
        {
            ListLowercaseDevices();

            List<object> values = DataWrite(flag.ToString(), "0", "0", "0", "0", "1", "");

            // The two integers and the text come first; the next five are the hardware fields.
            Assert.Equal(order.Split(' '), values.GetRange(3, 5));
        }

        [Fact]
        public void HardwareSwitchOff_WritesEmptyFields()
        {
            ListLowercaseDevices();
            // Filling the fields first means the empty result below cannot come from a blank
            // record.
            DataWrite("0", "0", "0", "0", "0", "1", "");

            List<object> values = DataWrite("0", "0", "0", "0", "0", "2", "");

            Assert.Equal(new[] { "", "", "", "", "" }, values.GetRange(3, 5));
        }

        [Fact]
        public void NoRandFlag_KeepsValuesReadBefore()
        {
            // Item 6 never read: the text is stored empty.
            LicenseChecker.m_str_Test_Information = null;
            ListLowercaseDevices();
            List<object> first = DataWrite("3", "18", "0", "0", "0", "1");
            Assert.Equal(new object[] { 4982, new Random(3).Next(0, 6), "", "m1", "s1", "m2", "cpu", "s2" }, first);

            Acad.DocumentManager.Add();
            // With no items, the values read in the run before fill the record in the new drawing.
            List<object> second = DataWrite();

            Assert.Equal(first, second);
        }

        [Fact]
        public void SecondRun_ReplacesFirstRecord()
        {
            ListLowercaseDevices();
            DataWrite("0", "18", "0", "0", "0", "1", "");
            ObjectId first = HardwareIdDictionary();

            List<object> values = DataWrite("0", "10", "0", "0", "0", "1", "");

            // Item 2 at 18 gave 4982 and at 10 gives 4990, so the first value comes from the
            // latest run.
            Assert.Equal(4990, values[0]);
            // The entry keeps its ObjectId, so the second run rewrites the existing record instead
            // of adding another.
            Assert.Equal(first, HardwareIdDictionary());
        }

        private static ObjectId HardwareIdDictionary()
        {
            Database db = Acad.DocumentManager.MdiActiveDocument.Database;
            // Only reads, so the transaction ends without a commit.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                DBDictionary gd = transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                return gd.GetAt("Hardware_Id");
            }
        }

        [Fact]
        public void DeviceFaults_GiveEmptyFields()
        {
            // A missing property gives an empty field, and the third drive is left out.
            Program.ListDevice("Win32_Processor", "CPU0");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE0", "Model", "m1", "SerialNumber", "s1");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE1", "Model", "m2");
            Program.ListDevice("Win32_DiskDrive", @"\\.\PHYSICALDRIVE2", "Model", "m3", "SerialNumber", "s3");

            List<object> values = DataWrite("0", "0", "0", "0", "0", "1", "");

            Assert.Equal(new[] { "", "m1", "s1", "m2", "" }, values.GetRange(3, 5));
        }
    }
}
