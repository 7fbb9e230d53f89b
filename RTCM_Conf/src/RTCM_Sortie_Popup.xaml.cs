/*
 * Shows a topmost, draggable WPF window that edits one RTCM_Sortie output in place: its start
 * condition, current threshold, CAN-absent action, latency, CC action, and four command lists,
 * Cmds0 to Cmds3. The constructor builds the left column of property boxes in code, binds the
 * window to Sortie, and starts a 200 ms timer that keeps redrawing the four ListViews from those
 * lists through MajCommandes. Dropping a Trigger fills a "--" slot. A right double-click or the
 * context menu's Delete clears a slot back to "--", and the menu's + and - move a trigger within
 * its list. The context menu works through three shared fields: the right-button-down handler sets
 * them and the menu handlers use them and then reset them. Force ON/OFF and OK send forcing
 * commands through MainWindow.hRTCM, and OK also closes the window.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using System;
using System.Windows.Data;

namespace RTCM_Conf
{
    /// <summary>
    /// Interaction logic for RTCM_Sortie_Popup.xaml
    /// </summary>
    public partial class RTCM_Sortie_Popup : Window
    {
        /// <summary>
        /// When true, left-button presses on the window no longer start a drag. The field is public
        /// so other code can turn dragging off.
        /// </summary>
        public bool _disableDrag = false;
        private readonly AutoResetEvent _closedEvent;

        /// <summary>
        /// The output being edited. Property boxes, XAML bindings and click handlers all write
        /// straight to this object rather than to a copy, so every change is live at once.
        /// </summary>
        private RTCM_Sortie Sortie;
        /// <summary>
        /// Points to one of Sortie.Cmds0..Cmds3, chosen by whichever list's right-button-down
        /// handler ran last. The three menu click handlers reset it to null.
        /// </summary>
        private List<Trigger> ContextMenuListe;
        /// <summary>
        /// The ListView that matches ContextMenuListe. It is set and cleared together with it.
        /// </summary>
        private ListView ContextMenuListeView;
        /// <summary>
        /// Index of the slot that was right-clicked in ContextMenuListe. A value of -1 means the
        /// cursor was over no slot, and the menu handlers put it back to -1 after each use.
        /// </summary>
        private int indexContextMenu = -1;
        /// <summary>
        /// Drives the periodic redraw of the four command lists. It is stopped by the window's
        /// Closed handler.
        /// </summary>
        private DispatcherTimer TriggerTimer;

        /// <summary>
        /// Maps each key to a label for the global group-operator combo, which offers only OR (0)
        /// and AND (1).
        /// </summary>
        private Dictionary<int, string> cbAlignmentVals = new Dictionary<int, string>();
        /// <summary>
        /// The same map with VAL added as key 2, shared by the four per-list operator combos.
        /// </summary>
        private Dictionary<int, string> cbAlignmentVals2 = new Dictionary<int, string>();

        public RTCM_Sortie_Popup(RTCM_Sortie SortieParam)
        {
            // This must run first so that the XAML-named controls (LeftPanelGrid, LstCmds0..3, the
            // combos, btnCCAction) exist before the code below uses them.
            InitializeComponent();
            MouseDown += RTCM_Sortie_Popup_OnMouseDown;
            MouseLeave += RTCM_Sortie_Popup_OnMouseLeave;

            // Keeps the popup above the main window while it is open.
            Topmost = true;
            Sortie = SortieParam;

            // The vertical stack that holds the title, the property boxes and the two buttons,
            // placed in the XAML grid's left column.
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;
            LeftPanelGrid.Children.Add(panel);

            // Its DataContext is the window rather than Sortie. The title text itself is a fixed
            // copy of Sortie.Name taken once here.
            HighlightedLabel lb = new HighlightedLabel();
            lb.Content = Sortie.Name;
            lb.DataContext = this;
            lb.VerticalAlignment = VerticalAlignment.Center;
            lb.HorizontalAlignment = HorizontalAlignment.Center;
            lb.FontWeight = FontWeights.DemiBold;
            panel.Children.Add(lb);

            // Each box shows the named Sortie property and cycles it on click through the handler
            // passed in.
            panel.Children.Add(CreePropertyBox("Démarrage", "StartStr", MbStart_MouseDown));

            // HP outputs show and cycle SeuilH, all others SeuilM. Mbseuil_MouseDown makes the
            // same Type test, so a click always cycles the property that is on display.
            if (Sortie.Type == RTCM_Sortie.TypeSortie.HP)
                panel.Children.Add(CreePropertyBox("Courant Max", "SeuilH", Mbseuil_MouseDown));
            else
                panel.Children.Add(CreePropertyBox("Courant Max", "SeuilM", Mbseuil_MouseDown));

            // Clicking this box cycles NoCAN through the ACTION values.
            panel.Children.Add(CreePropertyBox("CAN absent", "NoCAN", MbNoCAN_MouseDown));
            // Clicking this box cycles OCLatency through the LatencyTime values.
            panel.Children.Add(CreePropertyBox("Tps Lat. CC", "OCLatency", MbOCLatency_MouseDown));

            // Sends a force-on or force-off command for this output to the device, chosen from the
            // current Cmd state.
            Button btnForceOutput = new Button();
            btnForceOutput.Name = "btnForceOutput";
            btnForceOutput.Content = "Force ON/OFF";
            btnForceOutput.Background = Brushes.White;
            btnForceOutput.BorderBrush = Brushes.BlueViolet;
            btnForceOutput.BorderThickness = new Thickness(1);
            btnForceOutput.Width = 80;
            btnForceOutput.Click += new RoutedEventHandler(BtnForceOutput_Click);
            panel.Children.Add(btnForceOutput);

            //Autre bouton
            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Content = "OK";
            btnOK.Background = Brushes.White;
            btnOK.BorderBrush = Brushes.BlueViolet;
            btnOK.BorderThickness = new Thickness(1);
            btnOK.Width = 80;
            // This OK button is wired to RTCM_Sortie_OKClick, which resets any forcing on the
            // device before closing, not to btnOK_Click.
            btnOK.Click += new RoutedEventHandler(RTCM_Sortie_OKClick);
            panel.Children.Add(btnOK);

            // Fills the lists right away so they are not empty during the first 200 ms before the
            // timer's first tick.
            MajCommandes();

            cbAlignmentVals.Add(0, "OR");
            cbAlignmentVals.Add(1, "AND");

            cbAlignmentVals2.Add(0, "OR");
            cbAlignmentVals2.Add(1, "AND");
            cbAlignmentVals2.Add(2, "VAL");

            // The global combo gets only the two-entry map, so VAL cannot be picked there.
            cbAllGroupOpe.ItemsSource = cbAlignmentVals;
            cbOpeLst0.ItemsSource = cbAlignmentVals2;
            // The four per-list combos share one dictionary as their source. That is fine because
            // each combo keeps its own selection.
            cbOpeLst1.ItemsSource = cbAlignmentVals2;
            cbOpeLst2.ItemsSource = cbAlignmentVals2;
            cbOpeLst3.ItemsSource = cbAlignmentVals2;

            // Each combo displays the dictionary entry's Value text, and its SelectedValue is the
            // int Key: 0, 1, or 2 for VAL.
            cbOpeLst0.DisplayMemberPath = "Value";
            cbOpeLst0.SelectedValuePath = "Key";

            cbOpeLst1.DisplayMemberPath = "Value";
            cbOpeLst1.SelectedValuePath = "Key";

            cbOpeLst2.DisplayMemberPath = "Value";
            cbOpeLst2.SelectedValuePath = "Key";

            cbOpeLst3.DisplayMemberPath = "Value";
            cbOpeLst3.SelectedValuePath = "Key";

            cbAllGroupOpe.DisplayMemberPath = "Value";
            cbAllGroupOpe.SelectedValuePath = "Key";

            //data context
            DataContext = Sortie;

            // Sets the CC action button caption from CCAction: 0 is a 1 s retry, 1 is three 1 s
            // retries, 2 is switch off. Any other value leaves the caption as defined in XAML.
            if (Sortie.CCAction == 0)
            {
                btnCCAction.Content = "CC Action \n" + $"Retry 1s";
            }
            if (Sortie.CCAction == 1)
            {
                btnCCAction.Content = "CC Action \n" + $"Retry 3 x 1s";
            }
            if (Sortie.CCAction == 2)
            {
                btnCCAction.Content = "CC Action \n" + $"Set Off";
            }

            // The timer keeps ticking while the window is open, so the lists are rebuilt
            // repeatedly even when nothing has changed. It stops when the window closes.
            TriggerTimer = new DispatcherTimer();
            // Each tick only queues the redraw. The rebuild itself happens in MajCommandes.
            TriggerTimer.Tick += UpdateListesCommandes;
            TriggerTimer.Interval = TimeSpan.FromMilliseconds(200);
            TriggerTimer.Start();
            Closed += (sender, e) => TriggerTimer.Stop();

        }


        /// <summary>
        /// DragMove throws unless the left button is down, so other buttons and the _disableDrag
        /// flag skip it.
        /// </summary>
        private void RTCM_Sortie_Popup_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_disableDrag && e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void RTCM_Sortie_Popup_OnMouseLeave(object sender, MouseEventArgs e)
        {

        }


        /// <summary>
        /// Closes the window without sending any command to the device, unlike RTCM_Sortie_OKClick.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Tests whether a point lies in the bounding box of the target and its descendants. The
        /// point must be in the target's own coordinates, which is why callers pass
        /// e.GetPosition(item). For a 74x45 item the bounds are (0,0)-(74,45), so (10,20) is inside
        /// and (80,20) is not.
        /// </summary>
        static bool IsMouseOverTarget(Visual target, Point point)
        {
            var tb = VisualTreeHelper.GetDescendantBounds(target);
            return tb.Contains(point);
        }


        /// <summary>
        /// Finds the slot under the cursor by hit-testing each realized item container in turn,
        /// then copies the dropped Trigger into that slot.
        /// </summary>
        private void LstCmds0_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(Trigger))) return;
            // This stays -1 when the drop lands outside every item, for example in the empty space
            // after the last slot. The drop is then ignored.
            int dropIndex = -1;
            for (int i = 0; i < this.Sortie.Cmds0.Count; i++)
            {
                // MajCommandes adds ListViewItem objects directly, and they serve as their own
                // containers, so this cast to ListBoxItem (their base class) succeeds.
                ListBoxItem item = this.LstCmds0.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item == null) continue; // ListBoxItem not created on screen yet...
                if (IsMouseOverTarget(item, e.GetPosition(item)))
                {
                    dropIndex = i;
                    break;
                }
            }
            // The dropped trigger is copied, so the item in the source list is left untouched and
            // each slot owns its own instance. A drop that carries no Trigger, such as text or a
            // file, is ignored above; the Trigger must have a non-null Parent.
            Trigger trigger = new Trigger((Trigger)e.Data.GetData(typeof(Trigger)));
            trigger.displayName = $"{trigger.Parent.Name} | {trigger.Name}";
            // The free-slot test looks at the whole list, not at the target slot. If any slot is
            // "--", a drop on an occupied slot still overwrites it. If no slot is "--", every drop
            // is refused.
            if (this.Sortie.Cmds0.Any(x => x.displayName.Equals("--")) && dropIndex >= 0)
            {
                this.Sortie.Cmds0[dropIndex] = trigger;
                // Giving the output a command while it starts automatically switches it to command
                // start. SC_CMD and SC_INACTIVE are left as they are.
                if (this.Sortie.Start == START_CONDITION.SC_AUTO) this.Sortie.Start = START_CONDITION.SC_CMD;
                // Redraws at once instead of waiting up to 200 ms for the next timer tick.
                MajCommandes();
            }
        }

        /// <summary>
        /// Drop handler for the second list, working like LstCmds0_Drop but on Cmds1 and LstCmds1.
        /// </summary>
        private void LstCmds1_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(Trigger))) return;
            int dropIndex = -1;
            for (int i = 0; i < this.Sortie.Cmds1.Count; i++)
            {
                ListBoxItem item = this.LstCmds1.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item == null) continue; // ListBoxItem not created on screen yet...
                if (IsMouseOverTarget(item, e.GetPosition(item)))
                {
                    dropIndex = i;
                    break;
                }
            }
            // A copy is stored, as for Cmds0, and the Trigger's Parent must not be null.
            Trigger trigger = new Trigger((Trigger)e.Data.GetData(typeof(Trigger)));
            trigger.displayName = $"{trigger.Parent.Name} | {trigger.Name}";
            if (this.Sortie.Cmds1.Any(x => x.displayName.Equals("--")) && dropIndex >= 0)
            {
                this.Sortie.Cmds1[dropIndex] = trigger;
                if (this.Sortie.Start == START_CONDITION.SC_AUTO) this.Sortie.Start = START_CONDITION.SC_CMD;
                MajCommandes();
            }
        }

        /// <summary>
        /// Drop handler for the third list, working like LstCmds0_Drop but on Cmds2 and LstCmds2.
        /// </summary>
        private void LstCmds2_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(Trigger))) return;
            int dropIndex = -1;
            for (int i = 0; i < this.Sortie.Cmds2.Count; i++)
            {
                ListBoxItem item = this.LstCmds2.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item == null) continue; // ListBoxItem not created on screen yet...
                if (IsMouseOverTarget(item, e.GetPosition(item)))
                {
                    dropIndex = i;
                    break;
                }
            }
            Trigger trigger = new Trigger((Trigger)e.Data.GetData(typeof(Trigger)));
            trigger.displayName = $"{trigger.Parent.Name} | {trigger.Name}";
            if (this.Sortie.Cmds2.Any(x => x.displayName.Equals("--")) && dropIndex >= 0)
            {
                this.Sortie.Cmds2[dropIndex] = trigger;
                if (this.Sortie.Start == START_CONDITION.SC_AUTO) this.Sortie.Start = START_CONDITION.SC_CMD;
                MajCommandes();
            }
        }

        /// <summary>
        /// Drop handler for the fourth list, working like LstCmds0_Drop but on Cmds3 and LstCmds3.
        /// </summary>
        private void LstCmds3_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(Trigger))) return;
            int dropIndex = -1;
            for (int i = 0; i < this.Sortie.Cmds3.Count; i++)
            {
                ListBoxItem item = this.LstCmds3.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item == null) continue; // ListBoxItem not created on screen yet...
                if (IsMouseOverTarget(item, e.GetPosition(item)))
                {
                    dropIndex = i;
                    break;
                }
            }
            Trigger trigger = new Trigger((Trigger)e.Data.GetData(typeof(Trigger)));
            trigger.displayName = $"{trigger.Parent.Name} | {trigger.Name}";
            if (this.Sortie.Cmds3.Any(x => x.displayName.Equals("--")) && dropIndex >= 0)
            {
                this.Sortie.Cmds3[dropIndex] = trigger;
                if (this.Sortie.Start == START_CONDITION.SC_AUTO) this.Sortie.Start = START_CONDITION.SC_CMD;
                MajCommandes();
            }
        }

        /// <summary>
        /// The timer already ticks on the UI thread. Queuing at Background priority lets pending
        /// input and rendering run before the four lists are rebuilt.
        /// </summary>
        private void UpdateListesCommandes(object sender, EventArgs e)
        {
            // BeginInvoke returns at once, so a tick never waits for the rebuild to finish.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                MajCommandes();
            }));

        }

        /// <summary>
        /// Clears and refills all four ListViews from Cmds0..Cmds3, one new ListViewItem per entry,
        /// so view index i always matches list index i. The drop, double-click and context-menu
        /// handlers depend on that match. Because the items are recreated each time, any selection
        /// in the views is lost on each call.
        /// </summary>
        public void MajCommandes()
        {
            // All four lists are emptied before any is refilled, so a list that shrank leaves no
            // stale items behind.
            LstCmds0.Items.Clear();
            LstCmds1.Items.Clear();
            LstCmds2.Items.Clear();
            LstCmds3.Items.Clear();

            for (int i = 0; i < this.Sortie.Cmds0.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                // The item shows only the display text. "--" marks an empty slot.
                item.Content = this.Sortie.Cmds0[i].displayName;
                item.Width = 74;
                item.Height = 45;
                item.HorizontalContentAlignment = HorizontalAlignment.Center;
                item.BorderThickness = new Thickness(1, 1, 1, 1);
                item.Margin = new Thickness(2, 0, 2, 0);
                item.BorderBrush = Brushes.Gray;

                // Active triggers are drawn cyan. A slot cleared to "--" stays white even if its
                // Trigger still has isActive set, because clearing changes only displayName. For
                // example, an active slot that is right double-clicked turns white on the next
                // redraw.
                if (this.Sortie.Cmds0[i].isActive && this.Sortie.Cmds0[i].displayName != "--")
                    item.Background = Brushes.Cyan;
                else
                    item.Background = Brushes.White;


                LstCmds0.Items.Add(item);
            }
            // Second list, built the same way from Cmds1.
            for (int i = 0; i < this.Sortie.Cmds1.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Content = this.Sortie.Cmds1[i].displayName;
                item.Width = 74;
                item.Height = 45;
                item.HorizontalContentAlignment = HorizontalAlignment.Center;
                item.BorderThickness = new Thickness(1, 1, 1, 1);
                item.Margin = new Thickness(2, 0, 2, 0);
                item.BorderBrush = Brushes.Gray;
                if ((this.Sortie.Cmds1[i].isActive) && this.Sortie.Cmds1[i].displayName != "--")
                    item.Background = Brushes.Cyan;
                else
                    item.Background = Brushes.White;
                LstCmds1.Items.Add(item);
            }

            // Third list, built the same way from Cmds2.
            for (int i = 0; i < this.Sortie.Cmds2.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Content = this.Sortie.Cmds2[i].displayName;
                item.Width = 74;
                item.Height = 45;
                item.HorizontalContentAlignment = HorizontalAlignment.Center;
                item.BorderThickness = new Thickness(1, 1, 1, 1);
                item.Margin = new Thickness(2, 0, 2, 0);
                item.BorderBrush = Brushes.Gray;

                if (this.Sortie.Cmds2[i].isActive && this.Sortie.Cmds2[i].displayName != "--")
                    item.Background = Brushes.Cyan;
                else
                    item.Background = Brushes.White;
                LstCmds2.Items.Add(item);
            }

            // Fourth list, built the same way from Cmds3.
            for (int i = 0; i < this.Sortie.Cmds3.Count; i++)
            {
                ListViewItem item = new ListViewItem();
                item.Content = this.Sortie.Cmds3[i].displayName;
                item.Width = 74;
                item.Height = 45;
                item.HorizontalContentAlignment = HorizontalAlignment.Center;
                item.BorderThickness = new Thickness(1, 1, 1, 1);
                item.Margin = new Thickness(2, 0, 2, 0);
                item.BorderBrush = Brushes.Gray;

                if (this.Sortie.Cmds3[i].isActive && this.Sortie.Cmds3[i].displayName != "--")
                    item.Background = Brushes.Cyan;
                else
                    item.Background = Brushes.White;
                LstCmds3.Items.Add(item);
            }
        }


        /// <summary>
        /// Builds a gold rounded box holding a small title and a value control bound to the named
        /// Sortie property. Type 0, the default and the only one passed here, gives a read-only
        /// Label. Any other type gives a TextBox, whose Text binding is two-way by WPF default.
        /// When a handler is given, it is attached to the whole border, so a click on the title
        /// also fires it.
        /// </summary>
        private Border CreePropertyBox(string Titre, string property, MouseButtonEventHandler mb_MouseDown, int type = 0)
        {
            Border LabelProperty1b = new Border();
            // DataContext is set on the box and on the value control so the path binding resolves
            // against Sortie, whatever the window's DataContext is when the box is built.
            LabelProperty1b.DataContext = Sortie;
            LabelProperty1b.CornerRadius = new CornerRadius(5);
            LabelProperty1b.Background = new SolidColorBrush(Colors.Gold);
            LabelProperty1b.BorderBrush = new SolidColorBrush(Colors.BlueViolet);
            LabelProperty1b.BorderThickness = new Thickness(1);
            LabelProperty1b.Width = 90;
            LabelProperty1b.Margin = new Thickness(2);
            LabelProperty1b.Padding = new Thickness(1);
            if (mb_MouseDown != null) LabelProperty1b.MouseDown += mb_MouseDown;

            StackPanel panelProperty1 = new StackPanel();
            panelProperty1.Orientation = Orientation.Vertical;

            Label property1Label = new Label();
            property1Label.Content = Titre;
            property1Label.VerticalAlignment = VerticalAlignment.Center;
            property1Label.HorizontalAlignment = HorizontalAlignment.Center;
            property1Label.Width = 85;
            property1Label.Padding = new Thickness(0);
            property1Label.FontSize = 10;
            panelProperty1.Children.Add(property1Label);

            if (type == 0)
            {
                Label PropertyValuelabel = new Label();
                PropertyValuelabel.DataContext = Sortie;
                PropertyValuelabel.VerticalAlignment = VerticalAlignment.Center;
                PropertyValuelabel.HorizontalAlignment = HorizontalAlignment.Center;
                PropertyValuelabel.Width = 85;
                PropertyValuelabel.Padding = new Thickness(0);
                // The binding path is a plain string. A name that matches no Sortie property shows
                // nothing and throws nothing, because WPF only logs such binding errors.
                PropertyValuelabel.SetBinding(Label.ContentProperty, new Binding(property));
                panelProperty1.Children.Add(PropertyValuelabel);
            }
            else
            {
                TextBox PropertyValuelabel = new TextBox();
                PropertyValuelabel.DataContext = Sortie;
                PropertyValuelabel.VerticalAlignment = VerticalAlignment.Center;
                PropertyValuelabel.HorizontalAlignment = HorizontalAlignment.Center;
                PropertyValuelabel.Width = 60;
                PropertyValuelabel.Padding = new Thickness(0);
                PropertyValuelabel.Background = new SolidColorBrush(Colors.Gold);
                PropertyValuelabel.BorderThickness = new Thickness(0);
                // Edits typed here flow back into the Sortie property through the default two-way
                // Text binding.
                PropertyValuelabel.SetBinding(TextBox.TextProperty, new Binding(property));
                panelProperty1.Children.Add(PropertyValuelabel);
            }

            LabelProperty1b.Child = panelProperty1;
            return LabelProperty1b;
        }

        #region Button_Click

        /// <summary>
        /// Cycles the CAN-absent action on each click of its box.
        /// </summary>
        private void MbNoCAN_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CycleNoCAN();
        }

        /// <summary>
        /// Wraps from the largest LatencyTime value back to the smallest. Otherwise it adds one to
        /// the underlying value, so it steps through consecutive numbers.
        /// </summary>
        private void MbOCLatency_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Sortie.OCLatency == Enum.GetValues(typeof(LatencyTime)).Cast<LatencyTime>().Max())
                Sortie.OCLatency = Enum.GetValues(typeof(LatencyTime)).Cast<LatencyTime>().Min();
            else
                Sortie.OCLatency++;
        }

        /// <summary>
        /// Cycles whichever threshold property the box shows for this output type.
        /// </summary>
        private void Mbseuil_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Sortie.Type == RTCM_Sortie.TypeSortie.HP)
                CycleSeuilH();
            else
                CycleSeuilM();
        }

        /// <summary>
        /// Cycles AUTO, then CMD, then INACTIVE, then back to AUTO. Any other value is sent to
        /// AUTO.
        /// </summary>
        private void MbStart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Sortie.Start == START_CONDITION.SC_AUTO)
                Sortie.Start = START_CONDITION.SC_CMD;
            else if (Sortie.Start == START_CONDITION.SC_CMD)
                Sortie.Start = START_CONDITION.SC_INACTIVE;
            else
                Sortie.Start = START_CONDITION.SC_AUTO;
        }

        /// <summary>
        /// Toggles the forced state on the device, choosing the command from the current Cmd value.
        /// When Cmd is false it forces on, otherwise it forces off. Sortie itself is not changed
        /// here.
        /// </summary>
        private void BtnForceOutput_Click(object sender, RoutedEventArgs e)
        {
            if (Sortie.Cmd == false)
                MainWindow.hRTCM.SendForceOutputCommandToRTCM((byte)Sortie._index, FORCED_STATE.FORCED_ON);
            else
                MainWindow.hRTCM.SendForceOutputCommandToRTCM((byte)Sortie._index, FORCED_STATE.FORCED_OFF);
        }

        /// <summary>
        /// Releases any forcing with FORCED_RST before closing, so the output does not stay forced
        /// after the popup goes away.
        /// </summary>
        private void RTCM_Sortie_OKClick(object sender, RoutedEventArgs e)
        {
            MainWindow.hRTCM.SendForceOutputCommandToRTCM((byte)Sortie._index, FORCED_STATE.FORCED_RST);
            Close();
        }

        /// <summary>
        /// Wraps SeuilH from the largest SeuilCourantBasH value back to the smallest, and otherwise
        /// steps it up by one.
        /// </summary>
        private void CycleSeuilH()
        {
            if (Sortie.SeuilH == Enum.GetValues(typeof(SeuilCourantBasH)).Cast<SeuilCourantBasH>().Max())
                Sortie.SeuilH = Enum.GetValues(typeof(SeuilCourantBasH)).Cast<SeuilCourantBasH>().Min();
            else
                Sortie.SeuilH++;
        }
        /// <summary>
        /// Same wrap-around cycle for SeuilM over SeuilCourantBasM.
        /// </summary>
        private void CycleSeuilM()
        {
            if (Sortie.SeuilM == Enum.GetValues(typeof(SeuilCourantBasM)).Cast<SeuilCourantBasM>().Max())
                Sortie.SeuilM = Enum.GetValues(typeof(SeuilCourantBasM)).Cast<SeuilCourantBasM>().Min();
            else
                Sortie.SeuilM++;
        }
        /// <summary>
        /// Same wrap-around cycle for NoCAN over ACTION.
        /// </summary>
        private void CycleNoCAN()
        {
            if (Sortie.NoCAN == Enum.GetValues(typeof(ACTION)).Cast<ACTION>().Max())
                Sortie.NoCAN = Enum.GetValues(typeof(ACTION)).Cast<ACTION>().Min();
            else
                Sortie.NoCAN++;
        }

        #endregion


        /// <summary>
        /// A right double-click clears the slot under the cursor to "--" without removing it. Its
        /// index is used against Cmds0, which relies on the ListView items matching that list one
        /// to one.
        /// </summary>
        private void LstCmds0_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ContainerFromElement walks up from the clicked visual, such as the item's text, to
            // its ListViewItem. IndexOf then gives that item's position, or -1 when the click is
            // not inside any item.
            int slot = LstCmds0.Items.IndexOf(LstCmds0.ContainerFromElement((DependencyObject)e.OriginalSource));
            if (e.ChangedButton == MouseButton.Right && slot >= 0)
            {

                // Only the name is reset. The same Trigger object stays in the slot, which counts
                // as free from then on for drops and the context menu.
                this.Sortie.Cmds0[slot].displayName = "--";
                MajCommandes();

            }
        }

        /// <summary>
        /// Same right double-click clearing for Cmds1.
        /// </summary>
        private void LstCmds1_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int slot = LstCmds1.Items.IndexOf(LstCmds1.ContainerFromElement((DependencyObject)e.OriginalSource));
            if (e.ChangedButton == MouseButton.Right && slot >= 0)
            {
                this.Sortie.Cmds1[slot].displayName = "--";
                MajCommandes();
            }
        }

        /// <summary>
        /// Same right double-click clearing for Cmds2.
        /// </summary>
        private void LstCmds2_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int slot = LstCmds2.Items.IndexOf(LstCmds2.ContainerFromElement((DependencyObject)e.OriginalSource));
            if (e.ChangedButton == MouseButton.Right && slot >= 0)
            {
                this.Sortie.Cmds2[slot].displayName = "--";
                MajCommandes();
            }
        }

        /// <summary>
        /// Same right double-click clearing for Cmds3.
        /// </summary>
        private void LstCmds3_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int slot = LstCmds3.Items.IndexOf(LstCmds3.ContainerFromElement((DependencyObject)e.OriginalSource));
            if (e.ChangedButton == MouseButton.Right && slot >= 0)
            {
                this.Sortie.Cmds3[slot].displayName = "--";
                MajCommandes();
            }
        }

        /// <summary>
        /// Limits the mask box to at most two hex characters by swallowing keys before the TextBox
        /// sees them. In all four Caps Lock and Shift states, the box accepts numpad digits, A to
        /// F, Delete, Backspace, Left and Right. Top-row digits D0 to D9 and the Shift keys are
        /// accepted in only two states: Caps Lock on without Shift, and Caps Lock off with Shift.
        /// </summary>
        private void tbMaskLst0_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //hex and alphanumeric keyboard input check
            bool isOk = true;

            //Lock case
            if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else //sans Shift Clavier en minuscule
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            else //lock Off
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            // Setting Handled in PreviewKeyDown stops the key before the TextBox inserts it.
            if (isOk == false)
                e.Handled = true;
            // At two characters with nothing selected, every key except the four editing keys is
            // swallowed. For example, with "3F" typed, pressing A does nothing. With "F" selected,
            // A is let through and replaces it, giving "3A".
            if (tbMaskLst0.Text.Length >= 2)
            {
                if (tbMaskLst0.SelectedText.Length == 0)
                {
                    if (e.Key != Key.Delete && e.Key != Key.Back
                        && e.Key != Key.Left && e.Key != Key.Right)
                        e.Handled = true;
                }
                else if (isOk == false)
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Same hex-key filter and two-character limit for the second mask box.
        /// </summary>
        private void tbMaskLst1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //hex and alphanumeric keyboard input check
            bool isOk = true;

            //Lock case
            if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else //sans Shift Clavier en minuscule
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            else //lock Off
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            if (isOk == false)
                e.Handled = true;
            if (tbMaskLst1.Text.Length >= 2)
            {
                if (tbMaskLst1.SelectedText.Length == 0)
                {
                    if (e.Key != Key.Delete && e.Key != Key.Back
                        && e.Key != Key.Left && e.Key != Key.Right)
                        e.Handled = true;
                }
                else if (isOk == false)
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Same hex-key filter and two-character limit for the third mask box.
        /// </summary>
        private void tbMaskLst2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //hex and alphanumeric keyboard input check
            bool isOk = true;

            //Lock case
            if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else //sans Shift Clavier en minuscule
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            else //lock Off
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            if (isOk == false)
                e.Handled = true;
            if (tbMaskLst2.Text.Length >= 2)
            {
                if (tbMaskLst2.SelectedText.Length == 0)
                {
                    if (e.Key != Key.Delete && e.Key != Key.Back
                        && e.Key != Key.Left && e.Key != Key.Right)
                        e.Handled = true;
                }
                else if (isOk == false)
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Same hex-key filter and two-character limit for the fourth mask box.
        /// </summary>
        private void tbMaskLst3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //hex and alphanumeric keyboard input check
            bool isOk = true;

            //Lock case
            if (System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else //sans Shift Clavier en minuscule
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            else //lock Off
            {
                //Pression de la touche Shift(clavier en majuscule)
                if (Keyboard.IsKeyDown(Key.LeftShift) || (Keyboard.IsKeyDown(Key.RightShift)))
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9)
                        || (e.Key >= Key.A && e.Key <= Key.F) || e.Key == Key.LeftShift || e.Key == Key.RightShift
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
                else
                {
                    if (!((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.A && e.Key <= Key.F)
                        || e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right))
                        isOk = false;
                }
            }
            if (isOk == false)
                e.Handled = true;
            if (tbMaskLst3.Text.Length >= 2)
            {
                if (tbMaskLst3.SelectedText.Length == 0)
                {
                    if (e.Key != Key.Delete && e.Key != Key.Back
                        && e.Key != Key.Left && e.Key != Key.Right)
                        e.Handled = true;
                }
                else if (isOk == false)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Steps CCAction 0, then 1, then 2, then back to 0. Any value other than 2 is incremented.
        /// The caption is then refreshed with the same mapping the constructor uses.
        /// </summary>
        private void btnCCAction_Click(object sender, RoutedEventArgs e)
        {
            if (Sortie.CCAction != 2) Sortie.CCAction++;
            else Sortie.CCAction = 0;

            if (Sortie.CCAction == 0)
            {
                btnCCAction.Content = "CC Action \n" + $"Retry 1s";
            }
            if (Sortie.CCAction == 1)
            {
                btnCCAction.Content = "CC Action \n" + $"Retry 3 x 1s";
            }
            if (Sortie.CCAction == 2)
            {
                btnCCAction.Content = "CC Action \n" + $"Set Off";
            }
        }

        /// <summary>
        /// Moves the right-clicked trigger one place toward the front by removing it and
        /// reinserting it. For [A,B,C] at index 2, removing gives [A,B] and inserting at 1 gives
        /// [A,C,B]. Index 0 cannot move further.
        /// </summary>
        private void MenuMoins_Click(object sender, RoutedEventArgs e)
        {
            if (indexContextMenu > 0)
            {
                Trigger MoveTrigger = ContextMenuListe[indexContextMenu];
                ContextMenuListe.RemoveAt(indexContextMenu);
                ContextMenuListe.Insert(indexContextMenu - 1, MoveTrigger);
                ContextMenuListeView.SelectedIndex = indexContextMenu - 1;
            }
            // The shared context-menu state is reset on every path, so a later menu click cannot
            // act on a stale list or index.
            ContextMenuListeView = null;
            ContextMenuListe = null;
            indexContextMenu = -1;
            MajCommandes();

        }
        /// <summary>
        /// Moves the trigger one place toward the end. For [A,B,C] at index 0, removing gives [B,C]
        /// and inserting at 1 gives [B,A,C]. The last slot does not move.
        /// </summary>
        private void MenuPlus_Click(object sender, RoutedEventArgs e)
        {
            if ((indexContextMenu + 1) < ContextMenuListe.Count)
            {
                Trigger MoveTrigger = ContextMenuListe[indexContextMenu];
                ContextMenuListe.RemoveAt(indexContextMenu);
                ContextMenuListe.Insert(indexContextMenu + 1, MoveTrigger);
                ContextMenuListeView.SelectedIndex = indexContextMenu + 1;
            }
            ContextMenuListeView = null;
            ContextMenuListe = null;
            indexContextMenu = -1;
            MajCommandes();
        }
        /// <summary>
        /// Clears the slot to "--" like a right double-click, leaving the Trigger object in place.
        /// </summary>
        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (indexContextMenu >= 0) ContextMenuListe[indexContextMenu].displayName = "--";
            ContextMenuListeView = null;
            ContextMenuListe = null;
            indexContextMenu = -1;
            MajCommandes();
        }



        /// <summary>
        /// Hit-tests the slot under the cursor and stores the list, view and index in the shared
        /// fields. It then opens a Delete / + / - menu, but only for a slot whose name does not
        /// contain "--". The test here is Contains, while the drop handlers test Equals.
        /// </summary>
        private void LstCmds0_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The shared fields are set before the hit test. They stay set when no menu opens,
                // until the next right-click or menu action replaces them.
                ContextMenuListe = Sortie.Cmds0;
                ContextMenuListeView = LstCmds0;
                indexContextMenu = -1;
                for (int i = 0; i < this.Sortie.Cmds0.Count; i++)
                {
                    ListBoxItem item = this.LstCmds0.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item == null) continue; // ListBoxItem not created on screen yet...
                    if (IsMouseOverTarget(item, e.GetPosition(item)))
                    {
                        indexContextMenu = i;
                        break;
                    }
                }

                // indexContextMenu stays -1 when the cursor is over no slot; the indexer then
                // throws and the empty catch swallows it, so no menu opens.
                if (!this.Sortie.Cmds0[indexContextMenu].displayName.Contains("--"))
                {
                    // A new menu and new items are built on every right-click, so handlers never
                    // build up across clicks.
                    ContextMenu cm = new ContextMenu();

                    MenuItem mnuItemDelete = new MenuItem();
                    mnuItemDelete.Header = "Delete";

                    MenuItem mnuItemPlus = new MenuItem();
                    mnuItemPlus.Header = @" + ";
                    MenuItem mnuItemMoins = new MenuItem();
                    mnuItemMoins.Header = @" - ";

                    cm.Items.Add(mnuItemDelete);
                    cm.Items.Add(mnuItemPlus);
                    cm.Items.Add(mnuItemMoins);
                    // "as Button" gives null for any sender that is not a Button. With a null
                    // PlacementTarget, the default MousePoint placement opens the menu at the
                    // cursor.
                    cm.PlacementTarget = sender as Button;
                    cm.IsOpen = true;


                    // Handlers are attached right after opening. This all runs in one UI-thread
                    // call, so they are in place before any menu click can be handled.
                    mnuItemDelete.Click += this.MenuDelete_Click;
                    mnuItemPlus.Click += this.MenuPlus_Click;
                    mnuItemMoins.Click += this.MenuMoins_Click;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same right-click menu for Cmds1. An index of -1 throws and is swallowed here too, so no
        /// menu opens.
        /// </summary>
        private void LstCmds1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ContextMenuListe = Sortie.Cmds1;
                ContextMenuListeView = LstCmds1;
                indexContextMenu = -1;
                for (int i = 0; i < this.Sortie.Cmds1.Count; i++)
                {
                    ListBoxItem item = this.LstCmds1.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item == null) continue; // ListBoxItem not created on screen yet...
                    if (IsMouseOverTarget(item, e.GetPosition(item)))
                    {
                        indexContextMenu = i;
                        break;
                    }
                }

                if (!this.Sortie.Cmds1[indexContextMenu].displayName.Contains("--"))
                {
                    ContextMenu cm = new ContextMenu();

                    MenuItem mnuItemDelete = new MenuItem();
                    mnuItemDelete.Header = "Delete";

                    MenuItem mnuItemPlus = new MenuItem();
                    mnuItemPlus.Header = @" + ";
                    MenuItem mnuItemMoins = new MenuItem();
                    mnuItemMoins.Header = @" - ";

                    cm.Items.Add(mnuItemDelete);
                    cm.Items.Add(mnuItemPlus);
                    cm.Items.Add(mnuItemMoins);
                    cm.PlacementTarget = sender as Button;
                    cm.IsOpen = true;

                    mnuItemDelete.Click += this.MenuDelete_Click;
                    mnuItemPlus.Click += this.MenuPlus_Click;
                    mnuItemMoins.Click += this.MenuMoins_Click;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same right-click menu for Cmds2, with the same silent handling of a miss.
        /// </summary>
        private void LstCmds2_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ContextMenuListe = Sortie.Cmds2;
                ContextMenuListeView = LstCmds2;
                indexContextMenu = -1;
                for (int i = 0; i < this.Sortie.Cmds2.Count; i++)
                {
                    ListBoxItem item = this.LstCmds2.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item == null) continue; // ListBoxItem not created on screen yet...
                    if (IsMouseOverTarget(item, e.GetPosition(item)))
                    {
                        indexContextMenu = i;
                        break;
                    }
                }

                if (!this.Sortie.Cmds2[indexContextMenu].displayName.Contains("--"))
                {
                    ContextMenu cm = new ContextMenu();

                    MenuItem mnuItemDelete = new MenuItem();
                    mnuItemDelete.Header = "Delete";

                    MenuItem mnuItemPlus = new MenuItem();
                    mnuItemPlus.Header = @" + ";
                    MenuItem mnuItemMoins = new MenuItem();
                    mnuItemMoins.Header = @" - ";

                    cm.Items.Add(mnuItemDelete);
                    cm.Items.Add(mnuItemPlus);
                    cm.Items.Add(mnuItemMoins);
                    cm.PlacementTarget = sender as Button;
                    cm.IsOpen = true;

                    mnuItemDelete.Click += this.MenuDelete_Click;
                    mnuItemPlus.Click += this.MenuPlus_Click;
                    mnuItemMoins.Click += this.MenuMoins_Click;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Same right-click menu for Cmds3, with the same silent handling of a miss.
        /// </summary>
        private void LstCmds3_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ContextMenuListe = Sortie.Cmds3;
                ContextMenuListeView = LstCmds3;
                indexContextMenu = -1;
                for (int i = 0; i < this.Sortie.Cmds3.Count; i++)
                {
                    ListBoxItem item = this.LstCmds3.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item == null) continue; // ListBoxItem not created on screen yet...
                    if (IsMouseOverTarget(item, e.GetPosition(item)))
                    {
                        indexContextMenu = i;
                        break;
                    }
                }

                if (!this.Sortie.Cmds3[indexContextMenu].displayName.Contains("--"))
                {
                    ContextMenu cm = new ContextMenu();

                    MenuItem mnuItemDelete = new MenuItem();
                    mnuItemDelete.Header = "Delete";

                    MenuItem mnuItemPlus = new MenuItem();
                    mnuItemPlus.Header = @" + ";
                    MenuItem mnuItemMoins = new MenuItem();
                    mnuItemMoins.Header = @" - ";

                    cm.Items.Add(mnuItemDelete);
                    cm.Items.Add(mnuItemPlus);
                    cm.Items.Add(mnuItemMoins);
                    cm.PlacementTarget = sender as Button;
                    cm.IsOpen = true;

                    mnuItemDelete.Click += this.MenuDelete_Click;
                    mnuItemPlus.Click += this.MenuPlus_Click;
                    mnuItemMoins.Click += this.MenuMoins_Click;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
