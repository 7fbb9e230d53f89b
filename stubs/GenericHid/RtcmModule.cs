// Stand-in for the RTCM module behind the GenericHid USB HID library: one module, with its
// 4096-byte EEPROM, that answers RTCM_HID's commands in the layout RTCM_HID reads.
using System;
using System.Collections.Generic;

namespace GenericHid
{
    internal static class RtcmModule
    {
        internal const ushort VendorId = 0xC251;
        internal const ushort ProductId = 0x4850;
        internal const short UsagePage = unchecked((short)0xFF00);
        internal const short Usage = 1;
        internal const short ReportLength = 129;
        internal const int InputBuffers = 32;
        internal static readonly Guid HidGuid = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        private const byte OUT_CMD = 0x01;
        private const int NB_ANALOG = 2;

        // A factory module: the element counts at header bytes 2, 3, 6, 7, 10 and 11, and a
        // listed configuration version at byte 8.
        private static readonly byte[] eeprom = NewEeprom();
        private static readonly HashSet<int> forcedOn = new HashSet<int>();
        private static byte[] request = new byte[ReportLength];
        // Whether the last write fitted in the EEPROM, which its answer tells.
        private static bool written;

        private static byte[] NewEeprom()
        {
            byte[] tab = new byte[4096];
            tab[2] = 15;
            tab[3] = 22;
            tab[6] = 16;
            tab[7] = 16;
            tab[8] = 2;
            tab[10] = 10;
            tab[11] = 12;
            return tab;
        }

        /// <summary>
        /// Takes an output report: report id, command, then its data. Writes and forcing are done
        /// at once; the answer is built when the input report is read.
        /// </summary>
        internal static void Receive(byte[] report)
        {
            lock (eeprom)
            {
                request = (byte[])report.Clone();
                switch (request[1])
                {
                    case 1:
                        int address = request[2] | (request[3] << 8);
                        written = address < eeprom.Length;
                        if (written)
                            eeprom[address] = request[4];
                        break;
                    case 2:
                        written = PageFits(request[2]);
                        if (written)
                            Array.Copy(request, 3, eeprom, request[2] * 32, 32);
                        break;
                    case 10:
                        if (request[3] == 1)
                            forcedOn.Add(request[2]);
                        else
                            forcedOn.Remove(request[2]);
                        break;
                }
            }
        }

        private static bool PageFits(byte page)
        {
            return page * 32 + 32 <= eeprom.Length;
        }

        /// <summary>
        /// Answers the last command received, as often as it is read.
        /// </summary>
        internal static void Answer(byte[] report)
        {
            lock (eeprom)
            {
                Array.Clear(report, 0, report.Length);
                report[1] = request[1];
                switch (request[1])
                {
                    case 1:
                    case 2:
                        report[2] = (byte)(written ? 1 : 0);
                        break;
                    case 4:
                        if (PageFits(request[2]))
                        {
                            report[2] = 1;
                            Array.Copy(eeprom, request[2] * 32, report, 3, 32);
                        }
                        break;
                    case 6:
                        report[2] = (byte)'X';
                        report[3] = (byte)'A';
                        report[4] = (byte)'P';
                        break;
                    case 7:
                        // One byte per button (physical, CAN, multiplex, CAN-analog, analog,
                        // custom), none pressed, then one byte per output in id order.
                        int buttons = eeprom[10] + eeprom[7] + eeprom[2] + eeprom[7] + NB_ANALOG + eeprom[10];
                        int outputs = eeprom[3] + eeprom[11];
                        for (int id = 1; id <= outputs && 1 + buttons + id < report.Length; id++)
                        {
                            report[1 + buttons + id] = forcedOn.Contains(id) ? OUT_CMD : (byte)0;
                        }
                        break;
                    case 8:
                        // One byte per output from byte 2: no load draws any current.
                        break;
                }
            }
        }
    }
}
