/*
 * Keeps the editable model of one controller configuration and converts it to and from a fixed
 * 4096-byte image. The image holds a header of element counts and a version byte, then blocks for
 * multiplexed, physical and CAN commands, CAN settings, outputs, extended variables and CAN frame
 * ids. The constructor fills the binding lists with default elements through CreateElements.
 * ApplyConfig clears the lists, rebuilds them from the header counts, fills each element from its
 * block and links output start and stop sources to button triggers; OverAllConfig writes the image
 * back. CheckConfigVersion gates both version-update methods, and ProcessStatus and
 * ProcessOutputCurrents map live status bytes onto the same lists, so list order and size define
 * those byte layouts.
 */
namespace RTCM_Conf
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;

    /// <summary>
    /// Every list field stays null unless the constructor takes the RTCM_SW branch, and
    /// ApplyConfig, OverAllConfig, ProcessStatus and ProcessOutputCurrents use the lists directly,
    /// so those methods need an instance built with type number 0.
    /// </summary>
    public class RTCM_Config : INotifyPropertyChanged
    {
        /// <summary>
        /// Variants chosen by the constructor's integer; RTCM_SW is value 0 and is the only one
        /// with a branch that builds lists.
        /// </summary>
        protected enum TypeRTCM
        {
            RTCM_SW,
            RTCM_CH,
            RTCM_SAT,
        }

        /// <summary>
        /// Versions accepted by CheckConfigVersion; the last entry, 2, is the constructor's default
        /// CfgVersion. The value 0 must stay out of this table, because the check reads an
        /// Array.Find result of 0 as not found.
        /// </summary>
        public static readonly byte[] tabVERSIONS = { 1, 2 };

        // Configuration image layout
        internal const int CONFIG_SIZE = 4096;

        /// <summary>
        /// Header byte indices, all inside the first 128 bytes before MULTIPLEX_BASE. NB_ACTION_CAN
        /// and NB_ACTION_VIRTUAL both receive the CAN command count, but ApplyConfig reads only
        /// NB_ACTION_CAN.
        /// </summary>
        private const int NB_ACTION_MULTI = 2;
        private const int NB_CHANNELS_MP = 3;
        private const int NB_ACTION_VIRTUAL = 6;
        private const int NB_ACTION_CAN = 7;
        internal const int CONFIG_VERSION = 8;
        private const int NB_ACTION_PHYS = 10;
        private const int NB_CHANNELS_HP = 11;

        /// <summary>
        /// Section start offsets. Command and output blocks take 32 bytes, extended variables 16
        /// and frame ids 4. So 10 physical blocks fill 768 to 1087, up to CAN_CMD_BASE; 45 outputs
        /// fit before CAN_VARIABLE_BASE; and the frame area holds 32 ids before byte 4096.
        /// </summary>
        private const int MULTIPLEX_BASE = 128;
        private const int PHYSICAL_IN_BASE = 768;
        private const int CAN_CMD_BASE = 1088;
        private const int CAN_CONFIGURATION_BASE = 1792;
        private const int OUTPUT_CHANNELS_BASE = 1824;
        private const int CAN_VARIABLE_BASE = 3264;
        private const int CAN_FRAME_BASE = 3968;

        /// <summary>
        /// Fixed slot counts that OverAllConfig loops over whatever the list sizes are; a slot with
        /// no element keeps a zero block.
        /// </summary>
        private const int NB_MAX_CMD_PHYS = 10;
        private const int NB_MAX_CMD_MULTI = 15;
        private const int NB_MAX_CMD_CAN = 16;

        // Command block offsets
        internal const int COMMAND_FILTER = 0;
        /// <summary>
        /// Inside a 32-byte command block, the timer takes 4 little-endian bytes at 2 to 5 and the
        /// label 14 bytes at 14 to 27, followed by one pulse-count byte and one pulse-ratio byte.
        /// </summary>
        internal const int COMMAND_TIMER = 2;
        internal const int COMMAND_LABEL = 14;
        internal const int PULSE_NUMBER = 28;
        internal const int PULSE_RATIO = 29;

        // Output block offsets
        internal const int INPUT_CONFIG = 0;
        /// <summary>
        /// Inside a 32-byte output block, bytes 0, 2 and 3 give the start source kind, button index
        /// and trigger mask, and bytes 4 to 6 give the same for stop. The 14-byte label at 18 ends
        /// exactly at the block's end.
        /// </summary>
        internal const int OUTPUT_FAIL_ACTION = 1;
        private const int IN_SOURCE_FILTER = 2;
        private const int IN_SOURCE_MASK = 3;
        private const int STOP_CONFIG = 4;
        private const int STOP_SOURCE_FILTER = 5;
        private const int STOP_SOURCE_MASK = 6;
        internal const int OUTPUT_THRESHOLD = 8;
        internal const int DETECTION_LATENCY = 10;
        internal const int OUTPUT_TYPE = 12;
        internal const int ACTION_ON_COM_LOST = 13;
        internal const int OUTPUT_LABEL = 18;

        // CAN configuration offsets
        private const int CAN_GLOBAL_PARAM = 0;
        /// <summary>
        /// Inside the CAN configuration area, bytes 0 and 8 are the CAN1 and CAN2 global bytes and
        /// the bitrate takes 4 little-endian bytes at 2 to 5. Byte 16 holds the RPM frame as its
        /// position in listTramesCAN, not its id, and the RPM threshold takes 2 bytes at 20 and 21.
        /// </summary>
        private const int CAN_FRAME_COUNT = 1;
        private const int CAN_BITRATE = 2;
        private const int CAN2_GLOBAL_PARAM = 8;
        private const int CAN_FRAME = 16;
        private const int CAN_POSITION = 17;
        private const int CAN_TYPE_NUMERIQUE = 18;
        private const int CAN_BYTE_ORDER = 19;
        private const int CAN_SEUIL_SIGNAL = 20;

        // Button status bits
        private const byte STATUS_BT = 0x01;
        /// <summary>
        /// Selector bits map to triggers: SEL1 to Triggers[0], SEL2 to Triggers[1], SEL3 to
        /// Triggers[2].
        /// </summary>
        private const byte STATUS_SEL1 = 0x02;
        private const byte STATUS_SEL2 = 0x04;
        private const byte STATUS_SEL3 = 0x08;
        private const byte STATUS_BP = 0x10;

        // Button states
        private const int BUTTON_STATE_BNU = 0;
        /// <summary>
        /// Values passed to RTCM_Bouton.SetStatus after the BP and BT bits are decoded.
        /// </summary>
        private const int BUTTON_STATE_BT = 1;
        private const int BUTTON_STATE_BP = 2;

        // Output status bits
        private const byte OUT_CMD = 0x01;
        /// <summary>
        /// In an output status byte, HP or MP marks the output as on, and HP alone then decides the
        /// command flag; OUT_CMD decides it only when neither is set. The SELG bits colour groups 0
        /// to 3.
        /// </summary>
        private const byte OUT_SELG0 = 0x02;
        private const byte OUT_SELG1 = 0x04;
        private const byte OUT_SELG2 = 0x08;
        private const byte OUT_SELG3 = 0x10;
        private const byte OUT_MP = 0x20;
        private const byte OUT_HP = 0x40;

        /// <summary>
        /// A nonzero _mbdVersion, set by UpdateMbdConfigVersion, takes priority over _cfgVersion
        /// when OverAllConfig writes the version byte.
        /// </summary>
        private byte _cfgVersion;
        private byte _mbdVersion;
        /// <summary>
        /// Used as a flag: OverAllConfig counts any nonzero value as on, and ApplyConfig stores
        /// only 0 or 1.
        /// </summary>
        private int _bSwitchesOnCAN1;
        private string _CANChoice;
        private int _WiperPos;
        private int _CanChoiceComboIndex;
        private int _TrameRPMComboIndex;
        private int _OrdreRPMComboIndex;
        private string _CANBaseAdr;
        private bool _CanBaseIsExtended;

        /// <summary>
        /// These lists are bound for display, and their order and lengths are also the byte order
        /// read by ProcessStatus and the block order written by OverAllConfig. Reordering or
        /// resizing them changes those layouts.
        /// </summary>
        public BindingList<RTCM_Bouton> listBoutonsCMD;
        public BindingList<RTCM_Bouton> listBoutonsMULTI;
        public BindingList<RTCM_Bouton> listBoutonsCAN;
        public BindingList<RTCM_Sortie> listSorties;
        public BindingList<RTCM_Bouton> listBoutonsANALOG;
        public BindingList<RTCM_Bouton> listBoutonsCANANALOG;
        public BindingList<RTCM_Bouton> listBoutonsCMDCUSTOM;
        /// <summary>
        /// TrameRPM picks one of these frames by id.
        /// </summary>
        public BindingList<TrameCAN> listTramesCAN;
        public BindingList<TrameCAN> listTramesCAN2;
        /// <summary>
        /// Made in two equal halves by CreateElements: CAN and analog buttons share entries from
        /// the first half, and CAN-analog buttons use the second half.
        /// </summary>
        public BindingList<RTCM_VarExt> listVarExt;

        /// <summary>
        /// Counts recorded by CreateElements; OverAllConfig writes them into the header and
        /// ApplyConfig's loops run to them.
        /// </summary>
        protected int  _nbSortiesMP;
        protected int  _nbSortiesHP;
        protected int  _nbCmdMulti;
        protected int  _nbCmdPhys;
        protected int  _nbCmdCAN;
        protected int  _nbCmdANALOG;
        protected int  _nbCmdCANANALOG;

        /// <summary>
        /// _trameRPM holds a frame id, while the image stores that frame's position. _ordreRPM is 0
        /// for LE and 1 for BE.
        /// </summary>
        protected int _bitrate1;
        protected int _bitrate2;
        protected int _nbTrames1;
        protected int _trameRPM;
        protected int _posRPM;
        protected int _seuilRPM;
        protected int _tailleRPM;
        protected int _ordreRPM;

        public event PropertyChangedEventHandler PropertyChanged;

        public string BitRate1
        {
            get
            {
                // Only the four listed values get their own text; any other value, 1000000 or an
                // unexpected one, is shown as 1000K.
                switch (_bitrate1)
                {
                    case 0:
                        return "OFF";
                    case 125000:
                        return "125K";
                    case 250000:
                        return "250K";
                    case 500000:
                        return "500K";
                    default:
                        return "1000K";
                }
            }
        }

        /// <summary>
        /// Write-only; it announces BitRate1 so bindings re-read the display text.
        /// </summary>
        public int SetBitRate1
        {
            set
            {
                _bitrate1 = value;
                OnPropertyChanged(nameof(BitRate1));
            }
        }

        public string BitRate2
        {
            get
            {
                switch (_bitrate2)
                {
                    case 0:
                        return "OFF";
                    case 125000:
                        return "125K";
                    case 250000:
                        return "250K";
                    case 500000:
                        return "500K";
                    default:
                        return "1000K";
                }
            }
        }

        /// <summary>
        /// Same mapping as BitRate1, applied to _bitrate2.
        /// </summary>
        public int SetBitRate2
        {
            set
            {
                _bitrate2 = value;
                OnPropertyChanged(nameof(BitRate2));
            }
        }

        public int TailleRPM
        {
            get { return _tailleRPM; }
            set { _tailleRPM = value; OnPropertyChanged(nameof(TailleRPM)); }
        }
        public int PosRPM
        {
            get { return _posRPM; }
            set { _posRPM = value; OnPropertyChanged(nameof(PosRPM)); }
        }
        public string TrameRPM
        {
            get
            {
                // Returns the s_id of the first frame whose id equals _trameRPM, or ---- when no
                // frame matches, for example right after the frame list is cleared.
                var item = listTramesCAN.FirstOrDefault(t => t.id == _trameRPM);
                return item == null ? "----" : item.s_id;
            }
            set
            {
                // Text that matches no s_id leaves _trameRPM unchanged but still raises the
                // notification, so bindings fall back to the old value.
                if (listTramesCAN.Any(item => item.s_id == value))
                {
                    _trameRPM = listTramesCAN.FirstOrDefault(item => item.s_id == value).id;
                }
                OnPropertyChanged(nameof(TrameRPM));
            }
        }
        public int SeuilRPM
        {
            get { return _seuilRPM; }
            set { _seuilRPM = value; OnPropertyChanged(nameof(SeuilRPM)); }
        }
        public string OrdreRPM
        {
            get
            {
                // 0 gives LE and every other value gives BE, so a stored 2 is shown as BE.
                switch (_ordreRPM)
                {
                    case 0:
                        return "LE";
                    default:
                        return "BE";
                }
            }
            set
            {
                // Only the exact text BE stores 1; any other text, lowercase be or null included,
                // stores 0.
                if (value == "BE")
                    _ordreRPM = 1;
                else
                    _ordreRPM = 0;
                OnPropertyChanged(nameof(OrdreRPM));
            }
        }
        /// <summary>
        /// This property and the ones below it only hold and announce a value; neither
        /// OverAllConfig nor ApplyConfig reads or writes them.
        /// </summary>
        public int OrdreRPMComboIndex
        {
            get { return _OrdreRPMComboIndex; }
            set { _OrdreRPMComboIndex = value; OnPropertyChanged(nameof(OrdreRPMComboIndex)); }
        }



        public byte MbdVersion
        {
            get { return _mbdVersion; }
            // Also announces MbdVersionStr, since that text form has no setter to raise its own
            // change.
            set { _mbdVersion = value; OnPropertyChanged(nameof(MbdVersion)); OnPropertyChanged(nameof(MbdVersionStr)); }
        }
        /// <summary>
        /// Decimal text of the byte, so 2 gives 2.
        /// </summary>
        public string MbdVersionStr { get { return "" + _mbdVersion;} }
        public byte CfgVersion
        {
            get { return _cfgVersion; }
            set { _cfgVersion = value; OnPropertyChanged(nameof(CfgVersion)); OnPropertyChanged(nameof(CfgVersionStr));}
        }
        public string CfgVersionStr { get { return "" + _cfgVersion;} }
        public string CANChoice
        {
            get { return _CANChoice; }
            set { _CANChoice = value; OnPropertyChanged(nameof(CANChoice)); }
        }
        public string CANBaseAdr
        {
            get { return _CANBaseAdr; }
            set { _CANBaseAdr = value; OnPropertyChanged(nameof(CANBaseAdr)); }
        }
        public bool CanBaseIsExtended
        {
            get { return _CanBaseIsExtended; }
            set { _CanBaseIsExtended = value; OnPropertyChanged(nameof(CanBaseIsExtended)); }
        }
        public int WiperPos
        {
            get { return _WiperPos; }
            set { _WiperPos = value; OnPropertyChanged(nameof(WiperPos)); }
        }
        public int CanChoiceComboIndex
        {
            get { return _CanChoiceComboIndex; }
            set { _CanChoiceComboIndex = value; OnPropertyChanged(nameof(CanChoiceComboIndex)); }
        }
        public int TrameRPMComboIndex
        {
            get { return _TrameRPMComboIndex; }
            set { _TrameRPMComboIndex = value; OnPropertyChanged(nameof(TrameRPMComboIndex)); }
        }
        public int SetSwitchesOnCAN1
        {
            get { return _bSwitchesOnCAN1; }
            set { _bSwitchesOnCAN1 = value; OnPropertyChanged(nameof(SetSwitchesOnCAN1)); }
        }

        //--------------------------------------------------------------------------
        public void OnPropertyChanged(string Property)
        {
            // Does nothing when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(Property));
            }
        }

        //--------------------------------------------------------------------------
        //--------------------------------------------------------------------------
        public RTCM_Config(int numRTCM)
        {
            _bSwitchesOnCAN1 = 0;
            // New models start with switches on CAN2 (0) and the newest supported version, 2.
            CfgVersion = tabVERSIONS[(tabVERSIONS.Length - 1)];

            // Casting any int to the enum succeeds, and an unknown value falls into default,
            // leaving every list null.
            switch ((TypeRTCM)numRTCM)
            {
                case TypeRTCM.RTCM_SW:



                    // The lists must exist before CreateElements, which only appends to them.
                    listBoutonsCMD = new BindingList<RTCM_Bouton>();
                    listBoutonsMULTI = new BindingList<RTCM_Bouton>();
                    listBoutonsCAN = new BindingList<RTCM_Bouton>();
                    listSorties = new BindingList<RTCM_Sortie>();
                    listBoutonsANALOG = new BindingList<RTCM_Bouton>();
                    listBoutonsCANANALOG = new BindingList<RTCM_Bouton>();
                    listBoutonsCMDCUSTOM = new BindingList<RTCM_Bouton>();
                    listTramesCAN = new BindingList<TrameCAN>();
                    listTramesCAN2 = new BindingList<TrameCAN>();
                    listVarExt = new BindingList<RTCM_VarExt>();

                    // Default sizes: 22 MP and 12 HP outputs, 10 physical and 10 custom, 15
                    // multiplex, 16 CAN, 2 analog and 16 CAN-analog commands, and 32 extended
                    // variables, twice nbVarExt.
                    CreateElements(nbVarExt: 16, nbMP: 22, nbHP: 12, nbPhys: 10,
                                    nbMulti: 15, nbCAN: 16, nbANALOG: 2, nbCAN2: 16);

                    // Set through the setter so BitRate1 is announced; 1000000 is shown as 1000K.
                    SetBitRate1 = 1000000; // Default bitrate
                    break;

                default:
                    break;
            }
        }

        //--------------------------------------------------------------------------
        internal void ProcessStatus(byte[] statusBuffer)
        {
            // One index runs through the whole buffer, so the bytes must come as physical, CAN,
            // multiplex, CAN-analog, analog and custom buttons, then outputs. With default sizes
            // that is 10+16+15+16+2+10 = 69 button bytes and 34 output bytes, 103 in all.
            int i = 0;
            //PHYS
            foreach (RTCM_Bouton b in listBoutonsCMD)
            {
                // The button loops have no guard, so a buffer shorter than the button count throws
                // IndexOutOfRangeException out of this method.
                byte btnStatus = statusBuffer[i];

                // BP is tested first, so 0x11 (BP and BT) gives BP, and with neither bit set the
                // state is BNU. Selector bits are independent: 0x0A sets Triggers[2] and
                // Triggers[0] active, Triggers[1] inactive, and the state is BNU.
                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                // Each button needs at least three Triggers, since indices 0 to 2 are used.
                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //CAN
            foreach (RTCM_Bouton b in listBoutonsCAN)
            {
                // Same decoding as for physical buttons, continuing with the byte after the last
                // physical one.
                byte btnStatus = statusBuffer[i];

                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //MULTIPLEX
            foreach (RTCM_Bouton b in listBoutonsMULTI)
            {
                // Multiplex bytes come after the CAN bytes here, although multiplex blocks come
                // first in the image.
                byte btnStatus = statusBuffer[i];

                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //CMD ANALOG/CAN
            foreach (RTCM_Bouton b in listBoutonsCANANALOG)
            {
                // CAN-analog bytes come before the analog ones in the buffer.
                byte btnStatus = statusBuffer[i];

                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //CMD ANALOG/ANA
            foreach (RTCM_Bouton b in listBoutonsANALOG)
            {
                byte btnStatus = statusBuffer[i];

                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //CUSTOM
            foreach (RTCM_Bouton b in listBoutonsCMDCUSTOM)
            {
                // Custom buttons take the last button bytes, and CreateElements gives them the
                // same count as the physical buttons.
                byte btnStatus = statusBuffer[i];

                if ((btnStatus & STATUS_BP) > 0)
                    b.SetStatus(BUTTON_STATE_BP);
                else
                if ((btnStatus & STATUS_BT) > 0)
                    b.SetStatus(BUTTON_STATE_BT);
                else
                    b.SetStatus(BUTTON_STATE_BNU);

                if ((btnStatus & STATUS_SEL3) > 0)
                    b.Triggers[2].isActive = true;
                else
                    b.Triggers[2].isActive = false;

                if ((btnStatus & STATUS_SEL2) > 0)
                    b.Triggers[1].isActive = true;
                else
                    b.Triggers[1].isActive = false;

                if ((btnStatus & STATUS_SEL1) > 0)
                    b.Triggers[0].isActive = true;
                else
                    b.Triggers[0].isActive = false;
                i++;
            }

            //SORTIES
            foreach (RTCM_Sortie s in listSorties)
            {
                // Each output, unlike each button, is guarded. If its byte is missing, the
                // exception is swallowed and i does not advance, so every later output is also
                // left as it was.
                try
                {
                    byte btnStatus = statusBuffer[i];

                    // For example, 0x41 (HP and CMD) gives state on and command on, and 0x21 (MP
                    // and CMD) gives state on but command off, because HP alone decides once HP or
                    // MP is set. 0x01 gives state off and command on.
                    if (((btnStatus & OUT_HP) > 0) || ((btnStatus & OUT_MP) > 0))
                    {
                        s.SetState(true);

                        if ((btnStatus & OUT_HP) > 0)
                            s.SetCmd(true);
                        else
                            s.SetCmd(false);
                    }
                    else
                    {
                        s.SetState(false);

                        if ((btnStatus & OUT_CMD) > 0)
                            s.SetCmd(true);
                        else
                            s.SetCmd(false);
                    }

                    //SELECTEURS
                    if ((btnStatus & OUT_SELG3) > 0)
                        s.Gp3BackActivation = Brushes.Green;
                    else
                        s.Gp3BackActivation = Brushes.White;

                    // Each group colour follows its own bit, green when set and white otherwise,
                    // so 0x1E turns all four groups green.
                    if ((btnStatus & OUT_SELG2) > 0)
                        s.Gp2BackActivation = Brushes.Green;
                    else
                        s.Gp2BackActivation = Brushes.White;

                    if ((btnStatus & OUT_SELG1) > 0)
                        s.Gp1BackActivation = Brushes.Green;
                    else
                        s.Gp1BackActivation = Brushes.White;

                    if ((btnStatus & OUT_SELG0) > 0)
                        s.Gp0BackActivation = Brushes.Green;
                    else
                        s.Gp0BackActivation = Brushes.White;

                    // Advancing inside the try means a failed output does not use up a byte.
                    i++;
                }
                catch (Exception) { }
            }

        }

        /// <summary>
        /// Currents start at byte 2, one byte per output in listSorties order, so the buffer needs
        /// 2 + listSorties.Count bytes or indexing throws.
        /// </summary>
        internal void ProcessOutputCurrents(byte[] statusBuffer, ref int currentsSum)
        {
            int index = 2;
            // The caller's total is reset first, so it ends up holding only this buffer's sum.
            currentsSum = 0;
            foreach (RTCM_Sortie s in listSorties)
            {
                s.outputCurrent = statusBuffer[index];
                // Readings of 58 or more are stored on the output but left out of the total: 10,
                // 60 and 5 give 15.
                if(s.outputCurrent<58)
                currentsSum += s.outputCurrent;
                index++;
            }
        }
        
        //--------------------------------------------------------------------------
        public byte[] OverAllConfig()
        {
            // A new array starts zeroed, so any block not written below stays all zero.
            byte[] tabConfig = new byte[CONFIG_SIZE];
            int i = 0;

            //BOUTON PHYS
            for (i = 0; i < NB_MAX_CMD_PHYS; i++)
            {
                // If listBoutonsCMD holds fewer than 10 buttons, indexing throws and the catch
                // leaves that block zero. Exceptions from ConfigTab or Array.Copy are swallowed
                // the same way, and each ConfigTab must supply at least 32 bytes.
                try
                {
                    Array.Copy(listBoutonsCMD[i].ConfigTab(), 0, tabConfig, (PHYSICAL_IN_BASE + (32 * i)), 32);
                }
                catch (Exception) { }
            }

            //MULTIPLEX
            for (i = 0; i < NB_MAX_CMD_MULTI; i++)
            {
                try
                {
                    // Blocks do not overlap, so writing multiplex after physical does not matter
                    // although multiplex sits lower in the image.
                    Array.Copy(listBoutonsMULTI[i].ConfigTab(), 0, tabConfig, (MULTIPLEX_BASE + (32 * i)), 32);
                }
                catch (Exception) { }
            }

            //CAN
            for (i = 0; i < NB_MAX_CMD_CAN; i++)
            {
                try
                {
                    Array.Copy(listBoutonsCAN[i].ConfigTab(), 0, tabConfig, (CAN_CMD_BASE + (32 * i)), 32);
                }
                catch (Exception) { }
            }

            //OUTPUTS
            i = 0;
            // Outputs and extended variables go in list order, and i advances only after a
            // successful copy, so a failing element is skipped and the next one takes its slot.
            foreach (RTCM_Sortie s in listSorties)
            {
                try
                {
                    Array.Copy(s.ConfigTab(), 0, tabConfig, (OUTPUT_CHANNELS_BASE + (32 * i)), 32);
                    i++;
                }
                catch (Exception) { }
            }

            //VAR EXT
            i = 0;
            // Both halves of listVarExt are written; the default 32 entries fill bytes 3264 to
            // 3775, below CAN_FRAME_BASE.
            foreach (RTCM_VarExt v in listVarExt)
            {
                try
                {
                    Array.Copy(v.ConfigTab(), 0, tabConfig, (CAN_VARIABLE_BASE + (16 * i)), 16);
                    i++;
                }
                catch (Exception) { }
            }

            //TRAMES
            i = 0;
            foreach (TrameCAN trame in listTramesCAN)
            {
                try
                {
                    // Each id is stored as 4 little-endian bytes, so 0x18FF1234 becomes 34 12 FF
                    // 18. A 33rd id would fall past byte 4095; it throws, the catch swallows it
                    // and i stops at 32.
                    tabConfig[(CAN_FRAME_BASE + (4 * i))] = (byte)((trame.id & 0x000000FF) >> 0);
                    tabConfig[(CAN_FRAME_BASE + (4 * i)) + 1] = (byte)((trame.id & 0x0000FF00) >> 8);
                    tabConfig[(CAN_FRAME_BASE + (4 * i)) + 2] = (byte)((trame.id & 0x00FF0000) >> 16);
                    tabConfig[(CAN_FRAME_BASE + (4 * i)) + 3] = (byte)((trame.id & 0xFF000000) >> 24);
                    i++;
                }
                catch (Exception) { }
            }


            //*** CONFIGURATION
            //SWITCHES ON CAN1
            tabConfig[CAN_CONFIGURATION_BASE + CAN_GLOBAL_PARAM] = (byte)((0x01) | (SetSwitchesOnCAN1 != 0 ? 0x02 : 0x00));

            //SWITCHES ON CAN2
            tabConfig[CAN_CONFIGURATION_BASE + CAN2_GLOBAL_PARAM] = (byte)(SetSwitchesOnCAN1 != 0 ? 0x00 : 0x01);

            //GLOBAL FRAME NUMBER
            tabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME_COUNT] = (i <= 16 ? (byte)i : (byte)16);

            //BIT RATE
            tabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 0] = (byte)((_bitrate1 & 0x000000FF) >> 0);
            // The bitrate is little-endian, so 1000000 (0x000F4240) is stored as 40 42 0F 00. The
            // CAN1 global byte above always gets bit 0x01, plus 0x02 when switches are on CAN1,
            // and the CAN2 byte gets 0x01 only when they are not: 03/00 versus 01/01. The frame
            // count is the number of ids written, capped at 16.
            tabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 1] = (byte)((_bitrate1 & 0x0000FF00) >> 8);
            tabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 2] = (byte)((_bitrate1 & 0x00FF0000) >> 16);
            tabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 3] = (byte)((_bitrate1 & 0xFF000000) >> 24);

            //TRAME RPM
            try
            {
                // First throws InvalidOperationException when no frame has id _trameRPM, and the
                // catch then stores position 0.
                TrameCAN tcan = listTramesCAN.First(item => item.id == _trameRPM);
                tabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME] = (byte)listTramesCAN.IndexOf(tcan);
            }
            catch(InvalidOperationException)
            {
                tabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME] = 0x00;
            }

            //POSITION RPM
            tabConfig[CAN_CONFIGURATION_BASE + CAN_POSITION] = (byte)_posRPM;

            //TAILLE RPM
            tabConfig[CAN_CONFIGURATION_BASE + CAN_TYPE_NUMERIQUE] = (byte)_tailleRPM;

            //ORDRE RPM
            tabConfig[CAN_CONFIGURATION_BASE + CAN_BYTE_ORDER] = (byte)_ordreRPM;

            //SEUIL RPM
            tabConfig[CAN_CONFIGURATION_BASE + CAN_SEUIL_SIGNAL + 0] = (byte)((_seuilRPM & 0x00FF) >> 0);
            // Only the low 16 bits are stored: 70000 (0x11170) is written as 70 11 and reads back
            // as 4464.
            tabConfig[CAN_CONFIGURATION_BASE + CAN_SEUIL_SIGNAL + 1] = (byte)((_seuilRPM & 0xFF00) >> 8);

            // Only ApplyConfig reads the CAN count from NB_ACTION_CAN, and uses it for CAN
            // commands, CAN-analog commands and half the extended variables. No header byte here
            // stores the analog or custom counts.
            tabConfig[NB_ACTION_CAN] = (byte)_nbCmdCAN;
            tabConfig[NB_CHANNELS_MP] = (byte)_nbSortiesMP;
            tabConfig[NB_CHANNELS_HP] = (byte)_nbSortiesHP;
            tabConfig[NB_ACTION_PHYS] = (byte)_nbCmdPhys;
            tabConfig[NB_ACTION_MULTI] = (byte)_nbCmdMulti;
            tabConfig[NB_ACTION_VIRTUAL] = (byte)_nbCmdCAN;

            // A nonzero MbdVersion wins, so the image carries the version read back rather than
            // the model default.
            tabConfig[CONFIG_VERSION] = (MbdVersion != 0 ? MbdVersion : CfgVersion);

            return tabConfig;
        }

        //--------------------------------------------------------------------------
        private bool CheckConfigVersion(byte[] TabConfig)
        {
            // Check if version is empty
            if (TabConfig[CONFIG_VERSION] == 0)
            {
                // Version 0 must be rejected before the table lookup, because Array.Find returns 0
                // both for no match and for a matched 0.
                MessageBox.Show("Configuration non initialisée, erreur de version (0) ou pb connexion !");
                return false;
            }

            // Check if version is among the tab of supported versions
            if (Array.Find(tabVERSIONS, delegate (byte x) {return x == TabConfig[CONFIG_VERSION]; }) == 0)
            {
                // A result of 0 here means the version is not in tabVERSIONS; version 3, for
                // example, shows this message and returns false. MessageBox.Show is modal, so the
                // call waits until the box is closed.
                MessageBox.Show("Numero de version de Configuration non valide (" + TabConfig[CONFIG_VERSION] + ") !");
                return false;
            }
            

            return true;
        }

        //--------------------------------------------------------------------------
        public bool UpdateMbdConfigVersion(byte[] TabConfig)
        {

            // On success both versions take the image's value, which later OverAllConfig calls
            // write back; on failure neither changes.
            if(CheckConfigVersion(TabConfig))
            {
                // Update the version
                MbdVersion = TabConfig[CONFIG_VERSION];
                CfgVersion = MbdVersion;
                return true;
            }
            else
            {
                return false;
            }
        }

        //--------------------------------------------------------------------------
        public bool UpdateConfigVersion(byte[] TabConfig)
        {
            // Only CfgVersion changes, so a nonzero MbdVersion set earlier still takes priority in
            // OverAllConfig.
            if (CheckConfigVersion(TabConfig))
            {
                // Update the version
                CfgVersion = TabConfig[CONFIG_VERSION];
                return true;
            }
            else
            {
                return false;
            }
        }

        //--------------------------------------------------------------------------
        public void ApplyConfig(byte[] TabConfig)
        {
            int i;
            START_CONFIG scfg1, scfg2;
            BindingList<RTCM_Bouton> actionBankForOutputStart; // List of action banks for output starts
            // One 14-byte buffer is reused for every label; each copy overwrites all 14 bytes, so
            // no text carries over. Every NUL is removed, not only trailing ones, so text after an
            // inner NUL is kept.
            byte[] strTab = new byte[14];

            // Clear the configuration
            listBoutonsCMD.Clear();
            // Rebuilding creates new element objects, so buttons, outputs or triggers held from
            // before no longer belong to this model.
            listBoutonsMULTI.Clear();
            listBoutonsCAN.Clear();
            listBoutonsCMDCUSTOM.Clear();
            listBoutonsANALOG.Clear();
            listBoutonsCANANALOG.Clear();
            listSorties.Clear();
            listTramesCAN.Clear();
            listVarExt.Clear();

            // The header's CAN count fills three arguments: extended variables per half, CAN
            // commands and CAN-analog commands. The analog count is fixed at 2, and custom
            // commands follow the physical count. Header counts of 16 CAN, 22 MP, 12 HP, 10
            // physical and 15 multiplex rebuild the constructor's sizes.
            CreateElements(TabConfig[NB_ACTION_CAN], TabConfig[NB_CHANNELS_MP], TabConfig[NB_CHANNELS_HP],
                            TabConfig[NB_ACTION_PHYS], TabConfig[NB_ACTION_MULTI], TabConfig[NB_ACTION_CAN],
                            2, TabConfig[NB_ACTION_CAN]);

            //*** MULTIPLEX
            for (i = 0; i < _nbCmdMulti; i++)
            {
                // Four little-endian bytes: 10 27 00 00 gives 0x2710 = 10000. The top byte lands
                // in the int sign bit, so a top byte of 0x80 or more gives a negative value.
                listBoutonsMULTI[i].Tempo = TabConfig[MULTIPLEX_BASE + (i * 32) + COMMAND_TIMER] + (TabConfig[MULTIPLEX_BASE + (i * 32) + COMMAND_TIMER + 1] << 8) + (TabConfig[MULTIPLEX_BASE + (i * 32) + COMMAND_TIMER + 2] << 16) + (TabConfig[MULTIPLEX_BASE + (i * 32) + COMMAND_TIMER + 3] << 24);
                // The filter byte is cast straight to TYPE_BOUTON; a byte with no named member
                // still converts.
                listBoutonsMULTI[i].Commande = (TYPE_BOUTON)TabConfig[MULTIPLEX_BASE + (i * 32) + COMMAND_FILTER];

                Array.Copy(TabConfig, (MULTIPLEX_BASE + (i * 32) + COMMAND_LABEL), strTab, 0, 14);
                listBoutonsMULTI[i].UserName = Encoding.UTF8.GetString(strTab).Replace("\0", string.Empty);

                listBoutonsMULTI[i].NbFlash = TabConfig[MULTIPLEX_BASE + (i * 32) + PULSE_NUMBER];
                listBoutonsMULTI[i].RatioFlash = TabConfig[MULTIPLEX_BASE + (i * 32) + PULSE_RATIO];

                // Called after the fields are set; the physical and CAN loops below do not call
                // it.
                listBoutonsMULTI[i].InitTriggersState();
            }

            //*** PHYSIC
            for (i = 0; i < _nbCmdPhys; i++)
            {
                // Physical and CAN blocks use the same 32-byte layout as multiplex blocks.
                listBoutonsCMD[i].Tempo = TabConfig[PHYSICAL_IN_BASE + (i * 32) + COMMAND_TIMER] + (TabConfig[PHYSICAL_IN_BASE + (i * 32) + COMMAND_TIMER + 1] << 8) + (TabConfig[PHYSICAL_IN_BASE + (i * 32) + COMMAND_TIMER+2] << 16) + (TabConfig[PHYSICAL_IN_BASE + (i * 32) + COMMAND_TIMER + 3] << 24);
                listBoutonsCMD[i].Commande = (TYPE_BOUTON)TabConfig[PHYSICAL_IN_BASE + (i * 32) + COMMAND_FILTER];


                Array.Copy(TabConfig, (PHYSICAL_IN_BASE + (i * 32) + COMMAND_LABEL), strTab, 0, 14);
                listBoutonsCMD[i].UserName = Encoding.UTF8.GetString(strTab).Replace("\0", string.Empty);

                listBoutonsCMD[i].NbFlash = TabConfig[PHYSICAL_IN_BASE + (i * 32) + PULSE_NUMBER];
                listBoutonsCMD[i].RatioFlash = TabConfig[PHYSICAL_IN_BASE + (i * 32) + PULSE_RATIO];
            }

            //*** CAN
            for (i = 0; i < _nbCmdCAN; i++)
            {
                listBoutonsCAN[i].Tempo = TabConfig[CAN_CMD_BASE + (i * 32) + COMMAND_TIMER] + (TabConfig[CAN_CMD_BASE + (i * 32) + COMMAND_TIMER + 1] << 8) + (TabConfig[CAN_CMD_BASE + (i * 32) + COMMAND_TIMER+2] << 16) + (TabConfig[CAN_CMD_BASE + (i * 32) + COMMAND_TIMER + 3] << 24);
                listBoutonsCAN[i].Commande = (TYPE_BOUTON)TabConfig[CAN_CMD_BASE + (i * 32) + COMMAND_FILTER];

                Array.Copy(TabConfig, (CAN_CMD_BASE + (i * 32) + COMMAND_LABEL), strTab, 0, 14);
                listBoutonsCAN[i].UserName = Encoding.UTF8.GetString(strTab).Replace("\0", string.Empty);

                listBoutonsCAN[i].NbFlash = TabConfig[CAN_CMD_BASE + (i * 32) + PULSE_NUMBER];
                listBoutonsCAN[i].RatioFlash = TabConfig[CAN_CMD_BASE + (i * 32) + PULSE_RATIO];
            }


            //*** OUTPUTS
            for (i = 0; i < listSorties.Count; i++)
            {
                // Get Output Setup register contents
                scfg1 = (START_CONFIG)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + INPUT_CONFIG];

                // Choose action bank based on StartConfig
                switch (scfg1)
                {
                    // AUTO and INACTIVE set Start directly and link no button; CAN, MULTI and PHYS
                    // pick the button list whose trigger drives the output.
                    case START_CONFIG.SCFG_AUTO:
                        listSorties[i].Start = START_CONDITION.SC_AUTO;
                        actionBankForOutputStart = null;
                        break;

                    case START_CONFIG.SCFG_INACTIVE:
                        listSorties[i].Start = START_CONDITION.SC_INACTIVE;
                        actionBankForOutputStart = null;
                        break;

                    case START_CONFIG.SCFG_CAN:
                        actionBankForOutputStart = listBoutonsCAN;
                        break;

                    case START_CONFIG.SCFG_MULTI:
                        actionBankForOutputStart = listBoutonsMULTI;
                        break;

                    case START_CONFIG.SCFG_PHYS:
                        actionBankForOutputStart = listBoutonsCMD;
                        break;

                    // An unlisted kind leaves Start untouched and links nothing.
                    default:
                        actionBankForOutputStart = null;
                        break;
                }

                // Start is set to INACTIVE before linking, so an index out of range or a null
                // trigger leaves the output inactive.
                if (actionBankForOutputStart != null)
                {
                    // Here the objective is to add this Output S to the list of Outputs associated with the Output Start Trigger of the action

                    // Set Start condition with support for the not connected case
                    listSorties[i].Start = START_CONDITION.SC_INACTIVE;

                    // Byte 2 indexes the chosen list and byte 3 is the mask passed to GetTrigger:
                    // kind CAN with index 3 uses listBoutonsCAN[3], and index 16 with 16 CAN
                    // buttons is skipped. The link goes both ways, output to trigger and trigger
                    // to output.
                    if(TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + IN_SOURCE_FILTER] < actionBankForOutputStart.Count)
                    {
                        Trigger trStart = actionBankForOutputStart[TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + IN_SOURCE_FILTER]].GetTrigger(TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + IN_SOURCE_MASK]);

                        if(trStart != null)
                        {
                            listSorties[i].AddCmd(trStart);
                            trStart.Sorties.Add(listSorties[i]);
                        }
                    }
                }

                // Process Stop
                scfg2 = (START_CONFIG)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + STOP_CONFIG];
                // Stop uses bytes 4 to 6 with the same bank lookup, but AUTO and INACTIVE fall
                // into default and Start is not changed. The start variable is reused for the stop
                // bank.
                switch (scfg2)
                {
                    case START_CONFIG.SCFG_CAN:
                        actionBankForOutputStart = listBoutonsCAN;
                        break;

                    case START_CONFIG.SCFG_MULTI:
                        actionBankForOutputStart = listBoutonsMULTI;
                        break;

                    case START_CONFIG.SCFG_PHYS:
                        actionBankForOutputStart = listBoutonsCMD;
                        break;

                    default:
                        actionBankForOutputStart = null;
                        break;
                }

                // A stop trigger is linked with the same AddCmd call and back-link as a start
                // trigger, so one output can hold two triggers.
                if (actionBankForOutputStart != null && TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + STOP_SOURCE_FILTER] < actionBankForOutputStart.Count)
                {
                    Trigger trStart = actionBankForOutputStart[TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + STOP_SOURCE_FILTER]].GetTrigger(TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + STOP_SOURCE_MASK]);

                    if (trStart != null)
                    {
                        listSorties[i].AddCmd(trStart);
                        trStart.Sorties.Add(listSorties[i]);
                    }
                }

                Array.Copy(TabConfig, (OUTPUT_CHANNELS_BASE + (i * 32) + OUTPUT_LABEL), strTab, 0, 14);
                listSorties[i].UserName = Encoding.UTF8.GetString(strTab).Replace("\0", string.Empty);

                listSorties[i].Fail = (FAIL_ACTION)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + OUTPUT_FAIL_ACTION];
                listSorties[i].OCLatency = (LatencyTime)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + DETECTION_LATENCY];

                // Type is read first because it picks the enum for the threshold byte; any type
                // other than HP takes the MP enum.
                listSorties[i].Type = (RTCM_Sortie.TypeSortie)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + OUTPUT_TYPE];
                if (listSorties[i].Type == RTCM_Sortie.TypeSortie.HP)
                    listSorties[i].SeuilH = (SeuilCourantBasH)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + OUTPUT_THRESHOLD];
                else
                    listSorties[i].SeuilM = (SeuilCourantBasM)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + OUTPUT_THRESHOLD];

                // The ACTION_ON_COM_LOST byte is cast straight to ACTION.
                listSorties[i].NoCAN = (ACTION)TabConfig[OUTPUT_CHANNELS_BASE + (i * 32) + ACTION_ON_COM_LOST];
            }

            //*** CC CONFIGURATION
            //Switches
            SetSwitchesOnCAN1 = (TabConfig[CAN_CONFIGURATION_BASE + CAN_GLOBAL_PARAM] & 0x02) > 0 ? 1 : 0;

            //**
            //Bitrates
            _bitrate1 = TabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 0] + (TabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 1] << 8) + (TabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 2] << 16) + (TabConfig[CAN_CONFIGURATION_BASE + CAN_BITRATE + 3] << 24);
            // The field is set directly, so the notification is raised by hand; bytes 40 42 0F 00
            // give 1000000.
            OnPropertyChanged(nameof(BitRate1));

            //Trames
            _nbTrames1 = TabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME_COUNT];
            // The stored count sets how many ids are read, and OverAllConfig caps it at 16, so ids
            // written past the 16th are not read back.
            for (i = 0; i < _nbTrames1; i++)
            {
                int lid = TabConfig[CAN_FRAME_BASE + (i * 4)]
                    + (TabConfig[CAN_FRAME_BASE + (i * 4) + 1] << 8)
                    + (TabConfig[CAN_FRAME_BASE + (i * 4) + 2] << 16)
                    + (TabConfig[CAN_FRAME_BASE + (i * 4) + 3] << 24);

                listTramesCAN.Add(new TrameCAN(lid));
            }

            // The stored byte is a position. It is turned into that frame's s_id and passed to the
            // TrameRPM setter, which stores the frame's id. A position out of range leaves
            // _trameRPM as it was.
            if (TabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME] < listTramesCAN.Count)
                TrameRPM = listTramesCAN[TabConfig[CAN_CONFIGURATION_BASE + CAN_FRAME]].s_id;

            //Descriptif Variable RPM
            PosRPM = TabConfig[CAN_CONFIGURATION_BASE + CAN_POSITION];
            // Set through the setters so each change is announced; byte order 0 gives LE and any
            // other byte gives BE.
            TailleRPM = TabConfig[CAN_CONFIGURATION_BASE + CAN_TYPE_NUMERIQUE];
            OrdreRPM = TabConfig[CAN_CONFIGURATION_BASE + CAN_BYTE_ORDER] == 0 ? "LE" : "BE";
            // Two little-endian bytes: 88 13 gives 0x1388 = 5000.
            SeuilRPM = TabConfig[CAN_CONFIGURATION_BASE + CAN_SEUIL_SIGNAL + 0] + (TabConfig[CAN_CONFIGURATION_BASE + CAN_SEUIL_SIGNAL + 1] << 8);

            //** 
            //Chargement en Variables etendues des actions CAN
            for (i = 0; i < _nbCmdCAN; i++)
            {
                // Only the first _nbCmdCAN entries are loaded, from bytes 1, 2 and 5 of each
                // 16-byte block; the second half, used by CAN-analog buttons, keeps fresh
                // defaults.
                listVarExt[i].TrameCAN = TabConfig[CAN_VARIABLE_BASE + (i * 16) + 1]; // extvar:frameId

                listVarExt[i].Byte = TabConfig[CAN_VARIABLE_BASE + (i * 16) + 2]; // extvar:byte
                listVarExt[i].Bit = TabConfig[CAN_VARIABLE_BASE + (i * 16) + 5]; // extvar:mask
            }

        }

        //--------------------------------------------------------------------------
        private void CreateElements(int nbVarExt, int nbMP, int nbHP, int nbPhys, int nbMulti, int nbCAN, int nbANALOG, int nbCAN2)
        {
            // Appends without clearing, so callers start from empty lists (constructor) or clear
            // them first (ApplyConfig).
            _nbSortiesMP = nbMP;
            _nbSortiesHP = nbHP;
            _nbCmdMulti = nbMulti;
            _nbCmdPhys = nbPhys;
            _nbCmdCAN = nbCAN;
            _nbCmdANALOG = nbANALOG;
            _nbCmdCANANALOG = nbCAN2;

            // Twice nbVarExt entries: those below nbVarExt serve CAN and analog buttons, the rest
            // CAN-analog buttons. With 16, CAN-analog button i uses entry 16 + i.
            for (int i = 0; i < (nbVarExt * 2); i++)
            {
                listVarExt.Add(new RTCM_VarExt(this));
            }

            // MP outputs are numbered 1 to nbMP and HP outputs continue from nbMP + 1, so with 22
            // MP outputs HP1 is number 23. The byte cast wraps above 255.
            for (int i = 0; i < nbMP; i++)
            {
                listSorties.Add(new RTCM_Sortie("MP" + Convert.ToString(i + 1), RTCM_Sortie.TypeSortie.MP, (byte)(i + 1)));
            }
            for (int i = 0; i < nbHP; i++)
            {
                listSorties.Add(new RTCM_Sortie("HP" + Convert.ToString(i + 1), RTCM_Sortie.TypeSortie.HP, (byte)(nbMP + i + 1)));
            }
            for (int i = 0; i < nbPhys; i++)
            {
                listBoutonsCMD.Add(new RTCM_Bouton("CMD" + Convert.ToString(i + 1), TYPE_CMD.TC_PHYS, i, this, null));
            }
            for (int i = 0; i < nbPhys; i++)
            {
                listBoutonsCMDCUSTOM.Add(new RTCM_Bouton("CUST" + Convert.ToString(i + 1), TYPE_CMD.TC_PHYSCUSTOM, i, this, null));
            }
            for (int i = 0; i < nbMulti; i++)
            {
                listBoutonsMULTI.Add(new RTCM_Bouton("MULTI" + Convert.ToString(i + 1), TYPE_CMD.TC_MULTI, i, this, null));
            }
            for (int i = 0; i < nbCAN; i++)
            {
                // CAN button i is linked to extended variable i, so nbCAN must not exceed the
                // list's 2 × nbVarExt entries.
                listBoutonsCAN.Add(new RTCM_Bouton("CAN" + Convert.ToString(i + 1), TYPE_CMD.TC_CAN, i, this, listVarExt[i]));
            }
            for (int i = 0; i < nbANALOG; i++)
            {
                // Analog button i shares its extended variable with CAN button i.
                listBoutonsANALOG.Add(new RTCM_Bouton("ANA" + Convert.ToString(i + 1), TYPE_CMD.TC_ANALOG, i, this, listVarExt[i]));
            }
            for (int i = 0; i < nbCAN2; i++)
            {
                // Entry nbVarExt + i stays in range while nbCAN2 is at most nbVarExt.
                listBoutonsCANANALOG.Add(new RTCM_Bouton("ANA_C" + Convert.ToString(i + 1), TYPE_CMD.TC_CAN_ANALOG, i, this, listVarExt[i + nbVarExt]));
            }
        }
    }
}
