using System.Collections.ObjectModel;

namespace RalleRo
{
    /// <summary>
    /// Holds the alert message texts.
    /// </summary>
    public class XapAlertMsgTableViewModel
    {
        public ObservableCollection<string> ListeAlertMsgTable { get; set; } = new ObservableCollection<string>();
    }
}
