/*
 * Shows a WPF window, either empty or displaying a caller-supplied HTML string in its embedded
 * browser control.
 */
using System.Windows;
using System.Windows.Controls;

namespace RTCM_Conf
{
    /// <summary>
    /// Interaction logic for ContextualHelpWindow.xaml
    /// </summary>
    public partial class ContextualHelpWindow : Window
    {
        public ContextualHelpWindow()
        {
            InitializeComponent();
        }

        public ContextualHelpWindow(string htmlParam)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the browser control exists; the markup renders
            // directly, with no URL or file.
            wbHtmlContent.NavigateToString(htmlParam);
        }
    }
}
