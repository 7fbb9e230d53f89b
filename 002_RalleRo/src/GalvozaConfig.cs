using System;
using System.IO;
using System.Windows;

namespace RalleRo
{
    // specifics config element viewModel

    public class GalvozaConfig
    {
        private readonly GalvozaDiagTableViewModel _listeDiagTable = new GalvozaDiagTableViewModel();
        private readonly GalvozaDataTableViewModel _listeDataTable = new GalvozaDataTableViewModel();
        private readonly GalvozaLedTableViewModel _listeLedTable = new GalvozaLedTableViewModel();
        private readonly GalvozaAlertMsgTableViewModel _listeAlertMsgTable = new GalvozaAlertMsgTableViewModel();
        private readonly GalvozaEnumerationTableViewModel _listeEnumerationTable = new GalvozaEnumerationTableViewModel();
        private readonly GalvozaCanConfigurationViewModel _canConfiguration = new GalvozaCanConfigurationViewModel();
        private readonly GalvozaConfigGPSLapViewModel _listeCircuits = new GalvozaConfigGPSLapViewModel();
        private readonly GalvozaRTCMDataTableViewModel _listeRTCMDataTable = new GalvozaRTCMDataTableViewModel();
        private readonly GalvozaHardwareConfigurationViewModel _hardwareConfiguration = new GalvozaHardwareConfigurationViewModel();

        public GalvozaDiagTableViewModel ListeDiagTable => _listeDiagTable;
        public GalvozaDataTableViewModel ListeDataTable => _listeDataTable;
        public GalvozaAlertMsgTableViewModel ListeAlertMsgTable => _listeAlertMsgTable;
        public GalvozaEnumerationTableViewModel ListeEnumerationTable => _listeEnumerationTable;
        public GalvozaLedTableViewModel ListeLedTable => _listeLedTable;
        public GalvozaCanConfigurationViewModel CanConfiguration => _canConfiguration;
        public GalvozaConfigGPSLapViewModel ListeCircuits => _listeCircuits;
        public GalvozaRTCMDataTableViewModel ListeRTCMDataTable => _listeRTCMDataTable;
        public GalvozaHardwareConfigurationViewModel HardwareConfiguration => _hardwareConfiguration;

        /// <summary>
        /// Only createNewConfiguration assigns this in this class.
        /// </summary>
        public string _configName { get; set; }

        /// <summary>
        /// Each construction rewrites the static GalvozaPath values, so the last instance built
        /// sets the shared paths for all users of GalvozaPath.
        /// </summary>
        public GalvozaConfig()
        {
            // Personal resolves to the user's Documents folder. ROOT_PATH and PATH_CONFIGS end in
            // a backslash because names are appended straight after them; the other folders do
            // not.
            GalvozaPath.ROOT_PATH = $"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\\GALVOZA DATA\\DashEditor2\\";
            GalvozaPath.PATH_DATA = GalvozaPath.ROOT_PATH + "Data";
            GalvozaPath.PATH_MASKS = GalvozaPath.ROOT_PATH + "Masks";
            GalvozaPath.PATH_LOGOS = GalvozaPath.ROOT_PATH + "Logos";
            GalvozaPath.PATH_CONFIGS = GalvozaPath.ROOT_PATH + "Configs\\";
            GalvozaPath.PATH_BACKGROUNDS = GalvozaPath.ROOT_PATH + "Backgrounds";
            GalvozaPath.PATH_LEDS = GalvozaPath.ROOT_PATH + "Leds";
            GalvozaPath.PATH_DIAGS = GalvozaPath.ROOT_PATH + "Diags";
            GalvozaPath.PATH_FONTS = GalvozaPath.ROOT_PATH + "Fonts";
            GalvozaPath.PATH_THEMES = GalvozaPath.ROOT_PATH + "Themes";
            GalvozaPath.PATH_MCU = GalvozaPath.ROOT_PATH + "Ecu";
            // Situation files share the configs folder rather than having one of their own.
            GalvozaPath.PATH_SITUATION = GalvozaPath.PATH_CONFIGS;
            GalvozaPath.PATH_GRAPHICS = GalvozaPath.ROOT_PATH + "Graphics";

            _listeDataTable.LoadDataTable("", false);
            _listeDiagTable.LoadDiagTable("");
            _listeLedTable.LoadLedTable("");
            _canConfiguration.LoadCanConfiguration("", false);
            _hardwareConfiguration.LoadHardwareConfiguration("");
        }

        /// <summary>
        /// Empties every table, including the four that the constructor does not load.
        /// </summary>
        public void Init()
        {
            _listeDataTable.ListeDataTable = null;
            _listeDiagTable.ListeDiagTable = null;
            _listeLedTable.ListeLedTable = null;
            _listeAlertMsgTable.ListeAlertMsgTable = null;
            _listeEnumerationTable.ListeEnumerationTable = null;
            _canConfiguration.CanConfig = null;
            _listeCircuits.CircuitConfig = null;
            _listeRTCMDataTable.ListeRTCMDataTable = null;
            _hardwareConfiguration.HardConfig = null;
        }

