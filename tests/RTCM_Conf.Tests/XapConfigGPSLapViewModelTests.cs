/*
 * Checks that XapConfigGPSLapViewModel writes its circuit list to XML and reads it back. It also
 * checks that the binary export of the whole list is built from the same records as the
 * one-circuit exports, each of which follows a four-byte header.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RalleRo;
using Xunit;

namespace RTCM_Conf.Tests
{
    public class XapConfigGPSLapViewModelTests : TempFolder
    {
        /// <summary>
        /// Each circuit's coordinates are offsets from lat, so Ledenon's Inter4.headPointLat is
        /// 43.9 + 2 = 45.9. Its minimum lap of 1 min 25 s is 85 s, which is sent as 85000 ms.
        /// </summary>
        private static XapCircuit Circuit(string name, double lat, int delimiter)
        {
            return new XapCircuit
            {
                Name = name,
                StartLine = new XapCircuitLine { IsValid = true, startPointLat = lat, headPointLong = lat + 1 },
                Inter4 = new XapCircuitLine { IsValid = true, headPointLat = lat + 2, headPointLong = lat + 3 },
                LapTimeMinMn = 1,
                LapTimeMinSec = 25,
                GPSLapDelimiter = delimiter
            };
        }

        private XapConfigGPSLapViewModel Circuits()
        {
            XapConfigGPSLapViewModel gps = new XapConfigGPSLapViewModel();
            gps.CircuitConfig = new ObservableCollection<XapCircuit> { Circuit("Magny", 46.8, 1), Circuit("Ledenon", 43.9, 2) };
            // Index 1 makes Ledenon, with delimiter 2, the current circuit, which the single-lap
            // export writes when no lap is named.
            gps.CurrentCircuit = 1;
            return gps;
        }

        [Fact]
        public void Circuits_SaveAndLoadBack()
        {
            Circuits().SerializeCircuitConfiguration(PathOf("laps.xml"));

            XapConfigGPSLapViewModel loaded = new XapConfigGPSLapViewModel();
            loaded.LoadCircuitConfiguration(PathOf("laps.xml"));

            Assert.Equal(new[] { "Magny", "Ledenon" }, loaded.CircuitConfig.Select(c => c.Name));
            Assert.Equal(45.9, loaded.CircuitConfig[1].Inter4.headPointLat);
        }

        [Fact]
        public void ExportBinary_EachListRecordIsThatCircuitsSingleLapRecord()
        {
            XapConfigGPSLapViewModel gps = Circuits();
            gps.ExportBinary(PathOf("all_"));
            byte[] list = File.ReadAllBytes(PathOf("all_ListLapConfig.bin"));
            byte[] current = File.ReadAllBytes(PathOf("all_LapConfig.bin"));
            Assert.Equal(0x00504158, BitConverter.ToInt32(list, 0));
            Assert.Equal(2, BitConverter.ToInt32(list, 4));

            // The list file is a four-byte header and a four-byte count (2), followed by the
            // records, so each record is the single-lap file minus its own four-byte header.
            int recordSize = current.Length - 4;
            Assert.Equal(8 + 2 * recordSize, list.Length);
            for (int i = 0; i < 2; i++)
            {
                gps.ExportBinary(PathOf("lap" + i + "_"), i);
                byte[] single = File.ReadAllBytes(PathOf("lap" + i + "_LapConfig.bin"));
                Assert.Equal(single.Skip(4), list.Skip(8 + i * recordSize).Take(recordSize));
            }
            // Without lapToExport, the single-lap file holds the current circuit.
            Assert.Equal(File.ReadAllBytes(PathOf("lap1_LapConfig.bin")), current);
            // Naming a lap writes only the single-lap file, and no list file.
            Assert.False(File.Exists(PathOf("lap0_ListLapConfig.bin")));
            // The lap time is sent in milliseconds, the delimiter as the last byte.
            Assert.Equal(85000, BitConverter.ToInt32(current, current.Length - 9));
            Assert.Equal(2, current[current.Length - 1]);
        }
    }
}
