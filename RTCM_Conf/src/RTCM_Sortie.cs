/*
 * Models one output channel of the configured unit as a bindable object: its name, start
 * condition, current threshold, latency, fail and communication-loss actions, four command groups
 * and live state, with most setters raising PropertyChanged so WPF bindings refresh. ConfigTab
 * packs these settings into a 32-byte block at offsets taken from RTCM_Config. ShowSubMenu opens a
 * popup whose property boxes cycle enum values on click, and whose buttons send force and reset
 * commands through MainWindow.hRTCM. Overlay and Parent are stored in ShowSubMenu and used again
 * by the popup's Closed handler, so ShowSubMenu must run before that handler fires. Trigger panels
 * show each output of a trigger as a row that can be dragged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using RalleRo;

namespace RTCM_Conf
{
#region Classe de base des sorties
    /// <summary>
    /// Implements INotifyPropertyChanged so that controls bound to an instance, including the ones
    /// this class builds with DataContext = this, update when a setter calls OnPropertyChanged.
    /// </summary>
    public class RTCM_Sortie : INotifyPropertyChanged
    {
        /// <summary>
        /// The four activation flags share one pattern: the setter stores the value and always
        /// raises PropertyChanged under the property's own name, even when the value is unchanged.
        /// Group 0 starts active and groups 1 to 3 start inactive.
        /// </summary>
        public bool IsGp0Active
        {
            get { return _IsGp0Active; }
            set
            {
                _IsGp0Active = value;
                OnPropertyChanged("IsGp0Active");
            }
        }
        public bool IsGp1Active
        {
            get { return _IsGp1Active; }
            set
            {
                _IsGp1Active = value;
                OnPropertyChanged("IsGp1Active");
            }
        }
        public bool IsGp2Active
        {
            get { return _IsGp2Active; }
            set
            {
                _IsGp2Active = value;
                OnPropertyChanged("IsGp2Active");
            }
        }
        public bool IsGp3Active
        {
            get { return _IsGp3Active; }
            set
            {
                _IsGp3Active = value;
                OnPropertyChanged("IsGp3Active");
            }
        }
        /// <summary>
        /// Operator values per group, plus AllGpOpe for all groups together. They default to 0, and
        /// the setter accepts any int without a range check.
        /// </summary>
        public int Gp0Ope
        {
            get { return _Gp0Ope; }
            set
            {
                _Gp0Ope = value;
                OnPropertyChanged("Gp0Ope");
            }
        }
        public int Gp1Ope
        {
            get { return _Gp1Ope; }
            set
            {
                _Gp1Ope = value;
                OnPropertyChanged("Gp1Ope");
            }
        }
        public int Gp2Ope
        {
            get { return _Gp2Ope; }
            set
            {
                _Gp2Ope = value;
                OnPropertyChanged("Gp2Ope");
            }
        }
        public int Gp3Ope
        {
            get { return _Gp3Ope; }
            set
            {
                _Gp3Ope = value;
                OnPropertyChanged("Gp3Ope");
            }
        }
        public int AllGpOpe
        {
            get { return _AllGpOpe; }
            set
            {
                _AllGpOpe = value;
                OnPropertyChanged("AllGpOpe");
            }
        }
        /// <summary>
        /// Mask strings per group start as empty strings rather than null, so a bound text control
        /// has a value before anything is assigned.
        /// </summary>
        public string MaskGp0
        {
            get { return _MaskGp0; }
            set
            {
                _MaskGp0 = value;
                OnPropertyChanged("MaskGp0");
            }
        }
        public string MaskGp1
        {
            get { return _MaskGp1; }
            set
            {
                _MaskGp1 = value;
                OnPropertyChanged("MaskGp1");
            }
        }
        public string MaskGp2
        {
            get { return _MaskGp2; }
            set
            {
                _MaskGp2 = value;
                OnPropertyChanged("MaskGp2");
            }
        }
        public string MaskGp3
        {
            get { return _MaskGp3; }
            set
            {
                _MaskGp3 = value;
                OnPropertyChanged("MaskGp3");
            }
        }
        /// <summary>
        /// Background brushes per group start as Brushes.White. Each setter notifies under its own
        /// name, so a binding to GpNBackActivation follows reassignment.
        /// </summary>
        public Brush Gp0BackActivation
        {
            get { return _Gp0BackActivation; }
            set
            {
                _Gp0BackActivation = value;
                OnPropertyChanged("Gp0BackActivation");
            }
        }
        public Brush Gp1BackActivation
        {
            get { return _Gp1BackActivation; }
            set
            {
                _Gp1BackActivation = value;
                OnPropertyChanged("Gp1BackActivation");
            }
        }
        public Brush Gp2BackActivation
        {
            get { return _Gp2BackActivation; }
            set
            {
                _Gp2BackActivation = value;
                OnPropertyChanged("Gp2BackActivation");
            }
        }
        public Brush Gp3BackActivation
        {
            get { return _Gp3BackActivation; }
            set
            {
                _Gp3BackActivation = value;
                OnPropertyChanged("Gp3BackActivation");
            }
        }

        /// <summary>
        /// Type picks which threshold ConfigTab writes (SeuilH for HP, SeuilM otherwise) and which
        /// threshold the popup shows and cycles. Its value is also written as a byte.
        /// </summary>
        public enum TypeSortie { MP, HP };
        public event PropertyChangedEventHandler PropertyChanged;

        protected string _name;
        /// <summary>
        /// Actual output state, set through SetState. It is combined with Cmd in CouleurSortie.
        /// </summary>
        protected bool Etat;

        /// <summary>
        /// Commanded state. SetCmd changes it and raises CouleurSortie; assigning the public field
        /// directly raises nothing. BtnForceOutput_Click reads it to choose between forcing on and
        /// forcing off.
        /// </summary>
        public bool Cmd;
        protected START_CONDITION _start;
        /// <summary>
        /// Group 0 is the only group active by default.
        /// </summary>
        private bool _IsGp0Active=true;
        private bool _IsGp1Active;
        private bool _IsGp2Active;
        private bool _IsGp3Active;
        /// <summary>
        /// Each command list gets four placeholder triggers in the constructor. AddCmd treats a
        /// displayName of "--" as a free slot.
        /// </summary>
        public List<Trigger> Cmds0;
        public List<Trigger> Cmds1;
        public List<Trigger> Cmds2;
        public List<Trigger> Cmds3;
        /// <summary>
        /// Four entries, left null here. CreateTriggerBox reads Triggers[v] for its panel and
        /// binding context.
        /// </summary>
        protected Trigger[] Triggers = new Trigger[4];
        private string _MaskGp0 = "";
        private string _MaskGp1 = "";
        private string _MaskGp2 = "";
        private string _MaskGp3 = "";
        private int _Gp0Ope;
        private int _Gp1Ope;
        private int _Gp2Ope;
        private int _Gp3Ope;
        private int _AllGpOpe;

        private Brush _Gp0BackActivation = Brushes.White;
        private Brush _Gp1BackActivation = Brushes.White;
        private Brush _Gp2BackActivation = Brushes.White;
        private Brush _Gp3BackActivation = Brushes.White;

        /// <summary>
        /// Overlay and Parent are held from ShowSubMenu so the Closed handler can clear the canvas
        /// and restore the list's opacity.
        /// </summary>
        protected Canvas Overlay;
        protected ListView Parent;

        public TypeSortie Type;
        protected SeuilCourantBasM _seuilCourantM;
        protected SeuilCourantBasH _seuilCourantH;
        protected ACTION _no_can_state;
        protected LatencyTime _oclatency;
        protected string _username;
        protected FAIL_ACTION _failaction;
        protected int _outputCurrent;

        /// <summary>
        /// Output number sent as a byte in force commands. The constructor takes a byte, so it
        /// holds 0 to 255.
        /// </summary>
        public int _index;
        public int _CCAction;

        /// <summary>
        /// Non-null only while the popup is open. The hover handlers check it for null before
        /// writing _disableDrag.
        /// </summary>
        protected RTCM_Sortie_Popup _popup;
        /// <summary>
        /// Position in window-root coordinates where the left button went down on a trigger row,
        /// compared on mouse move to decide when a drag starts.
        /// </summary>
        protected Point startPoint;


        /// <summary>
        /// Name and UserName both start as n: Name stays as the internal identifier, and UserName
        /// is the editable label that ConfigTab writes.
        /// </summary>
        public RTCM_Sortie(String n, TypeSortie t, byte index)
        {
            _name = n;
            _username = n;
            Type = t;
            _index = index;

            // Fills each of the four command lists with four "--" placeholders, giving sixteen
            // slots in total. AddCmd needs these slots to exist, because it replaces an entry and
            // never adds one.
            Cmds0 = new List<Trigger>();
            for (int i = 0; i < 4; i++)
            {
                Trigger t0 = new Trigger();
                t0.displayName = "--";
                Cmds0.Add(t0);
            }
            Cmds1 = new List<Trigger>();
            for (int i = 0; i < 4; i++)
            {
                Trigger t1 = new Trigger();
                t1.displayName = "--";
                Cmds1.Add(t1);
            }
            Cmds2 = new List<Trigger>();
            for (int i = 0; i < 4; i++)
            {
                Trigger t2 = new Trigger();
                t2.displayName = "--";
                Cmds2.Add(t2);
            }
            Cmds3 = new List<Trigger>();
            for (int i = 0; i < 4; i++)
            {
                Trigger t3 = new Trigger();
                t3.displayName = "--";
                Cmds3.Add(t3);
            }
        }

        /// <summary>
        /// The null check covers the case where nothing is subscribed, since invoking a null
        /// delegate would throw. The method is public, so other code can raise notifications for
        /// derived properties.
        /// </summary>
        public void OnPropertyChanged(string Property)
        {

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Property));
        }

        /// <summary>
        /// Puts a copy of the trigger, labelled as a drop labels it, in the first "--" slot of
        /// Cmds0; false when no slot is free.
        /// </summary>
        public bool AddCmd(Trigger t)
        {
            int slot = Cmds0.FindIndex(x => x.displayName == "--");
            if (slot < 0)
                return false;
            // Replaces the placeholder with a new Trigger built from t, so the list holds its own
            // object and never t itself. For a parent named "K1" and a trigger "B2", the label is
            // "K1 | B2". t.Parent must be non-null.
            Cmds0[slot] = new Trigger(t) { displayName = $"{t.Parent.Name} | {t.Name}" };
            return true;
        }

        public bool RemCmd(Trigger t)
        {

            return true;
        }

        /// <summary>
        /// Raises no change notification, unlike UserName, so bindings to Name do not refresh when
        /// it is reassigned.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Written into the configuration label by ConfigTab. It must not be null, because
        /// ConfigTab reads its Length.
        /// </summary>
        public string UserName
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("UserName");
            }
        }

        public ACTION NoCAN
        {
            get { return _no_can_state; }
            set
            {
                _no_can_state = value;
                OnPropertyChanged("NoCAN");
            }
        }

        public int CCAction
        {
            get { return _CCAction; }
            set
            {
                _CCAction = value;
                OnPropertyChanged("CCAction");
            }
        }

        /// <summary>
        /// Also notifies StartStr and Start2Color, because both are computed from _start and have
        /// no setter of their own to raise a change.
        /// </summary>
        public START_CONDITION Start
        {
            get { return _start; }
            set
            {
                _start = value;
                OnPropertyChanged("Start");
                OnPropertyChanged("StartStr");
                OnPropertyChanged("Start2Color");
            }
        }

        public string StartStr
        {
            // Strips the prefix and its underscore from the enum name, so SC_AUTO becomes "AUTO".
            get { return Regex.Replace(_start.ToString(), "^[a-zA-Z]+_", ""); }
        }

        public LatencyTime OCLatency
        {
            get { return _oclatency; }
            set
            {
                _oclatency = value;
                OnPropertyChanged("OCLatency");
            }
        }

        /// <summary>
        /// Maps the two flags to a colour: Etat and Cmd gives red, Etat without Cmd gives yellow,
        /// neither gives light grey, and Cmd without Etat gives green-yellow. A new brush is
        /// created on every read.
        /// </summary>
        public SolidColorBrush CouleurSortie
        {
            get
            {
                if (Etat)
                {
                    if (Cmd)
                        return new SolidColorBrush(Colors.Red);
                    else
                        return new SolidColorBrush(Colors.Yellow);
                }
                else
                {
                    if (!Cmd)
                        return new SolidColorBrush(Colors.LightGray);
                    else
                        return new SolidColorBrush(Colors.GreenYellow);
                }

            }
        }

        /// <summary>
        /// Colour follows the start condition: AUTO gives green, CMD gives orange, INACTIVE gives
        /// red, and any other value gives grey.
        /// </summary>
        public SolidColorBrush Start2Color
        {
            get
            {
                switch (Start)
                {
                    case START_CONDITION.SC_AUTO: return new SolidColorBrush(Colors.Green);
                    case START_CONDITION.SC_CMD: return new SolidColorBrush(Colors.Orange);
                    case START_CONDITION.SC_INACTIVE: return new SolidColorBrush(Colors.Red);
                    default: return new SolidColorBrush(Colors.Gray);

                }

            }
        }

        /// <summary>
        /// A bindable property that returns the internal _name, not UserName.
        /// </summary>
        public string ToString { get { return _name; } }


        public SeuilCourantBasH SeuilH
        {
            get { return _seuilCourantH; }
            set
            {
                _seuilCourantH = value;
                OnPropertyChanged("SeuilH");
            }
        }

        public SeuilCourantBasM SeuilM
        {
            get { return _seuilCourantM; }
            set
            {
                _seuilCourantM = value;
                OnPropertyChanged("SeuilM");
            }
        }

        public string ShowCmds { get { return ""; } }

        public FAIL_ACTION Fail
        {
            get { return _failaction; }
            set
            {
                _failaction = value;
                OnPropertyChanged("Fail");

            }
        }

        /// <summary>
        /// The setter also notifies outputCurrentStr, since that text is derived from the same
        /// field.
        /// </summary>
        public int outputCurrent
        {
            get { return _outputCurrent; }
            set
            {
                _outputCurrent = value;
                OnPropertyChanged("outputCurrent");
                OnPropertyChanged("outputCurrentStr");
            }
        }

        /// <summary>
        /// Text depends on the range: 0 or less gives "---", 1 to 58 gives the number with " A"
        /// (for example 12 gives "12 A"), and above 58 the value is used as a Unicode code point
        /// and returned as that single character.
        /// </summary>
        public string outputCurrentStr
        {
            get
            {
                if (_outputCurrent <= 0)
                {
                    return "---";
                }
                else if (_outputCurrent <= 58)
                {
                    return _outputCurrent.ToString() + " A";
                }
                else
                {
                    return Char.ConvertFromUtf32(_outputCurrent);
                }
            }
            // int.Parse throws FormatException for non-numeric text, so strings such as "12 A" or
            // "---" cannot be written back through this setter.
            set
            {
                _outputCurrent = int.Parse(value);
                OnPropertyChanged("outputCurrent");
                OnPropertyChanged("outputCurrentStr");
            }
        }
        #region cycle_state
        /// <summary>
        /// Only CouleurSortie depends on Etat, so that is the only notification raised.
        /// </summary>
        public void SetState(bool s)
        {
            Etat = s;
            OnPropertyChanged("CouleurSortie");
        }

        public void SetCmd(bool s)
        {
            Cmd = s;
            OnPropertyChanged("CouleurSortie");
        }

        #endregion cycle_state


        /// <summary>
        /// Builds a fresh 32-byte block. Each field sits at its RTCM_Config offset, and unset
        /// offsets stay 0.
        /// </summary>
        public Byte[] ConfigTab()
        {
            Byte[] adr = new Byte[32];

            // A start value other than the three listed cases leaves the INPUT_CONFIG byte at 0.
            switch (Start)
            {
                case START_CONDITION.SC_INACTIVE:
                    adr[RTCM_Config.INPUT_CONFIG] = (Byte)START_CONFIG.SCFG_INACTIVE;
                    break;
                case START_CONDITION.SC_AUTO:
                    adr[RTCM_Config.INPUT_CONFIG] = (Byte)START_CONFIG.SCFG_AUTO;
                    break;
                case START_CONDITION.SC_CMD:
                    // Command start: the first of the command banks, so it differs from inactive.
                    adr[RTCM_Config.INPUT_CONFIG] = (Byte)START_CONFIG.SCFG_PHYS;
                    break;
            }
            adr[RTCM_Config.OUTPUT_FAIL_ACTION] = (Byte)Fail;
            adr[RTCM_Config.DETECTION_LATENCY] = (Byte)OCLatency;
            // Only one threshold is written, chosen by Type, so the value of the threshold for the
            // other type is ignored.
            if (Type == TypeSortie.HP)
            {
                adr[RTCM_Config.OUTPUT_THRESHOLD] = (Byte)SeuilH;
            }
            else
            {
                adr[RTCM_Config.OUTPUT_THRESHOLD] = (Byte)SeuilM;
            }
            adr[RTCM_Config.OUTPUT_TYPE] = (Byte)Type;
            adr[RTCM_Config.ACTION_ON_COM_LOST] = (Byte)NoCAN;

            // Writes a fixed 14-byte label. Shorter names are padded with zeros, for example
            // "OUT1" becomes four characters followed by ten zero bytes, and longer names are cut
            // after 14 characters.
            for (int i = 0; i < 14; i++)
            {
                if (i < UserName.Length)
                {
                    // The cast keeps only the low 8 bits of each UTF-16 character, so characters
                    // above 255 do not keep their value.
                    adr[RTCM_Config.OUTPUT_LABEL + i] = (Byte)UserName[i];
                }
                else
                {
                    adr[RTCM_Config.OUTPUT_LABEL + i] = 0;
                }

            }

            return adr;
        }

        #region Popup

        /// <summary>
        /// DragMove throws when the left button is not down, so only left presses move the window.
        /// sender must be a Window for the cast to succeed.
        /// </summary>
        void Popup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                (sender as Window).DragMove();
        }

        void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Creates the popup window in _popup and shows it at the click point. The Border built
        /// here is never attached to that window.
        /// </summary>
        internal void ShowSubMenu(Canvas overCan, Point posrelative, ListView l)
        {
            Overlay = overCan;
            Parent = l;
            // Converts the click point from canvas coordinates to screen coordinates, which become
            // the popup window's Left and Top.
            var position = overCan.PointToScreen(posrelative);

            Border b = new Border
            {
                CornerRadius = new CornerRadius(5),
                Background = Brushes.Bisque,
                BorderBrush = Brushes.BlueViolet,
                BorderThickness = new Thickness(1),
                Width = 100,
                DataContext = this,
                Opacity = 1.0,
                Margin = new Thickness(2)
            };
            Grid.SetRow(b, 0);
            Grid.SetRowSpan(b, 6);
            Grid.SetColumn(b, 0);
            StackPanel sp = new StackPanel { Orientation = Orientation.Vertical };
            b.Child = sp;
            HighlightedLabel l0 = new HighlightedLabel { Content = _name, DataContext = this, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.DemiBold };
            sp.Children.Add(l0);
            sp.Children.Add(CreePropertyBox("Démarrage", "StartStr", new MouseButtonEventHandler(MbStart_MouseDown), 0));
            if (Type == TypeSortie.HP)
            {
                sp.Children.Add(CreePropertyBox("Courant Max", "SeuilH", new MouseButtonEventHandler(Mbseuil_MouseDown), 0));
            }
            else
            {
                sp.Children.Add(CreePropertyBox("Courant Max", "SeuilM", new MouseButtonEventHandler(Mbseuil_MouseDown), 0));
            }
            sp.Children.Add(CreePropertyBox("CAN absent", "NoCAN", new MouseButtonEventHandler(MbNoCAN_MouseDown), 0));
            sp.Children.Add(CreePropertyBox("Tps Lat. CC", "OCLatency", new MouseButtonEventHandler(MbOCLatency_MouseDown), 0));
            Button btnForceOutput = new Button
            {
                Name = "btnForceOutput",
                Content = "Force ON/OFF",
                Background = Brushes.White,
                BorderBrush = Brushes.BlueViolet,
                BorderThickness = new Thickness(1),
                Width = 80,
            };
            btnForceOutput.Click += BtnForceOutput_Click;
            sp.Children.Add(btnForceOutput);
            Button btnOK = new Button
            {
                Name = "btnOK",
                Content = "OK",
                Background = Brushes.White,
                BorderBrush = Brushes.BlueViolet,
                BorderThickness = new Thickness(1),
                Width = 80,
            };
            btnOK.Click += RTCM_Sortie_OKClick;
            sp.Children.Add(btnOK);

            // The list is dimmed to 0.3 while the popup is open. The Closed handler restores full
            // opacity and releases _popup.
            _popup = new RTCM_Sortie_Popup(this);
            _popup.Left = position.X;
            _popup.Top = position.Y;
            Parent.Opacity = 0.3;
            _popup.Closed += RTCMSortie_popup_Closed;
            _popup.Show();
        }

        /// <summary>
        /// Toggles relative to the commanded state: an output that is not commanded is forced on,
        /// and a commanded one is forced off. The command goes to the unit identified by _index.
        /// </summary>
        private void BtnForceOutput_Click(object sender, RoutedEventArgs e)
        {
            if (Cmd == false)
            {
                MainWindow.hRTCM.SendForceOutputCommandToRTCM((Byte)_index, FORCED_STATE.FORCED_ON);
            }
            else
            {
                MainWindow.hRTCM.SendForceOutputCommandToRTCM((Byte)_index, FORCED_STATE.FORCED_OFF);
            }

        }

        /// <summary>
        /// Clearing _popup stops the hover handlers from writing to a closed window. Every child of
        /// the overlay canvas is removed, not only the ones this output added.
        /// </summary>
        void RTCMSortie_popup_Closed(object sender, EventArgs e)
        {
            _popup = null;
            Parent.Opacity = 1.0;
            Overlay.Children.Clear();
        }

        /// <summary>
        /// Sends FORCED_RST for this output before closing. Close then raises Closed, which runs
        /// the cleanup in RTCMSortie_popup_Closed.
        /// </summary>
        private void RTCM_Sortie_OKClick(object sender, RoutedEventArgs e)
        {
            MainWindow.hRTCM.SendForceOutputCommandToRTCM((Byte)_index, FORCED_STATE.FORCED_RST);
            _popup.Close();
        }

        /// <summary>
        /// Builds a titled box bound to a property of this output by name. Type 0 shows a read-only
        /// Label; any other value shows a TextBox, whose Text binding is two-way by default.
        /// </summary>
        private Border CreePropertyBox(String Titre, String property, MouseButtonEventHandler mb_MouseDown, int type = 0)
        {

            Border b = new Border
            {
                DataContext = this,
                CornerRadius = new CornerRadius(5),
                Background = new SolidColorBrush(Colors.Gold),
                BorderBrush = new SolidColorBrush(Colors.BlueViolet),
                BorderThickness = new Thickness(1),
                Width = 90,
                Margin = new Thickness(2),
                Padding = new Thickness(1),
            };
            // A null handler leaves the box without a click action. The handlers passed by
            // ShowSubMenu cycle the value, and the binding then refreshes the displayed text.
            if (mb_MouseDown != null)
            {
                b.MouseDown += mb_MouseDown;
            }

            StackPanel sp = new StackPanel { Orientation = Orientation.Vertical };
            Label l0 = new Label
            {
                Content = Titre,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Width = 85,
                Padding = new Thickness(0, 0, 0, 0),
                FontSize = 10
            };
            sp.Children.Add(l0);
            if (type == 0)
            {
                Label l;
                l = new Label
                {
                    DataContext = this,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = 85,
                    Padding = new Thickness(0, 0, 0, 0),
                };
                l.SetBinding(Label.ContentProperty, new Binding(property));

                sp.Children.Add(l);
            }
            else
            {
                TextBox tb;
                tb = new TextBox
                {
                    DataContext = this,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = 60,
                    Padding = new Thickness(0, 0, 0, 0),
                    Background = new SolidColorBrush(Colors.Gold),
                    BorderThickness = new Thickness(0),
                };
                tb.SetBinding(TextBox.TextProperty, new Binding(property));

                sp.Children.Add(tb);
            }

            b.Child = sp;

            return b;
        }

        /// <summary>
        /// The panel and the border both use Triggers[v] as their DataContext, so the Background
        /// binding reads CouleurFond and the Opacity binding reads isEnabled from that trigger.
        /// </summary>
        private Object CreateTriggerBox(int v)
        {
            Border triglist;
            StackPanel triglistPanel;
            InitialiseTriggerPanel(triglistPanel = new StackPanel { Orientation = Orientation.Horizontal, DataContext = this.Triggers[v], MinWidth = 80 },
               Triggers[v]);
            triglist = new Border
            {
                CornerRadius = new CornerRadius(5),
                Background = Brushes.Aquamarine,
                BorderBrush = Brushes.BlueViolet,
                BorderThickness = new Thickness(1),
                Height = 50,
                DataContext = Triggers[v],
                Padding = new Thickness(2, 0, 2, 0),
                IsHitTestVisible = true
            };
            triglist.SetBinding(Border.BackgroundProperty, new Binding("CouleurFond"));
            triglist.SetBinding(Border.OpacityProperty, new Binding("isEnabled"));
            triglist.Drop += DropList_Drop;
            triglist.AllowDrop = true;
            triglist.Child = triglistPanel;
            return triglist;
        }

        #endregion Popup

        #region Popup Events
        /// <summary>
        /// Clears first, so calling again rebuilds the panel instead of appending to it. Any
        /// exception is logged, and can leave the panel partly built.
        /// </summary>
        public void InitialiseTriggerPanel(StackPanel sp, Trigger trig)
        {
            try
            {
                if (sp.Children.Count > 0)
                    sp.Children.Clear();
                sp.Children.Add(new Label
                {
                    Content = "test modif",
                    DataContext = this,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontWeight = FontWeights.DemiBold,
                    Width = 30,
                    IsHitTestVisible = true
                });
                // Adds one draggable row per output in trig.Sorties. Each row's DataContext is a
                // TrashSortie2 that links the trigger, the output, the panel and this instance.
                foreach (RTCM_Sortie s in trig.Sorties)
                {
                    TrashSortie2 ts = new TrashSortie2(trig, s, sp, this);
                    Border trashrow = new Border
                    {
                        CornerRadius = new CornerRadius(5),
                        Background = Brushes.LavenderBlush,
                        BorderBrush = Brushes.BlueViolet,
                        BorderThickness = new Thickness(1),
                        Height = 50,
                        Margin = new Thickness(2, 2, 2, 2),
                        DataContext = ts,

                        IsHitTestVisible = true
                    };
                    // Hovering a row sets the popup's _disableDrag, and leaving the row clears it.
                    // The preview handlers record the press point and start the drag.
                    trashrow.MouseEnter += Bs_MouseEnter;
                    trashrow.MouseLeave += Bs_MouseLeave;
                    trashrow.PreviewMouseLeftButtonDown += TrigSortieMouseLeftButtonDown;
                    trashrow.PreviewMouseMove += TrigSortieMouseMove;
                    trashrow.Child = new Label
                    {
                        Content = s.Name,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Width = 40,
                        Padding = new Thickness(0, 0, 0, 0),
                        Margin = new Thickness(2, 2, 2, 2)
                    };

                    sp.Children.Add(trashrow);
                }
            }
            catch (Exception e)
            {
                XapLogger.Log("[RTCM_Sortie].InitialiseTriggerPanel() : " + e.Message);
            }
        }
        private void Bs_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_popup != null)
                _popup._disableDrag = false;
        }

        private void Bs_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_popup != null)
                _popup._disableDrag = true;
        }

        private void TrigSortieMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved past the
        /// system minimum on either axis. If that minimum is 4, a 5-pixel move starts a drag and a
        /// 3-pixel move does not.
        /// </summary>
        private void TrigSortieMouseMove(object sender, MouseEventArgs e)
        {

            Point mousePos = e.GetPosition(null);
            Vector diff = startPoint - mousePos;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {

                    Border parentrow = sender as Border;
                    // The row is passed as the drag source, and the data is wrapped under the
                    // custom format name "myFormat".
                    TrashSortie tsd = parentrow.DataContext as TrashSortie;
                    try
                    {
                        // The DataObject constructor throws ArgumentNullException when the data is
                        // null; it is caught, so no drag starts when tsd is null.
                        DataObject dataObject = new DataObject("myFormat", tsd);

                        DragDrop.DoDragDrop(parentrow, dataObject, DragDropEffects.Move);
                    }
                    catch (ArgumentNullException) { }
                }
            }
        }

        private void DropList_Drop(object sender, DragEventArgs e)
        {

            try
            {
                e.Data.GetData(typeof(string));
            }
            catch (Exception) { }
        }

        private void MbNoCAN_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CycleNoCAN();
        }

        private void MbCCAction_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CycleCCAction();
        }

        /// <summary>
        /// Steps to the next latency and wraps from the largest defined value to the smallest. ++
        /// adds one to the underlying value, so every member is visited only when the values are
        /// consecutive; with values 0, 1 and 2 the cycle is 0→1→2→0.
        /// </summary>
        private void MbOCLatency_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OCLatency == Enum.GetValues(typeof(LatencyTime)).Cast<LatencyTime>().Max())
            {
                OCLatency = Enum.GetValues(typeof(LatencyTime)).Cast<LatencyTime>().Min();
            }
            else
            {
                OCLatency++;

            }
        }

        private void Mbseuil_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Type == TypeSortie.HP)
            {
                CycleSeuilH();
            }
            else
            {
                CycleSeuilM();
            }

        }

        /// <summary>
        /// Cycles AUTO to CMD to INACTIVE and back to AUTO. Any other value jumps to AUTO, and each
        /// assignment goes through the Start setter, so the text and the colour refresh.
        /// </summary>
        private void MbStart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Start == START_CONDITION.SC_AUTO)
            {
                Start = START_CONDITION.SC_CMD;
            }
            else if (Start == START_CONDITION.SC_CMD)
            {
                Start = START_CONDITION.SC_INACTIVE;
            }
            else
            {
                Start = START_CONDITION.SC_AUTO;
            }
        }

        /// <summary>
        /// Same wrap-around as the latency cycle, applied to the HP threshold: the maximum returns
        /// to the minimum, and any other value steps up by one underlying unit.
        /// </summary>
        private void CycleSeuilH()
        {
            if (SeuilH == Enum.GetValues(typeof(SeuilCourantBasH)).Cast<SeuilCourantBasH>().Max())
            {
                SeuilH = Enum.GetValues(typeof(SeuilCourantBasH)).Cast<SeuilCourantBasH>().Min();
            }
            else
            {
                SeuilH++;
            }
        }

        /// <summary>
        /// Mirror of CycleSeuilH for the MP threshold, used when Type is not HP.
        /// </summary>
        private void CycleSeuilM()
        {
            if (SeuilM == Enum.GetValues(typeof(SeuilCourantBasM)).Cast<SeuilCourantBasM>().Max())
            {
                SeuilM = Enum.GetValues(typeof(SeuilCourantBasM)).Cast<SeuilCourantBasM>().Min();
            }
            else
            {
                SeuilM++;
            }
        }

        /// <summary>
        /// Cycles the communication-loss action with the same max-to-min wrap. Mbseuil_MouseDown
        /// and this method both notify through their property setters.
        /// </summary>
        private void CycleNoCAN()
        {
            if (NoCAN == Enum.GetValues(typeof(ACTION)).Cast<ACTION>().Max())
            {
                NoCAN = Enum.GetValues(typeof(ACTION)).Cast<ACTION>().Min();
            }
            else
            {
                NoCAN++;
            }
        }

        private void CycleCCAction()
        {
        }


        #endregion Popup
    }
    #endregion classe de base des sorties
}