        /// <summary>
        /// Builds the folder tree and template files for one configuration, then clears the loaded
        /// tables. Any file that already exists is left as it is.
        /// </summary>
        public void createNewConfiguration(string nameParam, string ecuParam, string Directoryparam, DocumentLibrary docParam)
        {
            _configName = nameParam;
            // These static paths now point at this configuration and keep doing so until the next
            // call.
            GalvozaPath.PATH_CONFIGS_DATA = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Data";
            GalvozaPath.PATH_CONFIGS_DIAGS = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Diags";
            GalvozaPath.PATH_CONFIGS_LEDS = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Leds";
            GalvozaPath.PATH_CONFIGS_ALERTMSG = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Diags\\AlertMsg";
            GalvozaPath.PATH_CONFIGS_ENUMERATIONS = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Diags\\Enumerations";
            GalvozaPath.PATH_CONFIGS_HARDWARECONFIG = $"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Configs\\HardConfig.xml";
            // Subfolders are created only together with the configuration folder; if that folder
            // already exists, none are added.
            if (!Directory.Exists($"{GalvozaPath.PATH_CONFIGS}{nameParam}"))
            {
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}");
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Backgrounds");
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Canvas");
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Configs");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_DATA);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_DIAGS);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_ALERTMSG);
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_ENUMERATIONS);
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Fonts");
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Logos");
                Directory.CreateDirectory(GalvozaPath.PATH_CONFIGS_LEDS);
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Masks");
                Directory.CreateDirectory($"{GalvozaPath.PATH_CONFIGS}{nameParam}\\Graphics");
            }
            // Any ecuParam other than exactly "No ECU" takes its template from the resource folder
            // named by Directoryparam and stores it encrypted.
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.xml"))
            {
                // creation d'une config ECU
                if (ecuParam != "No ECU")
                {
                    //On créer le fichier de Data :
                    using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri($"pack://application:,,,/Configs/{Directoryparam}/DATA.xml")).Stream.CopyTo(fileStream);
                    }

                    // on le chiffre !
                    GalvozaEncryption.EncryptFile($"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", $"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.galvoza");
                    // Only the encrypted .galvoza copy is kept; the plain template is removed.
                    File.Delete($"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.xml");
                }
                else
                {
                    using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWDATA.xml")).Stream.CopyTo(fileStream);
                    }
                }
            }
            // The CAN file sits at the configuration root and is named after the configuration.
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml"))
            {
                // creation d'une config ECU
                if (ecuParam != "No ECU")
                {
                    using (FileStream fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri($"pack://application:,,,/Configs/{Directoryparam}/CAN.xml")).Stream.CopyTo(fileStream);
                    }

                    // on le chiffre !
                    GalvozaEncryption.EncryptFile($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", $"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.galvoza");
                    File.Delete($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml");
                }
                else
                {
                    using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWCAN.xml")).Stream.CopyTo(fileStream);
                    }
                    // Without an ECU, a second CAN file with the _c2 suffix is written from the
                    // same template; the ECU branch writes only one.
                    using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}_c2.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWCAN.xml")).Stream.CopyTo(fileStream);
                    }
                }
            }
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS_LEDS}\\{nameParam}.xml"))
            {
                using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS_LEDS}\\{nameParam}.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWLED.xml")).Stream.CopyTo(fileStream);
                }
            }
            //Dans le cas d'une config multi-sht il n'y a pas forcément de fichier de diags.
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS_DIAGS}\\{nameParam}.xml"))
            {
                using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS_DIAGS}\\{nameParam}.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWDIAG.xml")).Stream.CopyTo(fileStream);
                }
            }
            // DataSourceItems.xml is shared by all configurations and rebuilt from the resource on
            // every call, so edits to it do not survive.
            if (File.Exists($"{GalvozaPath.PATH_CONFIGS}\\DataSourceItems.xml"))
            {
                File.Delete($"{GalvozaPath.PATH_CONFIGS}\\DataSourceItems.xml");
            }
            // After the delete above, this check always passes.
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS}\\DataSourceItems.xml"))
            {
                using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS}\\DataSourceItems.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/DataSourceItems.xml")).Stream.CopyTo(fileStream);
                }
            }

            // This is the same file as PATH_CONFIGS_HARDWARECONFIG, built here from its parts.
            if (!File.Exists($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\Configs\\HardConfig.xml"))
            {
                using (var fileStream = new FileStream($"{GalvozaPath.PATH_CONFIGS}\\{nameParam}\\Configs\\HardConfig.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWHardConfig.xml")).Stream.CopyTo(fileStream);
                }
            }
            // Drops the tables of any previous configuration; this method does not reload them.
            Init();
        }

    }
}
