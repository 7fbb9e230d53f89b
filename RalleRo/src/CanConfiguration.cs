using System.Collections.Generic;
using System.Linq;

namespace RalleRo
{
    /// <summary>
    /// The configuration's CAN bus set-up: the bit rate and the identifiers of the frames read.
    /// </summary>
    public class CanConfiguration
    {
        public int BitRate { get; set; }
        public List<int> FrameIds { get; set; } = new List<int>();

        /// <summary>
        /// Writes filePathParam + ".bin" after the header and origin: the bit rate, then the frame
        /// count and each identifier. Returns false for a null or empty path or on any exception.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            return XapExport.ExportInts(filePathParam, new[] { BitRate, FrameIds.Count }.Concat(FrameIds), "CanConfiguration");
        }
    }
}
