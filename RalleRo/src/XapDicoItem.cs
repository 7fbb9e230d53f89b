using System.Collections.ObjectModel;

namespace RalleRo
{
    /// <summary>
    /// One group of the RTCM data table as it is saved: its key and its channels.
    /// </summary>
    public class XapDicoItem
    {
        public int id { get; set; }
        public ObservableCollection<XapDataVals> value { get; set; }
    }
}
