/*
 * Round-trips the CAN and hardware view models through XML and checks the byte layout of their
 * binary exports. That layout is a four-byte header value, then XapPath.XAP_EXPORT zero-padded to
 * 16 bytes, then from byte 20 a count and values as 32-bit integers. The encrypted CAN save must
 * leave only a .xap file, and a load with encryption on must fall back to a plain .xml when that
 * is all there is.
 */
using System;
using System.IO;
using System.Text;
using RalleRo;
using Xunit;

namespace RTCM_Conf.Tests
{
    /// <summary>
    /// The CAN and hardware configurations: saved, loaded back and exported.
    /// </summary>
    public class XapConfigurationViewModelsTests : TempFolder
    {
        [Fact]
        public void CanConfiguration_SavesLoadsAndExports()
        {
            XapCanConfigurationViewModel can = new XapCanConfigurationViewModel();
            can.CanConfig.BitRate = 500000;
            can.CanConfig.FrameIds.Add(0x18FF1234);
            can.SerializeCanConfiguration(PathOf("can.xml"), false);

            XapCanConfigurationViewModel loaded = new XapCanConfigurationViewModel();
            loaded.LoadCanConfiguration(PathOf("can.xml"), false);
            Assert.Equal(500000, loaded.CanConfig.BitRate);

            Assert.True(loaded.ExportBinary(PathOf("can")));
            byte[] bin = File.ReadAllBytes(PathOf("can.bin"));
            Assert.Equal(0x00504158, BitConverter.ToInt32(bin, 0));
            Assert.Equal(XapPath.XAP_EXPORT, Encoding.UTF8.GetString(bin, 4, 16).TrimEnd('\0'));
            // The bit rate 500000 is at byte 20, the frame-id count 1 at byte 24 and the id at
            // byte 28, so the file ends at 32 bytes.
            Assert.Equal(new[] { 500000, 1, 0x18FF1234 }, new[] { BitConverter.ToInt32(bin, 20), BitConverter.ToInt32(bin, 24), BitConverter.ToInt32(bin, 28) });
            Assert.Equal(32, bin.Length);

            // An empty base path is refused with false rather than writing a file named only by
            // its extension.
            Assert.False(loaded.ExportBinary(""));
        }

        [Fact]
        public void CanConfiguration_SavedEncrypted_LoadsBackAndOnlyTheXapStays()
        {
            XapCanConfigurationViewModel can = new XapCanConfigurationViewModel();
            can.CanConfig.FrameIds.Add(0x100);
            // Saving encrypted under the name can.xml leaves can.xap in the folder and no can.xml.
            can.SerializeCanConfiguration(PathOf("can.xml"), true);
            Assert.Equal(new[] { "can.xap" }, Files());

            XapCanConfigurationViewModel loaded = new XapCanConfigurationViewModel();
            // The .xml name is passed even though only can.xap exists; the load finds the
            // encrypted file from it.
            loaded.LoadCanConfiguration(PathOf("can.xml"), true);

            Assert.Equal(0x100, Assert.Single(loaded.CanConfig.FrameIds));
            Assert.Equal(new[] { "can.xap" }, Files());
        }

        [Fact]
        public void CanConfiguration_LoadEncryptedWithOnlyThePlain_ReadsAndKeepsIt()
        {
            XapCanConfigurationViewModel can = new XapCanConfigurationViewModel();
            can.CanConfig.FrameIds.Add(0x200);
            can.SerializeCanConfiguration(PathOf("can.xml"), false);

            XapCanConfigurationViewModel loaded = new XapCanConfigurationViewModel();
            loaded.LoadCanConfiguration(PathOf("can.xml"), true);

            Assert.Equal(0x200, Assert.Single(loaded.CanConfig.FrameIds));
            Assert.Equal(new[] { "can.xml" }, Files());
        }

        [Fact]
        public void HardwareConfiguration_SavesLoadsAndExports()
        {
            XapHardwareConfigurationViewModel hardware = new XapHardwareConfigurationViewModel();
            // The two settings export as count 2 at byte 20, then 3 and 7 at bytes 24 and 28,
            // after the same header and 16-byte origin as the CAN file.
            hardware.HardConfig.Settings.AddRange(new[] { 3, 7 });
            hardware.SerializeHardwareConfiguration(PathOf("HardConfig.xml"));

            XapHardwareConfigurationViewModel loaded = new XapHardwareConfigurationViewModel();
            loaded.LoadHardwareConfiguration(PathOf("HardConfig.xml"));
            Assert.Equal(new[] { 3, 7 }, loaded.HardConfig.Settings);

            // Only the file is checked here, so the return value of this ExportBinary call is not
            // asserted.
            loaded.ExportBinary(PathOf("HardConfig"));
            byte[] bin = File.ReadAllBytes(PathOf("HardConfig.bin"));
            Assert.Equal(0x00504158, BitConverter.ToInt32(bin, 0));
            Assert.Equal(new[] { 2, 3, 7 }, new[] { BitConverter.ToInt32(bin, 20), BitConverter.ToInt32(bin, 24), BitConverter.ToInt32(bin, 28) });
        }
    }
}
