using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RalleRo
{
    /// <summary>
    /// The binary export of the CAN and hardware configurations, in the layout of the other
    /// exports.
    /// </summary>
    internal static class XapExport
    {
        /// <summary>
        /// Writes filePathParam + ".bin": the Int32 header, the 16-byte export origin, then each
        /// value as an Int32. Returns false for a null or empty path or on any exception, which is
        /// logged under the caller's name.
        /// </summary>
        internal static bool ExportInts(string filePathParam, IEnumerable<int> values, string caller)
        {
            byte[] byteArray = new byte[16];
            try
            {
                if (filePathParam == null)
                    return false;
                if (filePathParam.Equals(""))
                    return false;

                using (FileStream writer = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    BinaryWriter binWr = new BinaryWriter(writer, Encoding.UTF8);
                    binWr.Write(0x00504158);

                    Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(byteArray, 0);
                    binWr.Write(byteArray);

                    foreach (int value in values)
                    {
                        binWr.Write(value);
                    }
                    binWr.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                XapLogger.Log("[" + caller + "].ExportBinary() : " + e.Message);
                return false;
            }
        }
    }
}
