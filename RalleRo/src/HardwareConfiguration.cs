using System.Collections.Generic;
using System.Linq;

namespace RalleRo
{
    /// <summary>
    /// The configuration's hardware settings, saved as HardConfig.xml.
    /// </summary>
    public class HardwareConfiguration
    {
        public List<int> Settings { get; set; } = new List<int>();

        /// <summary>
        /// Writes filePathParam + ".bin" after the header and origin: the setting count, then each
        /// setting. Returns false for a null or empty path or on any exception.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            return XapExport.ExportInts(filePathParam, new[] { Settings.Count }.Concat(Settings), "HardwareConfiguration");
        }
    }
}
