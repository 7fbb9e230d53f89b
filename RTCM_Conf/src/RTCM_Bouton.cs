using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RTCM_Conf
{
    /// <summary>
    /// One command of the module (physical, multiplex, CAN, analog or custom button), with its
    /// three selector triggers and its 32-byte configuration block.
    /// </summary>
    public class RTCM_Bouton : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected string _name;
        protected string _username;
        protected int _status;
        protected int _index;
        protected RTCM_Config _config;
        protected RTCM_VarExt _varExt;

        public TYPE_CMD Type;
        public TYPE_BOUTON Commande;
        public int Tempo;
        public int NbFlash;
        public int RatioFlash;

        // Settings that RTCM_Popup steps and shows.
        public int CanChoice;
        public int Invert;
        public int Protocol;
        public int Position;
        public int LedMode;
        public int Mem;
        public int IsToggle;
        public int MSBLSB;
        public int CMDChoice;
        public int ANAChoice;
        public int CustomANAModeChoice;

        /// <summary>
        /// Triggers[0], [1] and [2] follow the selectors SEL1, SEL2 and SEL3.
        /// </summary>
        public List<Trigger> Triggers { get; } = new List<Trigger>();

        /// <summary>
        /// The ids (s_id) of the frames of the CAN bus that CanChoice names.
        /// </summary>
        public List<string> listIdTrames = new List<string>();

        /// <summary>
        /// The user name starts as the button's name.
        /// </summary>
        public RTCM_Bouton(string name, TYPE_CMD type, int index, RTCM_Config config, RTCM_VarExt varExt)
        {
            _name = name;
            _username = name;
            Type = type;
            _index = index;
            _config = config;
            _varExt = varExt;

            for (int i = 1; i <= 3; i++)
            {
                Triggers.Add(new Trigger { Parent = this, Name = "SEL" + i });
            }
        }

        public void OnPropertyChanged(string Property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Property));
        }

        public string Name { get { return _name; } }

        public string UserName
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// The state that the last status gave: BNU, BT or BP.
        /// </summary>
        public TYPE_BOUTON Status { get { return (TYPE_BOUTON)_status; } }

        public void SetStatus(int state)
        {
            _status = state;
            OnPropertyChanged("Status");
        }

        public void InitTriggersState()
        {
            foreach (Trigger t in Triggers)
            {
                t.isActive = false;
            }
        }

        /// <summary>
        /// The trigger that an output's source mask names: 0x02 SEL1, 0x04 SEL2, 0x08 SEL3; null
        /// for any other mask.
        /// </summary>
        public Trigger GetTrigger(byte mask)
        {
            switch (mask)
            {
                case 0x02:
                    return Triggers[0];
                case 0x04:
                    return Triggers[1];
                case 0x08:
                    return Triggers[2];
                default:
                    return null;
            }
        }

        public void MajListIdTrames()
        {
            listIdTrames.Clear();
            listIdTrames.AddRange((CanChoice == 1 ? _config.listTramesCAN2 : _config.listTramesCAN).Select(t => t.s_id));
        }

        /// <summary>
        /// The 32-byte block that ApplyConfig reads back: byte 0 command, bytes 2 to 5 timer low
        /// byte first, bytes 14 to 27 user name padded with NULs, byte 28 pulse number, byte 29
        /// pulse ratio.
        /// </summary>
        public Byte[] ConfigTab()
        {
            Byte[] adr = new Byte[32];

            adr[RTCM_Config.COMMAND_FILTER] = (Byte)Commande;
            adr[RTCM_Config.COMMAND_TIMER] = (Byte)(Tempo & 0xFF);
            adr[RTCM_Config.COMMAND_TIMER + 1] = (Byte)((Tempo >> 8) & 0xFF);
            adr[RTCM_Config.COMMAND_TIMER + 2] = (Byte)((Tempo >> 16) & 0xFF);
            adr[RTCM_Config.COMMAND_TIMER + 3] = (Byte)((Tempo >> 24) & 0xFF);
            for (int i = 0; i < 14 && i < UserName.Length; i++)
            {
                adr[RTCM_Config.COMMAND_LABEL + i] = (Byte)UserName[i];
            }
            adr[RTCM_Config.PULSE_NUMBER] = (Byte)NbFlash;
            adr[RTCM_Config.PULSE_RATIO] = (Byte)RatioFlash;

            return adr;
        }
    }
}
