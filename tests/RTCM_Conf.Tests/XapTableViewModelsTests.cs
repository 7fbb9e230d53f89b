/*
 * Round-trips four more table view models through XML and checks their binary exports. These share
 * a 24-byte start (header, origin, and a count at byte 20) before fixed-size records. Each load
 * must raise one change notice per list it fills, in a fixed order. The LED model spreads over
 * three XML files and writes three counted lists in its export. The RTCM model keeps lists keyed
 * by id in a dictionary and exports them as one counted run of records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using RalleRo;
using Xunit;

namespace RTCM_Conf.Tests
{
    /// <summary>
    /// The diag, LED, enumeration and RTCM data tables: saved, loaded back and exported.
    /// </summary>
    public class XapTableViewModelsTests : TempFolder
    {
        /// <summary>
        /// Offset of the first record: a 4-byte header, a 16-byte origin and a 4-byte count.
        /// </summary>
        private const int FIRST_RECORD = 24;

        [Fact]
        public void DiagTable_SavesLoadsAndExports()
        {
            XapDiagTableViewModel table = new XapDiagTableViewModel();
            table.ListeDiagTable.Add(new XapDiagVals { Position = 3, Description = "Low oil", Line1Data = -2 });
            table.SerializeDiagTable(PathOf("diag.xml"));

            XapDiagTableViewModel loaded = new XapDiagTableViewModel();
            List<string> changed = new List<string>();
            loaded.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            loaded.LoadDiagTable(PathOf("diag.xml"));
            Assert.Equal(new[] { "ListeDiagTable" }, changed);
            Assert.Equal("Low oil", Assert.Single(loaded.ListeDiagTable).Description);

            Assert.True(loaded.ExportBinary(PathOf("diag")));
            byte[] bin = File.ReadAllBytes(PathOf("diag.bin"));
            // One diag record is 157 bytes: Position at byte 0, a 64-byte description from byte 3,
            // and Line1Data as a 16-bit value at byte 67.
            Assert.Equal(FIRST_RECORD + 157, bin.Length);
            Assert.Equal(1, BitConverter.ToInt32(bin, 20));
            Assert.Equal(3, bin[FIRST_RECORD]);
            Assert.Equal("Low oil", Encoding.UTF8.GetString(bin, FIRST_RECORD + 3, 64).TrimEnd('\0'));
            Assert.Equal(-2, BitConverter.ToInt16(bin, FIRST_RECORD + 67));

            // 65 characters overflow the 64-byte description field, so the export returns false.
            loaded.ListeDiagTable[0].Description = new string('x', 65);
            Assert.False(loaded.ExportBinary(PathOf("diag")));
        }

        [Fact]
        public void LedTable_SavesItsThreeFilesLoadsAndExports()
        {
            XapLedTableViewModel table = new XapLedTableViewModel();
            table.ListeLedTable.Add(new XapLedVals { Type = 2, Priority = 7 });
            table.ListeButtonTable.Add(new XapLedVals { Type = 1 });
            table.ListeLedActivationTable.Add(new XapLedActivationParam { Led1 = 1, Led16 = 16 });
            table.SerializeLedTable(PathOf("cfg.xml"));
            // Ordinal order puts '.' before '_' and 'L' before 'b', so the expected list holds
            // whatever culture the run uses.
            Assert.Equal(new[] { "cfg.xml", "cfg_Led_Act.xml", "cfg_b.xml" }, Files().OrderBy(name => name, StringComparer.Ordinal));

            XapLedTableViewModel loaded = new XapLedTableViewModel();
            List<string> changed = new List<string>();
            loaded.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            loaded.LoadLedTable(PathOf("cfg.xml"));
            Assert.Equal(new[] { "ListeLedTable", "ListeButtonTable", "ListeLedActivationTable" }, changed);
            Assert.Equal(7, Assert.Single(loaded.ListeLedTable).Priority);
            Assert.Equal(1, Assert.Single(loaded.ListeButtonTable).Type);
            Assert.Equal(16, Assert.Single(loaded.ListeLedActivationTable).Led16);

            // LEDs (48 bytes each), then activations (16), then buttons (40), each after its count.
            Assert.True(loaded.ExportBinary(PathOf("cfg")));
            byte[] bin = File.ReadAllBytes(PathOf("cfg.bin"));
            // 24 + 48 + 4 + 16 + 4 + 40 = 136 bytes. The LED count is at byte 20, the activation
            // count at byte 72 and the button count at byte 92, which are record offsets 48 and
            // 68.
            Assert.Equal(FIRST_RECORD + 48 + 4 + 16 + 4 + 40, bin.Length);
            // Priority 7 is a 16-bit value at byte 44 of the single LED record.
            Assert.Equal(7, BitConverter.ToUInt16(bin, FIRST_RECORD + 44));
            Assert.Equal(1, BitConverter.ToInt32(bin, FIRST_RECORD + 48));
            // Led16 is the last of the 16 activation bytes, which start 52 bytes past the first
            // record.
            Assert.Equal(16, bin[FIRST_RECORD + 52 + 15]);
            Assert.Equal(1, BitConverter.ToInt32(bin, FIRST_RECORD + 68));
        }

        [Fact]
        public void LedTable_MissingActivationFile_EmptiesThatList()
        {
            XapLedTableViewModel table = new XapLedTableViewModel();
            table.ListeLedActivationTable.Add(new XapLedActivationParam());
            table.SerializeLedTable(PathOf("cfg.xml"));
            // Only the activation file is removed; the main and button files stay.
            File.Delete(PathOf("cfg_Led_Act.xml"));

            table.LoadLedTable(PathOf("cfg.xml"));

            // A missing cfg_Led_Act.xml clears the list instead of keeping the entry that was
            // added before the save.
            Assert.Empty(table.ListeLedActivationTable);
        }

        [Fact]
        public void EnumerationTable_SavesLoadsAndExports()
        {
            XapEnumerationTableViewModel table = new XapEnumerationTableViewModel();
            table.ListeEnumerationTable.Add(new XapEnumerationVals { Value1 = 4, Text1 = "N", Text10 = "Last" });
            table.SerializeEnumerationTable(PathOf("enum.xml"));

            XapEnumerationTableViewModel loaded = new XapEnumerationTableViewModel();
            List<string> changed = new List<string>();
            loaded.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            loaded.LoadEnumerationTable(PathOf("enum.xml"));
            Assert.Equal(new[] { "ListeEnumerationTable" }, changed);
            Assert.Equal("Last", Assert.Single(loaded.ListeEnumerationTable).Text10);

            Assert.True(loaded.ExportBinary(PathOf("enum")));
            byte[] bin = File.ReadAllBytes(PathOf("enum.bin"));
            // One entry becomes ten 20-byte records, each a 4-byte value and then a 16-byte text,
            // so Text10 is at 9 * 20 + 4.
            Assert.Equal(FIRST_RECORD + 10 * 20, bin.Length);
            Assert.Equal(4, BitConverter.ToInt32(bin, FIRST_RECORD));
            Assert.Equal("N", Encoding.UTF8.GetString(bin, FIRST_RECORD + 4, 16).TrimEnd('\0'));
            Assert.Equal("Last", Encoding.UTF8.GetString(bin, FIRST_RECORD + 9 * 20 + 4, 16).TrimEnd('\0'));
        }

        [Fact]
        public void RTCMDataTable_SavesUnderItemsLoadsAndExportsEveryGroup()
        {
            XapRTCMDataTableViewModel table = new XapRTCMDataTableViewModel();
            table.ListeRTCMDataTable[1] = new ObservableCollection<XapDataVals> { new XapDataVals { Name = "A" }, new XapDataVals { Name = "B" } };
            table.ListeRTCMDataTable[5] = new ObservableCollection<XapDataVals> { new XapDataVals { Name = "C" } };
            table.SerializeDataTable(PathOf("rtcm.xml"));
            // The whole dictionary is saved as one XML document whose root element is items.
            Assert.Equal("items", XDocument.Load(PathOf("rtcm.xml")).Root.Name.LocalName);

            XapRTCMDataTableViewModel loaded = new XapRTCMDataTableViewModel();
            List<string> changed = new List<string>();
            loaded.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            loaded.LoadDataTable(PathOf("rtcm.xml"));
            Assert.Equal(new[] { "ListeRTCMDataTable" }, changed);
            // Only the ids that held lists come back, as the keys 1 and 5.
            Assert.Equal(new[] { 1, 5 }, loaded.ListeRTCMDataTable.Keys);
            Assert.Equal("C", Assert.Single(loaded.ListeRTCMDataTable[5]).Name);

            loaded.ExportBinary(PathOf("rtcm"));
            byte[] bin = File.ReadAllBytes(PathOf("rtcm.bin"));
            Assert.Equal(3, BitConverter.ToInt32(bin, 20));
            Assert.Equal("A", Encoding.UTF8.GetString(bin, FIRST_RECORD, 16).TrimEnd('\0'));
            // Groups 1 and 5 export as one run of 3 records of 220 bytes each, group 1 first,
            // under a single count of 3 at byte 20.
            Assert.Equal(FIRST_RECORD + 3 * 220, bin.Length);
        }

        [Fact]
        public void RTCMDataTable_DuplicateIds_KeepTheTable()
        {
            File.WriteAllText(PathOf("rtcm.xml"),
                "<items><XapDicoItem><id>2</id></XapDicoItem><XapDicoItem><id>2</id></XapDicoItem></items>");
            XapRTCMDataTableViewModel table = new XapRTCMDataTableViewModel();
            table.ListeRTCMDataTable[9] = new ObservableCollection<XapDataVals>();

            table.LoadDataTable(PathOf("rtcm.xml"));

            // The failed load leaves the earlier key 9 in place, rather than an empty or partial
            // dictionary.
            Assert.Equal(new[] { 9 }, table.ListeRTCMDataTable.Keys);
        }
    }
}
