/*
 * Drives RTCM_HID against the simulated module, whose EEPROM, forced outputs and last request are
 * static and so carry over between tests in one run. Each test that checks a value either writes
 * it to its own EEPROM page first, or checks only what the module derives from the command itself,
 * so test order does not matter.
 */
using RTCM_Conf;
using Xunit;

namespace RTCM_Conf.Tests
{
    /// <summary>
    /// RTCM_HID against the module of stubs/GenericHid, which keeps its EEPROM for the whole run.
    /// </summary>
    public class RTCM_HIDTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh RTCM_HID
        /// while the module behind it stays the same.
        /// </summary>
        private readonly RTCM_HID hid = new RTCM_HID();

        [Fact]
        public void Connect_AcceptsTheModule()
        {
            Assert.True(hid.Connect());
        }

        [Fact]
        public void SendEEPROM32_PageReadsBackWithGetEEPROM32()
        {
            // Values 100 to 131 go to page 40, which covers EEPROM bytes 1280 to 1311 and fits,
            // since 40 * 32 + 32 = 1312 is within 4096.
            byte[] page = new byte[32];
            for (int i = 0; i < 32; i++)
                page[i] = (byte)(i + 100);

            Assert.True(hid.SendEEPROM32(40, page));
            byte[] read = new byte[32];
            Assert.True(hid.GetEEPROM32(40, ref read));
            Assert.Equal(page, read);
        }

        [Fact]
        public void ConfigVersion_SetReadBackAndReset()
        {
            Assert.True(hid.SetConfigVersionOnRTCM(1));
            Assert.Equal(1, hid.GetConfigVersionOnRTCM());

            Assert.True(hid.ResetConfigVersionOnRTCM());
            Assert.Equal(0, hid.GetConfigVersionOnRTCM());
        }

        [Fact]
        public void GetEEPROM1_ReadsTheByteAtItsAddressInItsPage()
        {
            // Page 50 holds bytes 1600 to 1631, so byte 5 of it is the single address 1605 read
            // below, away from page 40 of the other test.
            byte[] page = new byte[32];
            page[5] = 0xA5;
            hid.SendEEPROM32(50, page);

            byte data = 0;
            Assert.True(hid.GetEEPROM1(50 * 32 + 5, ref data));
            Assert.Equal(0xA5, data);
        }

        [Fact]
        public void ForceOutput_ShowsInTheNextStatusUntilReleased()
        {
            // 69 button bytes with the factory counts, then the outputs in id order.
            byte[] status = new byte[126];
            // With factory counts 10 + 16 + 15 + 16 + 2 + 10 = 69 button bytes, the module sets
            // output 3 at report byte 73; the test reads it at status index 71 and the unforced
            // output 2 beside it at index 70.
            Assert.True(hid.SendForceOutputCommandToRTCM(3, FORCED_STATE.FORCED_ON));
            Assert.True(hid.GetStatus(ref status));
            Assert.Equal(0x01, status[69 + 2]);
            Assert.Equal(0x00, status[69 + 1]);

            hid.SendForceOutputCommandToRTCM(3, FORCED_STATE.FORCED_RST);
            Assert.True(hid.GetStatus(ref status));
            Assert.Equal(0x00, status[69 + 2]);
        }

        [Fact]
        public void GetStatus_AfterConnect_AsksForTheStatusAgain()
        {
            byte[] status = new byte[126];
            // The module answers only the last command it received, so if Connect sends one of its
            // own, the second GetStatus passes only when it sends the status request again.
            Assert.True(hid.GetStatus(ref status));
            Assert.True(hid.Connect());
            Assert.True(hid.GetStatus(ref status));
        }

        [Fact]
        public void GetStatusCurrents_EchoesTheCommandAtData1()
        {
            byte[] data = new byte[58];
            Assert.True(hid.GetStatusCurrents(ref data));
            Assert.Equal(8, data[1]);
        }
    }
}
