/*
 * Tests XapDataTableViewModel on three things: saving its ListeDataTable plain or encrypted, which
 * file a load reads and which it deletes, and its fixed-size binary export. A load with encryption
 * on reads the .xap, or the .xml when only that exists. A load with encryption off reads the .xml
 * and removes a .xap beside it, and leaves the table alone when only a .xap exists. Empty or null
 * paths and names too long for their field make the save or export return false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using RalleRo;
using Xunit;

namespace RTCM_Conf.Tests
{
    public class XapDataTableViewModelTests : TempFolder
    {
        // Header, export origin and count, then one 217-byte record per channel.
        private const int FIRST_RECORD = 24;
        private const int RECORD_SIZE = 217;
        /// <summary>
        /// Byte offset, inside each record, of the 16-bit data-source code.
        /// </summary>
        private const int DATA_SOURCE_CODE = 195;

        /// <summary>
        /// Wraps the rows in a new ObservableCollection assigned to ListeDataTable, the property
        /// whose change notices the load tests watch.
        /// </summary>
        private static XapDataTableViewModel Table(params XapDataVals[] rows)
        {
            XapDataTableViewModel table = new XapDataTableViewModel();
            table.ListeDataTable = new ObservableCollection<XapDataVals>(rows);
            return table;
        }

        [Fact]
        public void SavedPlain_LoadsBack()
        {
            string path = PathOf("data.xml");
            Assert.True(Table(new XapDataVals { Name = "RPM", Max = 9000, Sign = eSigned.SIGNED }).SerializeDataTable(path, false));

            XapDataTableViewModel loaded = new XapDataTableViewModel();
            List<string> changed = new List<string>();
            loaded.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            loaded.LoadDataTable(path, false);

            // One load raises exactly one change notice, naming ListeDataTable and no other
            // property.
            Assert.Equal(new[] { "ListeDataTable" }, changed);
            XapDataVals row = Assert.Single(loaded.ListeDataTable);
            Assert.Equal("RPM", row.Name);
            Assert.Equal(9000, row.Max);
            Assert.Equal(eSigned.SIGNED, row.Sign);
        }

        [Fact]
        public void SavedEncrypted_LoadsBackAndOnlyTheXapStays()
        {
            string path = PathOf("data.xml");
            Assert.True(Table(new XapDataVals { Name = "OIL" }).SerializeDataTable(path, true));
            Assert.Equal(new[] { "data.xap" }, Files());
            // The name must not appear as text in the .xap, so the encrypted file is not plain XML
            // under a new extension.
            Assert.DoesNotContain("OIL", File.ReadAllText(PathOf("data.xap")));

            XapDataTableViewModel loaded = new XapDataTableViewModel();
            loaded.LoadDataTable(path, true);

            Assert.Equal("OIL", Assert.Single(loaded.ListeDataTable).Name);
            Assert.Equal(new[] { "data.xap" }, Files());
        }

        [Fact]
        public void Load_PlainBesideEncrypted_ReadsThePlainAndDropsTheXap()
        {
            string path = PathOf("data.xml");
            // The encrypted OLD copy is written first, so both data.xap and data.xml exist before
            // the plain load.
            Table(new XapDataVals { Name = "OLD" }).SerializeDataTable(path, true);
            Table(new XapDataVals { Name = "NEW" }).SerializeDataTable(path, false);

            XapDataTableViewModel loaded = new XapDataTableViewModel();
            loaded.LoadDataTable(path, false);

            Assert.Equal("NEW", Assert.Single(loaded.ListeDataTable).Name);
            Assert.Equal(new[] { "data.xml" }, Files());
        }

        [Fact]
        public void Load_EncryptedWithOnlyThePlain_ReadsAndKeepsIt()
        {
            string path = PathOf("data.xml");
            Table(new XapDataVals { Name = "RPM" }).SerializeDataTable(path, false);

            XapDataTableViewModel loaded = new XapDataTableViewModel();
            loaded.LoadDataTable(path, true);

            Assert.Equal("RPM", Assert.Single(loaded.ListeDataTable).Name);
            Assert.Equal(new[] { "data.xml" }, Files());
        }

        [Fact]
        public void Load_LoneXapWithoutEncryption_KeepsTheTable()
        {
            string path = PathOf("data.xml");
            Table(new XapDataVals { Name = "OIL" }).SerializeDataTable(path, true);

            // The table starts out holding KEPT, so a load that reads nothing shows up as an
            // unchanged row.
            XapDataTableViewModel loaded = Table(new XapDataVals { Name = "KEPT" });
            loaded.LoadDataTable(path, false);

            Assert.Equal("KEPT", Assert.Single(loaded.ListeDataTable).Name);
        }

        [Fact]
        public void ExportBinary_WritesHeaderOriginCountAndRecords()
        {
            XapDataTableViewModel table = Table(
                new XapDataVals { Name = "RPM", Min = 1.5f, DataSource = 1 },
                new XapDataVals { Name = "OIL", DataSource = 7 });
            // Only two items exist, at indexes 0 and 1, so DataSource 1 resolves and DataSource 7
            // does not.
            table.DataSourceItems.ListDataSourceItems.Add(new XapDataSourceItem { Code = 10 });
            table.DataSourceItems.ListDataSourceItems.Add(new XapDataSourceItem { Code = 0x1234 });

            Assert.True(table.ExportBinary(PathOf("data")));

            byte[] bin = File.ReadAllBytes(PathOf("data.bin"));
            // Two rows give 24 + 2 * 217 = 458 bytes.
            Assert.Equal(FIRST_RECORD + 2 * RECORD_SIZE, bin.Length);
            Assert.Equal(0x00504158, BitConverter.ToInt32(bin, 0));
            Assert.Equal(XapPath.XAP_EXPORT, Encoding.UTF8.GetString(bin, 4, 16).TrimEnd('\0'));
            Assert.Equal(2, BitConverter.ToInt32(bin, 20));
            Assert.Equal("RPM", Encoding.UTF8.GetString(bin, FIRST_RECORD, 16).TrimEnd('\0'));
            // Min follows the 16-byte name, as a 4-byte float at record byte 16.
            Assert.Equal(1.5f, BitConverter.ToSingle(bin, FIRST_RECORD + 16));
            // The data source's Code, looked up by DataSource; an unknown index is written as 0.
            Assert.Equal(0x1234, BitConverter.ToUInt16(bin, FIRST_RECORD + DATA_SOURCE_CODE));
            // The second record starts at 24 + 217 = 241, so its code is read at 241 + 195 = 436.
            Assert.Equal(0, BitConverter.ToUInt16(bin, FIRST_RECORD + RECORD_SIZE + DATA_SOURCE_CODE));
        }

        [Fact]
        public void EmptyOrNullPathsAndTooLongName_AreRefused()
        {
            // The name is 20 bytes in UTF-8, which is more than the 16-byte field holds, so the
            // export below is refused even though its path is valid.
            XapDataTableViewModel table = Table(new XapDataVals { Name = "A NAME OVER 16 BYTES" });

            // Null and empty paths return false instead of throwing.
            Assert.False(table.SerializeDataTable(null, false));
            Assert.False(table.SerializeDataTable("", false));
            Assert.False(table.ExportBinary(null));
            Assert.False(table.ExportBinary(""));
            Assert.False(table.ExportBinary(PathOf("data")));
        }
    }
}
