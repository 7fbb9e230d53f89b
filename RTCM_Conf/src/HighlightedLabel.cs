using System.Windows.Controls;

namespace RTCM_Conf
{
    /// <summary>
    /// The title label of the output popups.
    /// </summary>
    public class HighlightedLabel : Label
    {
    }
}
