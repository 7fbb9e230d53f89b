namespace RTCM_Conf
{
    /// <summary>
    /// Extended variable of a CAN or analog command: where its value lies in a CAN frame.
    /// </summary>
    public class RTCM_VarExt
    {
        private readonly RTCM_Config _config;

        public int TrameCAN { get; set; }
        public int Byte { get; set; }
        public int Bit { get; set; }

        public RTCM_VarExt(RTCM_Config config)
        {
            _config = config;
        }

        /// <summary>
        /// The 16-byte entry that ApplyConfig reads back: byte 1 frame, byte 2 byte, byte 5 bit.
        /// </summary>
        public byte[] ConfigTab()
        {
            byte[] adr = new byte[16];
            adr[1] = (byte)TrameCAN;
            adr[2] = (byte)Byte;
            adr[5] = (byte)Bit;
            return adr;
        }
    }
}
