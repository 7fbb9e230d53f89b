/*
 * Popup window that edits the settings of one RTCM_Bouton supplied by the caller. The constructor
 * binds the window to that object, hides or shows groups of controls according to the text of its
 * Type, and then calls InitButtonsState to write each setting's current value into a button
 * caption. Each click handler steps one numeric setting on the shared btn object through a fixed
 * range, wrapping back to the start, and rewrites the matching caption. Several ranges and
 * captions depend on the static MainWindow.choosedConfig.Config.Type: narrower for "LITE" on CAN
 * and CMD, wider on ANA. Changes are written straight to btn as the user clicks, so the OK button
 * only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleRo;
using System.Linq;
using System.Threading ;

namespace RTCM_Conf
{
    public partial class RTCM_Popup
    {
        private readonly AutoResetEvent _closedEvent;
          
        /// <summary>
        /// Maps each entry's position in ListeData to its text; filled at the end of
        /// InitButtonsState, with "OFF" normally at key 0.
        /// </summary>
        private Dictionary<UInt16, string> cbSrcAlertVals = new Dictionary<UInt16, string>();
        /// <summary>
        /// Public so a caller can turn off dragging; when true, RTCM_Popup_OnMouseDown returns
        /// before DragMove.
        /// </summary>
        public bool _disableDrag = false;
        /// <summary>
        /// The object being edited. It is also the DataContext, and every click handler writes to
        /// it directly, so there is no separate copy to commit or discard.
        /// </summary>
        private RTCM_Bouton btn;
        /// <summary>
        /// May be null; only read in InitButtonsState to collect data table names.
        /// </summary>
        private DocumentLibrary _doc;
        /// <summary>
        /// Starts empty and is replaced by the document's data table names when those exist; "OFF"
        /// is then added if missing.
        /// </summary>
        List<string> ListeData = new List<string>();

        /// <summary>
        /// The order matters: controls are hidden per type first, and InitButtonsState runs last
        /// because it can show threshold, hysteresis or min-max fields again for analog types.
        /// </summary>
        public RTCM_Popup(RTCM_Bouton btnParam, DocumentLibrary docParam)
        {
            // Must run before any named control is touched, since the controls are created here.
            InitializeComponent();
            MouseDown += RTCM_Popup_OnMouseDown;
            MouseLeave += RTCM_Popup_OnMouseLeave;
            // Keeps the popup above other windows, including the main window it was opened from.
            this.Topmost = true;
            btn = btnParam;
            // Bindings in the window resolve against the same btn instance that the click handlers
            // change.
            DataContext = btn;
            _doc = docParam;

            // Each type is matched by the text of Type.ToString(). The blocks are separate ifs,
            // not else-ifs, so a later block can undo an earlier one; nothing is hidden for a type
            // that matches none of them.
            if (btn.Type.ToString ().Equals ("TC_CAN"))
            {
                borderProtocolChoice.Visibility = Visibility.Hidden;
                btnProtocolChoice.Visibility = Visibility.Hidden;

                borderPositionChoice.Visibility = Visibility.Hidden;
                btnPositionChoice.Visibility = Visibility.Hidden;

                borderLedMode.Visibility = Visibility.Hidden;
                btnLedMode.Visibility = Visibility.Hidden;

                borderThreshold.Visibility = Visibility.Hidden;
                lblThreshold.Visibility = Visibility.Hidden;
                tbThreshold.Visibility = Visibility.Hidden;

                borderHysteresis.Visibility = Visibility.Hidden;
                lblHysteresis.Visibility = Visibility.Hidden;
                tbHysteresis.Visibility = Visibility.Hidden;

                borderMSBLSBChoice.Visibility = Visibility.Hidden;
                btnMSBLSBChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;

                borderCustomANAModeChoice.Visibility = Visibility.Hidden;
            }

            // TC_MULTI keeps protocol, position, LED mode and CMD choices visible and hides CAN,
            // threshold, hysteresis, byte order and ANA controls.
            if (btn.Type.ToString ().Equals ("TC_MULTI"))
            {
                borderCanChoice.Visibility = Visibility.Hidden;
                btnCanChoice.Visibility = Visibility.Hidden;

                borderThreshold.Visibility = Visibility.Hidden;
                lblThreshold.Visibility = Visibility.Hidden;
                tbThreshold.Visibility = Visibility.Hidden;

                borderHysteresis.Visibility = Visibility.Hidden;
                lblHysteresis.Visibility = Visibility.Hidden;
                tbHysteresis.Visibility = Visibility.Hidden;

                borderMSBLSBChoice.Visibility = Visibility.Hidden;
                btnMSBLSBChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;

                borderCustomANAModeChoice.Visibility = Visibility.Hidden;
            }

            // TC_PHYSCUSTOM also enters this block, which hides CMD choice; the TC_PHYSCUSTOM
            // block that follows shows it again.
            if (btn.Type.ToString ().Equals ("TC_PHYS")||btn.Type.ToString().Equals("TC_PHYSCUSTOM"))
            {
                borderCanChoice.Visibility = Visibility.Hidden;
                btnCanChoice.Visibility = Visibility.Hidden;

                borderProtocolChoice.Visibility = Visibility.Hidden;
                btnProtocolChoice.Visibility = Visibility.Hidden;

                borderPositionChoice.Visibility = Visibility.Hidden;
                btnPositionChoice.Visibility = Visibility.Hidden;

                borderLedMode.Visibility = Visibility.Hidden;
                btnLedMode.Visibility = Visibility.Hidden;

                borderThreshold.Visibility = Visibility.Hidden;
                lblThreshold.Visibility = Visibility.Hidden;
                tbThreshold.Visibility = Visibility.Hidden;

                borderHysteresis.Visibility = Visibility.Hidden;
                lblHysteresis.Visibility = Visibility.Hidden;
                tbHysteresis.Visibility = Visibility.Hidden;

                borderMSBLSBChoice.Visibility = Visibility.Hidden;
                btnMSBLSBChoice.Visibility = Visibility.Hidden;

                borderCMDChoice.Visibility = Visibility.Hidden;
                btnCMDChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;

                borderCustomANAModeChoice.Visibility = Visibility.Hidden;
                

            }

            // Runs after the TC_PHYS block, so for TC_PHYSCUSTOM the net result is the TC_PHYS
            // layout with CMD choice visible again.
            if (btn.Type.ToString().Equals("TC_PHYSCUSTOM"))
            {
                borderCMDChoice.Visibility = Visibility.Visible;
                btnCMDChoice.Visibility = Visibility.Visible;

                borderCustomANAModeChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;

                borderThreshold.Visibility = Visibility.Hidden;
                lblThreshold.Visibility = Visibility.Hidden;
                tbThreshold.Visibility = Visibility.Hidden;

                borderHysteresis.Visibility = Visibility.Hidden;
                lblHysteresis.Visibility = Visibility.Hidden;
                tbHysteresis.Visibility = Visibility.Hidden;
            }

            // Threshold and hysteresis stay visible here; for analog types InitButtonsState then
            // picks threshold or min-max from CustomANAModeChoice.
            if (btn.Type.ToString().Equals ("TC_ANALOG"))
            {
                borderCanChoice.Visibility = Visibility.Hidden;
                btnCanChoice.Visibility = Visibility.Hidden;

                borderProtocolChoice.Visibility = Visibility.Hidden;
                btnProtocolChoice.Visibility = Visibility.Hidden;

                borderPositionChoice.Visibility = Visibility.Hidden;
                btnPositionChoice.Visibility = Visibility.Hidden;

                borderLedMode.Visibility = Visibility.Hidden;
                btnLedMode.Visibility = Visibility.Hidden;

                borderMSBLSBChoice.Visibility = Visibility.Hidden;
                btnMSBLSBChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;
            }
            // TC_CAN_ANALOG keeps the CAN choice but moves its border into grid column 1 with a
            // margin of 34 left, 2 top, 2 right and 32 bottom; only the border is moved.
            if (btn.Type.ToString ().Equals ("TC_CAN_ANALOG"))
            {
                borderProtocolChoice.Visibility = Visibility.Hidden;
                btnProtocolChoice.Visibility = Visibility.Hidden;

                borderPositionChoice.Visibility = Visibility.Hidden;
                btnPositionChoice.Visibility = Visibility.Hidden;

                borderLedMode.Visibility = Visibility.Hidden;
                btnLedMode.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Hidden;
                btnANAChoice.Visibility = Visibility.Hidden;

                borderCanChoice.Visibility = Visibility.Visible;
                btnCanChoice.Visibility = Visibility.Visible;
                Grid.SetColumn(borderCanChoice, 1);
                borderCanChoice.Margin = new Thickness(34, 2, 2, 32);
            }

            // TC_ANALOGCUSTOM swaps CMD choice for ANA choice and hides the CAN, protocol,
            // position and LED mode controls.
            if (btn.Type.ToString().Equals("TC_ANALOGCUSTOM"))
            {

                borderCMDChoice.Visibility = Visibility.Hidden;
                btnCMDChoice.Visibility = Visibility.Hidden;

                borderANAChoice.Visibility = Visibility.Visible;
                btnANAChoice.Visibility = Visibility.Visible;

                borderCanChoice.Visibility = Visibility.Hidden;
                btnCanChoice.Visibility = Visibility.Hidden;

                borderProtocolChoice.Visibility = Visibility.Hidden;
                btnProtocolChoice.Visibility = Visibility.Hidden;

                borderPositionChoice.Visibility = Visibility.Hidden;
                btnPositionChoice.Visibility = Visibility.Hidden;

                borderLedMode.Visibility = Visibility.Hidden;
                btnLedMode.Visibility = Visibility.Hidden;
            }

            // Must come after the type blocks so that its analog-mode visibility settings take
            // effect.
            InitButtonsState();
        }

        /// <summary>
        /// Sets each caption from btn's current values. A value with no matching branch leaves the
        /// caption it already had, so an out-of-range value shows no error.
        /// </summary>
        private void InitButtonsState()
        {
           /* Declaration du contenu du bouton interrupteur*/
            if (btn.CanChoice == 0)
            {
                btnCanChoice.Content = ("CAN 1");
            }

            // On a LITE config, a stored CanChoice of 1 gets no caption here; only 0 is shown as
            // "CAN 1".
            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.CanChoice == 1)
                {
                    btnCanChoice.Content = ("CAN 2");
                }
            }



            /* Si bouton est INV */
            if (btn.Invert == 0)
            {
                btnInvertChoice.Content = ("Inverted OFF");
            }
            if (btn.Invert == 1)
            {
                btnInvertChoice.Content = ("Inverted ON");
            }


            /* Si bouton est Protocol */
            if (btn.Protocol == 0)
            {
                btnProtocolChoice.Content = ("Protocol \n OFF");
            }
            if (btn.Protocol == 1)
            {
                btnProtocolChoice.Content = "Protocol \n CFW SQ6";
            }


            /* Si bouton est Position */
            if (btn.Position == 0)
            {
                btnPositionChoice.Content = ("Pos 0");
            }
            if (btn.Position == 1)
            {
                btnPositionChoice.Content = ("Pos 1");
            }
            if (btn.Position == 2)
            {
                btnPositionChoice.Content = ("Pos 2");
            }
            if (btn.Position == 3)
            {
                btnPositionChoice.Content = ("Pos 3");
            }
            if (btn.Position == 4)
            {
                btnPositionChoice.Content = ("Pos 4");
            }
            if (btn.Position == 5)
            {
                btnPositionChoice.Content = ("Pos 5");
            }
            if (btn.Position == 6)
            {
                btnPositionChoice.Content = ("Pos 6");
            }
            if (btn.Position == 7)
            {
                btnPositionChoice.Content = ("Pos 7");
            }

            /* Si bouton est Led mode */
            if (btn.LedMode == 0)
            {
                btnLedMode.Content = ("LedMode \n Trig");
            }
            if (btn.LedMode == 1)
            {
                btnLedMode.Content = ("LedMode \n Output");
            }
            if (btn.LedMode == 2)
            {
                btnLedMode.Content = ("LedMode \n Seq");
            }


            /* Si bouton est Mem */
            if (btn.Mem == 0)
            {
                btnMemChoice.Content = ("Mem OFF");
            }
            if (btn.Mem == 1)
            {
                btnMemChoice.Content = ("Mem ON");
            }



            /* Si bouton pousoir ou rotatif */
            if (btn.IsToggle == 0)
            {
                btnIsToggleChoice.Content = ("Toggle OFF");
            }
            if (btn.IsToggle == 1)
            {
                btnIsToggleChoice.Content = ("Toggle ON");
            }

            

            /* Si bouton msb lsb */
            if (btn.MSBLSB == 0)
            {
                btnMSBLSBChoice.Content = ("MSB-LSB");
            }
            if (btn.MSBLSB == 1)
            {
                btnMSBLSBChoice.Content = ("LSB-MSB");
            }



            /* Si bouton CMD */
            if (btn.CMDChoice == 1)
            {
                btnCMDChoice.Content = ("CMD 1");
            }
            if (btn.CMDChoice == 2)
            {
                btnCMDChoice.Content = ("CMD 2");
            }
            if (btn.CMDChoice == 3)
            {
                btnCMDChoice.Content = ("CMD 3");
            }
            if (btn.CMDChoice == 4)
            {
                btnCMDChoice.Content = ("CMD 4");
            }
            if (btn.CMDChoice == 5)
            {
                btnCMDChoice.Content = ("CMD 5");
            }
            if (btn.CMDChoice == 6)
            {
                btnCMDChoice.Content = ("CMD 6");
            }
            if (btn.CMDChoice == 7)
            {
                btnCMDChoice.Content = ("CMD 7");
            }
            // CMD 8 to 10 are captioned only outside LITE, matching the 1–7 range that
            // btnCMDChoice_Click keeps on LITE.
            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.CMDChoice == 8)
                {
                    btnCMDChoice.Content = ("CMD 8");
                }
                if (btn.CMDChoice == 9)
                {
                    btnCMDChoice.Content = ("CMD 9");
                }
                if (btn.CMDChoice == 10)
                {
                    btnCMDChoice.Content = ("CMD 10");
                }
            }



            /* Celon le type de boitier choisit: 
             *  Si le boutton est sur un boitier LITE: */
            if (MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
               
                /* Si bouton ana */
                if (btn.ANAChoice == 1)
                {
                    btnANAChoice.Content = ("ANA 1");
                }
                if (btn.ANAChoice == 2)
                {
                    btnANAChoice.Content = ("ANA 2");
                }
                if (btn.ANAChoice == 3)
                {
                    btnANAChoice.Content = ("ANA 3");
                }
                if (btn.ANAChoice == 4)
                {
                    btnANAChoice.Content = ("ANA 4");
                }
                if (btn.ANAChoice == 5)
                {
                    btnANAChoice.Content = ("ANA 5");
                }
                if (btn.ANAChoice == 6)
                {
                    btnANAChoice.Content = ("ANA 6");
                }
                if (btn.ANAChoice == 7)
                {
                    btnANAChoice.Content = ("ANA 7");
                }

            }
            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.ANAChoice == 1)
                {
                    btnANAChoice.Content = ("ANA 1");
                }
                if (btn.ANAChoice == 2)
                {
                    btnANAChoice.Content = ("ANA 2");
                }
            }

            // Only analog types use the mode switch. A value of 2 shows the min and max fields and
            // hides threshold and hysteresis; 1 does the reverse. Any other value leaves the
            // constructor's visibility and the markup's state of the min and max fields.
            if (btn.Type.ToString().Equals("TC_ANALOG") || btn.Type.ToString().Equals("TC_CAN_ANALOG") || btn.Type.ToString().Equals("TC_ANALOGCUSTOM"))
            {
                /* Si bouton ana min-max */
                if (btn.CustomANAModeChoice == 2)
                {
                    btnCustomANAModeChoice.Content = ("Min-Max");
                    borderThreshold.Visibility = Visibility.Hidden;
                    lblThreshold.Visibility = Visibility.Hidden;
                    tbThreshold.Visibility = Visibility.Hidden;

                    borderHysteresis.Visibility = Visibility.Hidden;
                    lblHysteresis.Visibility = Visibility.Hidden;
                    tbHysteresis.Visibility = Visibility.Hidden;

                    lblMinVal.Visibility = Visibility.Visible;
                    borderMinVal.Visibility = Visibility.Visible;
                    tbMinVal.Visibility = Visibility.Visible;

                    lblMaxVal.Visibility = Visibility.Visible;
                    borderMaxVal.Visibility = Visibility.Visible;
                    tbMaxVal.Visibility = Visibility.Visible;
                }

                if (btn.CustomANAModeChoice == 1)
                {
                    btnCustomANAModeChoice.Content = ("Threshold");
                    borderThreshold.Visibility = Visibility.Visible;
                    lblThreshold.Visibility = Visibility.Visible;
                    tbThreshold.Visibility = Visibility.Visible;

                    borderHysteresis.Visibility = Visibility.Visible;
                    lblHysteresis.Visibility = Visibility.Visible;
                    tbHysteresis.Visibility = Visibility.Visible;

                    lblMinVal.Visibility = Visibility.Hidden;
                    borderMinVal.Visibility = Visibility.Hidden;
                    tbMinVal.Visibility = Visibility.Hidden;

                    lblMaxVal.Visibility = Visibility.Hidden;
                    borderMaxVal.Visibility = Visibility.Hidden;
                    tbMaxVal.Visibility = Visibility.Hidden;
                }
            }

            // Initialyse la listeData pour la fonction popup 
            /* Pour l'enumeration de la DataTable */
            if (_doc != null)
            {
                if (_doc.Config.ListeDataTable.ListeDataTable != null)
                {
                    // Replaces the list with a new one holding each table entry's Name, in table
                    // order.
                    ListeData = _doc.Config.ListeDataTable.ListeDataTable.Select(x => x.Name).ToList();
                }
            }
            // Find returns null when no entry equals "OFF". Inserting at index 0 shifts every name
            // up by one, so table names ["A","B"] become ["OFF","A","B"] with keys 0, 1 and 2.
            if (ListeData.Find(x => x == "OFF") == null)
            {
                ListeData.Insert(0, "OFF");
            }
            /* Pour l'enumeration de la DataTable */
            foreach (string item in ListeData)
            {
                try
                {
                    // IndexOf returns the first match, so a repeated name gives a key that is
                    // already present. Add then throws, the empty catch ignores it, and only the
                    // first copy is kept: ["OFF","A","A"] gives {0:"OFF", 1:"A"}.
                    cbSrcAlertVals.Add((UInt16)ListeData.IndexOf(item), item);
                    
                }
                catch (Exception)
                {

                }
                
            }
        }

        #region Reste
        /* Pour pouvoir faire glicer la fenetre */
        private void RTCM_Popup_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets a caller turn off dragging at run time without removing the handler.
            if (_disableDrag) return;
            // DragMove needs the left button held down, so presses of other buttons are ignored.
            if(e.ChangedButton == MouseButton.Left)
                DragMove();
        }
         
        private void RTCM_Popup_OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        // Bouton quitter le pop-up
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // No save step is needed because every setting was already written to btn when its
            // button was clicked.
            Close();
        }


        // Bouton can 1 / CAN2 
        private void btnCanChoice_Click(object sender, RoutedEventArgs e)
        {
            // Outside LITE this toggles 0 and 1. On LITE any value other than 1 is incremented and
            // then forced to 0, and 1 also becomes 0, so every click leaves CAN 1.
            if (btn.CanChoice != 1)
            {
                btn.CanChoice += 1;
                if (MainWindow.choosedConfig.Config.Type.Equals("LITE"))
                {
                    btn.CanChoice = 0;
                }
            }
            else
            {
                btn.CanChoice = 0;         
            }
            if (btn.CanChoice == 0)
            {
                btnCanChoice.Content = ("CAN 1");
            }
            // "CAN 2" is never shown on LITE, matching the reset to 0 above.
            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.CanChoice == 1)
                {
                    btnCanChoice.Content = ("CAN 2");
                }
            }

            // Runs only after a CAN change, once CanChoice and its caption have been updated.
            btn.MajListIdTrames();

        }
        //Bouton Invert 
        private void btnInvertChoice_Click(object sender, RoutedEventArgs e)
        {
            // Toggles 0 and 1. The test is "not 1", so a value outside that range is only
            // incremented and gets no caption. The handlers that follow use the same pattern with
            // their own upper limit.
            if (btn.Invert != 1)
            {
                btn.Invert += 1;
            }
            else
            {
                btn.Invert = 0;
            }
            if (btn.Invert == 0)
            {
                btnInvertChoice.Content = ("Inverted OFF");
            }
            if (btn.Invert == 1)
            {
                btnInvertChoice.Content = ("Inverted ON");
            }
        }


        /// <summary>
        /// Same two-state toggle as Invert; 1 goes back to 0.
        /// </summary>
        private void btnProtocolChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.Protocol != 1)
            {
                btn.Protocol += 1;
            }
            else
            {
                btn.Protocol = 0;
            }
            if (btn.Protocol == 0)
            {
                btnProtocolChoice.Content = ("Protocol \n OFF");
            }
            if (btn.Protocol == 1)
            {
                btnProtocolChoice.Content = "Protocol \n CFW SQ6";
            }

        }


        /// <summary>
        /// Cycles 0 to 7; for example 6 becomes 7 and 7 becomes 0.
        /// </summary>
        private void btnPositionChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.Position != 7)
            {
                btn.Position += 1;
            }
            else
            {
                btn.Position = 0;
            }
            if (btn.Position == 0)
            {
                btnPositionChoice.Content = ("Pos 0");
            }
            if (btn.Position == 1)
            {
                btnPositionChoice.Content = ("Pos 1");
            }
            if (btn.Position == 2)
            {
                btnPositionChoice.Content = ("Pos 2");
            }
            if (btn.Position == 3)
            {
                btnPositionChoice.Content = ("Pos 3");
            }
            if (btn.Position == 4)
            {
                btnPositionChoice.Content = ("Pos 4");
            }
            if (btn.Position == 5)
            {
                btnPositionChoice.Content = ("Pos 5");
            }
            if (btn.Position == 6)
            {
                btnPositionChoice.Content = ("Pos 6");
            }
            if (btn.Position == 7)
            {
                btnPositionChoice.Content = ("Pos 7");
            }
        }


        /// <summary>
        /// Cycles 0 → 1 → 2 → 0 through Trig, Output and Seq.
        /// </summary>
        private void btnLedMode_Click(object sender, RoutedEventArgs e)
        {
            if (btn.LedMode != 2)
            {
                btn.LedMode += 1;
            }
            else
            {
                btn.LedMode = 0;
            }
            if (btn.LedMode == 0)
            {
                btnLedMode.Content = ("LedMode \n Trig");
            }
            if (btn.LedMode == 1)
            {
                btnLedMode.Content = ("LedMode \n Output");
            }
            if (btn.LedMode == 2)
            {
                btnLedMode.Content = ("LedMode \n Seq");
            }
        }


        /// <summary>
        /// Two-state toggle, 0 and 1, like Invert.
        /// </summary>
        private void btnMemChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.Mem != 1)
            {
                btn.Mem += 1;
            }
            else
            {
                btn.Mem = 0;
            }
            if (btn.Mem == 0)
            {
                btnMemChoice.Content = ("Mem OFF");
            }
            if (btn.Mem == 1)
            {
                btnMemChoice.Content = ("Mem ON");
            }
        }

        /// <summary>
        /// Two-state toggle for IsToggle; the caption shows "Toggle ON" for 1.
        /// </summary>
        private void btnIsToggleChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.IsToggle != 1)
            {
                btn.IsToggle += 1;
            }
            else
            {
            btn.IsToggle = 0;
            }
            if (btn.IsToggle == 0)
            {
                btnIsToggleChoice.Content = ("Toggle OFF");
            }
            if (btn.IsToggle == 1)
            {
                btnIsToggleChoice.Content = ("Toggle ON");
            }
        }

        /// <summary>
        /// Toggles byte order: 0 shows "MSB-LSB" and 1 shows "LSB-MSB".
        /// </summary>
        private void btnMSBLSBChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.MSBLSB != 1)
            {
                btn.MSBLSB += 1;
            }
            else
            {
                btn.MSBLSB = 0;
            }
            if (btn.MSBLSB == 0)
            {
                btnMSBLSBChoice.Content = ("MSB-LSB");
            }
            if (btn.MSBLSB == 1)
            {
                btnMSBLSBChoice.Content = ("LSB-MSB");
            }
        }

        /// <summary>
        /// Enter moves focus off the field to the Invert button, as in the four text-box handlers
        /// below. If the field's Text binding keeps the default LostFocus trigger, this also pushes
        /// the typed value to the source.
        /// </summary>
        private void tbDebounce_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnInvertChoice.Focus();
        }

        /// <summary>
        /// Same Enter-to-leave behaviour for the threshold field.
        /// </summary>
        private void tbThreshold_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnInvertChoice.Focus();
        }

        /// <summary>
        /// Same Enter-to-leave behaviour for the hysteresis field.
        /// </summary>
        private void tbHysteresis_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnInvertChoice.Focus();
        }

        /// <summary>
        /// Same Enter-to-leave behaviour for the minimum value field.
        /// </summary>
        private void tbMinVal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnInvertChoice.Focus();
        }

        /// <summary>
        /// Same Enter-to-leave behaviour for the maximum value field.
        /// </summary>
        private void tbMaxVal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnInvertChoice.Focus();
        }

        /// <summary>
        /// Cycles 1 to 10 outside LITE and 1 to 7 on LITE. On LITE, 7 is incremented to 8 and then
        /// reset to 1; outside LITE, 10 goes straight back to 1. A stored 0 becomes 1 on the first
        /// click.
        /// </summary>
        private void btnCMDChoice_Click(object sender, RoutedEventArgs e)
        {
               

            if (btn.CMDChoice != 10)
            {
                btn.CMDChoice += 1;
                if (MainWindow.choosedConfig.Config.Type.Equals("LITE"))
                {
                    if (btn.CMDChoice > 7)
                    {
                        btn.CMDChoice = 1; 
                    }
                }
            }
            else
            {
                btn.CMDChoice = 1;
            }
            if (btn.CMDChoice == 1)
            {
                btnCMDChoice.Content = ("CMD 1");
            }
            if (btn.CMDChoice == 2)
            {
                btnCMDChoice.Content = ("CMD 2");
            }
            if (btn.CMDChoice == 3)
            {
                btnCMDChoice.Content = ("CMD 3");
            }
            if (btn.CMDChoice == 4)
            {
                btnCMDChoice.Content = ("CMD 4");
            }
            if (btn.CMDChoice == 5)
            {
                btnCMDChoice.Content = ("CMD 5");
            }
            if (btn.CMDChoice == 6)
            {
                btnCMDChoice.Content = ("CMD 6");
            }
            if (btn.CMDChoice == 7)
            {
                btnCMDChoice.Content = ("CMD 7");
            }

            // On LITE the value never exceeds 7 here, so these captions are needed only for other
            // configs.
            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.CMDChoice == 8)
                {
                    btnCMDChoice.Content = ("CMD 8");
                }
                if (btn.CMDChoice == 9)
                {
                    btnCMDChoice.Content = ("CMD 9");
                }
                if (btn.CMDChoice == 10)
                {
                    btnCMDChoice.Content = ("CMD 10");
                }
            }

            
        }

        /// <summary>
        /// The wrap point depends on the config: outside LITE, 2 goes back to 1; on LITE, 7 goes
        /// back to 1. Either way the value starts again at 1, not 0.
        /// </summary>
        private void btnANAChoice_Click(object sender, RoutedEventArgs e)
        {
            



            if (!MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.ANAChoice != 2)
                {
                    btn.ANAChoice += 1;
                }
                else
                {
                    btn.ANAChoice = 1;
                }
            }
            else
            {
                if (btn.ANAChoice != 7)
                {
                    btn.ANAChoice += 1;
                }
                else
                {
                    btn.ANAChoice = 1;
                }
            }

            // The captions for 1 and 2 apply to every config; 3 to 7 are added only for LITE
            // below.
            if (btn.ANAChoice == 1)
            {
                btnANAChoice.Content = ("ANA 1");
            }
            if (btn.ANAChoice == 2)
            {
                btnANAChoice.Content = ("ANA 2");
            }

            if (MainWindow.choosedConfig.Config.Type.Equals("LITE"))
            {
                if (btn.ANAChoice == 3)
                {
                    btnANAChoice.Content = ("ANA 3");
                }
                if (btn.ANAChoice == 4)
                {
                    btnANAChoice.Content = ("ANA 4");
                }
                if (btn.ANAChoice == 5)
                {
                    btnANAChoice.Content = ("ANA 5");
                }
                if (btn.ANAChoice == 6)
                {
                    btnANAChoice.Content = ("ANA 6");
                }
                if (btn.ANAChoice == 7)
                {
                    btnANAChoice.Content = ("ANA 7");
                }

            }
        }

        /// <summary>
        /// Acts only for the three analog types and does nothing for any other type. It toggles 1
        /// and 2, and a stored 0 becomes 1. It then swaps the threshold and hysteresis fields with
        /// the min and max fields, using the same layout rules as InitButtonsState.
        /// </summary>
        private void btnCustomANAModeChoice_Click(object sender, RoutedEventArgs e)
        {
            if (btn.Type.ToString().Equals("TC_ANALOG") || btn.Type.ToString().Equals("TC_CAN_ANALOG") || btn.Type.ToString().Equals("TC_ANALOGCUSTOM"))
            {
                if (btn.CustomANAModeChoice != 2)
                {
                    btn.CustomANAModeChoice += 1;
                }
                else
                {
                    btn.CustomANAModeChoice = 1;
                }

                // Mode 2 (Min-Max) hides threshold and hysteresis and shows the min and max
                // labels, borders and text boxes.
                if (btn.CustomANAModeChoice == 2)
                {
                    btnCustomANAModeChoice.Content = ("Min-Max");
                    borderThreshold.Visibility = Visibility.Hidden;
                    lblThreshold.Visibility = Visibility.Hidden;
                    tbThreshold.Visibility = Visibility.Hidden;

                    borderHysteresis.Visibility = Visibility.Hidden;
                    lblHysteresis.Visibility = Visibility.Hidden;
                    tbHysteresis.Visibility = Visibility.Hidden;

                    lblMinVal.Visibility = Visibility.Visible;
                    borderMinVal.Visibility = Visibility.Visible;
                    tbMinVal.Visibility = Visibility.Visible;

                    lblMaxVal.Visibility = Visibility.Visible;
                    borderMaxVal.Visibility = Visibility.Visible;
                    tbMaxVal.Visibility = Visibility.Visible;
                }

                // Mode 1 (Threshold) is the exact reverse of mode 2, so each click fully switches
                // the visible group.
                if (btn.CustomANAModeChoice == 1)
                {
                    btnCustomANAModeChoice.Content = ("Threshold");
                    borderThreshold.Visibility = Visibility.Visible;
                    lblThreshold.Visibility = Visibility.Visible;
                    tbThreshold.Visibility = Visibility.Visible;

                    borderHysteresis.Visibility = Visibility.Visible;
                    lblHysteresis.Visibility = Visibility.Visible;
                    tbHysteresis.Visibility = Visibility.Visible;

                    lblMinVal.Visibility = Visibility.Hidden;
                    borderMinVal.Visibility = Visibility.Hidden;
                    tbMinVal.Visibility = Visibility.Hidden;

                    lblMaxVal.Visibility = Visibility.Hidden;
                    borderMaxVal.Visibility = Visibility.Hidden;
                    tbMaxVal.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

    }
}
