using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using RalleRo;

namespace RTCM_Conf
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: shows one RTCM_SW configuration and joins it to the
    /// module.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The program's one link to the module, which the popups use too.
        /// </summary>
        public static RTCM_HID hRTCM = new RTCM_HID();
        public static DocumentLibrary choosedConfig = new DocumentLibrary();

        private readonly RTCM_Config config = new RTCM_Config(0);
        private DispatcherTimer statusTimer;

        public MainWindow()
        {
            InitializeComponent();
            DataContext = config;

            lvSorties.ItemsSource = config.listSorties;
            icBoutonsCMD.ItemsSource = config.listBoutonsCMD;
            icBoutonsMULTI.ItemsSource = config.listBoutonsMULTI;
            icBoutonsCAN.ItemsSource = config.listBoutonsCAN;
            icBoutonsANALOG.ItemsSource = config.listBoutonsANALOG;
            icBoutonsCANANALOG.ItemsSource = config.listBoutonsCANANALOG;
            icBoutonsCMDCUSTOM.ItemsSource = config.listBoutonsCMDCUSTOM;
            cbTrameRPM.ItemsSource = config.listTramesCAN;
            cbOrdreRPM.ItemsSource = new[] { "LE", "BE" };
            cbBitRate1.ItemsSource = new[] { 0, 125000, 250000, 500000, 1000000 };
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (!hRTCM.Connect() || statusTimer != null)
                return;

            statusTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            statusTimer.Tick += StatusTimer_Tick;
            statusTimer.Start();
        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            byte[] status = new byte[126];
            if (hRTCM.GetStatus(ref status))
                config.ProcessStatus(status);

            byte[] currents = new byte[58];
            int currentsSum = 0;
            if (hRTCM.GetStatusCurrents(ref currents))
            {
                config.ProcessOutputCurrents(currents, ref currentsSum);
                lblCurrentsSum.Content = currentsSum + " A";
            }
        }

        private void Read_Click(object sender, RoutedEventArgs e)
        {
            byte[] image = hRTCM.GetConfigFromRTCM(pbTransfer);
            if (image != null && config.UpdateMbdConfigVersion(image))
                config.ApplyConfig(image);
        }

        private void Write_Click(object sender, RoutedEventArgs e)
        {
            hRTCM.SendConfigToRTCM(config.OverAllConfig(), pbTransfer);
        }

        private void ResetVersion_Click(object sender, RoutedEventArgs e)
        {
            hRTCM.ResetConfigVersionOnRTCM();
        }

        private void cbBitRate1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            config.SetBitRate1 = (int)cbBitRate1.SelectedItem;
        }

        private void lvSorties_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.DataContext is RTCM_Sortie sortie)
                sortie.ShowSubMenu(cvOverlay, e.GetPosition(cvOverlay), lvSorties);
        }

        private void Bouton_Click(object sender, MouseButtonEventArgs e)
        {
            new RTCM_Popup((RTCM_Bouton)((FrameworkElement)sender).DataContext, choosedConfig).Show();
        }

        private void Trigger_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragDrop.DoDragDrop((DependencyObject)sender, ((FrameworkElement)sender).DataContext, DragDropEffects.Copy);
        }
    }
}
