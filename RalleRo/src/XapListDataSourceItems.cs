using System.Collections.Generic;

namespace RalleRo
{
    /// <summary>
    /// The data sources that a data channel's DataSource indexes.
    /// </summary>
    public class XapListDataSourceItems
    {
        public List<XapDataSourceItem> ListDataSourceItems { get; set; } = new List<XapDataSourceItem>();
    }

    public class XapDataSourceItem
    {
        public int Code { get; set; }
    }
}
