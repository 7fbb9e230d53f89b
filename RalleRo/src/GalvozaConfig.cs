/*
 * Owns one instance of each configuration table view model and the shared XapPath folder layout.
 * The constructor points the static paths at a DashEditor2 folder under the user's Personal folder
 * and loads the data, diag, LED, CAN and hardware tables. createNewConfiguration then sets the
 * per-configuration static paths and builds the folder tree for a named configuration. It copies
 * template files from application resources into any files that are missing, and encrypts the data
 * and CAN templates when an ECU is chosen. Finally it calls Init, which empties every table. It
 * depends on PATH_CONFIGS having been set by a constructor first.
 */
using System;
using System.IO;
using System.Windows;

namespace RalleRo
{
    // specifics config element viewModel

    public class GalvozaConfig
    {
        /// <summary>
        /// Each view model is created once per instance and never replaced. The properties below
        /// return these same objects, so bindings stay valid while Init clears only their contents.
        /// </summary>
        private readonly XapDiagTableViewModel _listeDiagTable = new XapDiagTableViewModel();
        private readonly XapDataTableViewModel _listeDataTable = new XapDataTableViewModel();
        private readonly XapLedTableViewModel _listeLedTable = new XapLedTableViewModel();
        private readonly XapAlertMsgTableViewModel _listeAlertMsgTable = new XapAlertMsgTableViewModel();
        private readonly XapEnumerationTableViewModel _listeEnumerationTable = new XapEnumerationTableViewModel();
        private readonly XapCanConfigurationViewModel _canConfiguration = new XapCanConfigurationViewModel();
        private readonly XapConfigGPSLapViewModel _listeCircuits = new XapConfigGPSLapViewModel();
        private readonly XapRTCMDataTableViewModel _listeRTCMDataTable = new XapRTCMDataTableViewModel();
        private readonly XapHardwareConfigurationViewModel _hardwareConfiguration = new XapHardwareConfigurationViewModel();

        public XapDiagTableViewModel ListeDiagTable => _listeDiagTable;
        public XapDataTableViewModel ListeDataTable => _listeDataTable;
        public XapAlertMsgTableViewModel ListeAlertMsgTable => _listeAlertMsgTable;
        public XapEnumerationTableViewModel ListeEnumerationTable => _listeEnumerationTable;
        public XapLedTableViewModel ListeLedTable => _listeLedTable;
        public XapCanConfigurationViewModel CanConfiguration => _canConfiguration;
        public XapConfigGPSLapViewModel ListeCircuits => _listeCircuits;
        public XapRTCMDataTableViewModel ListeRTCMDataTable => _listeRTCMDataTable;
        public XapHardwareConfigurationViewModel HardwareConfiguration => _hardwareConfiguration;

        /// <summary>
        /// Set by createNewConfiguration to the name passed in, which is also the folder name under
        /// PATH_CONFIGS.
        /// </summary>
        public string _configName { get; set; }

        /// <summary>
        /// The box's type; "LITE" limits the choices that RTCM_Popup offers.
        /// </summary>
        public string Type { get; set; } = "";

        /// <summary>
        /// Each construction rewrites the static XapPath values, so the last instance built
        /// sets the shared paths for all users of XapPath.
        /// </summary>
        public GalvozaConfig()
        {
            // ROOT_PATH ends with a backslash, so plain concatenation yields paths such as
            // ...\DashEditor2\Data. PATH_CONFIGS keeps a trailing backslash, and the
            // per-configuration paths built later rely on it.
            XapPath.ROOT_PATH = $"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\\GALVOZA DATA\\DashEditor2\\";
            XapPath.PATH_DATA = XapPath.ROOT_PATH + "Data";
            XapPath.PATH_MASKS = XapPath.ROOT_PATH + "Masks";
            XapPath.PATH_LOGOS = XapPath.ROOT_PATH + "Logos";
            XapPath.PATH_CONFIGS = XapPath.ROOT_PATH + "Configs\\";
            XapPath.PATH_BACKGROUNDS = XapPath.ROOT_PATH + "Backgrounds";
            XapPath.PATH_LEDS = XapPath.ROOT_PATH + "Leds";
            XapPath.PATH_DIAGS = XapPath.ROOT_PATH + "Diags";
            XapPath.PATH_FONTS = XapPath.ROOT_PATH + "Fonts";
            XapPath.PATH_THEMES = XapPath.ROOT_PATH + "Themes";
            XapPath.PATH_MCU = XapPath.ROOT_PATH + "Ecu";
            // Situations share the Configs folder rather than having their own.
            XapPath.PATH_SITUATION = XapPath.PATH_CONFIGS;
            XapPath.PATH_GRAPHICS = XapPath.ROOT_PATH + "Graphics";

            // These loads run only after every static path above is set. The alert message,
            // enumeration, circuit and RTCM tables are not loaded here.
            _listeDataTable.LoadDataTable("", false);
            _listeDiagTable.LoadDiagTable("");
            _listeLedTable.LoadLedTable("");
            _canConfiguration.LoadCanConfiguration("", false);
            _hardwareConfiguration.LoadHardwareConfiguration("");
        }

        /// <summary>
        /// Sets each table's collection to null while keeping the view model objects, so anything
        /// holding a reference from the properties above keeps the same object.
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
        /// Sets up a configuration on disk and then clears the tables through Init. ecuParam equal
        /// to "No ECU" selects plain NEW templates. Any other value takes templates from the
        /// resource folder named by Directoryparam and encrypts them; docParam is not used here.
        /// </summary>
        public void createNewConfiguration(string nameParam, string ecuParam, string Directoryparam, DocumentLibrary docParam)
        {
            _configName = nameParam;
            // For a name "Test", PATH_CONFIGS_DATA becomes ...\Configs\Test\Data. AlertMsg and
            // Enumerations sit under Diags.
            XapPath.PATH_CONFIGS_DATA = $"{XapPath.PATH_CONFIGS}{nameParam}\\Data";
            XapPath.PATH_CONFIGS_DIAGS = $"{XapPath.PATH_CONFIGS}{nameParam}\\Diags";
            XapPath.PATH_CONFIGS_LEDS = $"{XapPath.PATH_CONFIGS}{nameParam}\\Leds";
            XapPath.PATH_CONFIGS_ALERTMSG = $"{XapPath.PATH_CONFIGS}{nameParam}\\Diags\\AlertMsg";
            XapPath.PATH_CONFIGS_ENUMERATIONS = $"{XapPath.PATH_CONFIGS}{nameParam}\\Diags\\Enumerations";
            XapPath.PATH_CONFIGS_HARDWARECONFIG = $"{XapPath.PATH_CONFIGS}{nameParam}\\Configs\\HardConfig.xml";
            // The tree is created only when the configuration folder itself is missing. An
            // existing folder that lacks some subfolders is left as it is, and the file copies
            // below would then write into those missing folders.
            if (!Directory.Exists($"{XapPath.PATH_CONFIGS}{nameParam}"))
            {
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}");
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Backgrounds");
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Canvas");
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Configs");
                Directory.CreateDirectory(XapPath.PATH_CONFIGS_DATA);
                Directory.CreateDirectory(XapPath.PATH_CONFIGS_DIAGS);
                Directory.CreateDirectory(XapPath.PATH_CONFIGS_ALERTMSG);
                Directory.CreateDirectory(XapPath.PATH_CONFIGS_ENUMERATIONS);
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Fonts");
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Logos");
                Directory.CreateDirectory(XapPath.PATH_CONFIGS_LEDS);
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Masks");
                Directory.CreateDirectory($"{XapPath.PATH_CONFIGS}{nameParam}\\Graphics");
            }
            // A data template is copied only when neither the plain .xml nor the encrypted .xap
            // exists, so reopening an existing configuration never overwrites its data.
            if (!File.Exists($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xml") && !File.Exists($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xap"))
            {
                // creation d'une config ECU
                if (ecuParam != "No ECU")
                {
                    //On créer le fichier de Data :
                    using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", FileMode.Create))
                    {
                        // The using block closes the new file before EncryptFile reads it and
                        // File.Delete removes it, leaving only the .xap.
                        Application.GetResourceStream(new Uri($"pack://application:,,,/Configs/{Directoryparam}/DATA.xml")).Stream.CopyTo(fileStream);
                    }

                    // on le chiffre !
                    XapEncryption.EncryptFile($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", $"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xap");
                    // Only the encrypted .xap copy is kept; the plain template is removed.
                    File.Delete($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xml");
                }
                else
                {
                    // With no ECU the data file stays plain XML and is not encrypted.
                    using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS_DATA}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWDATA.xml")).Stream.CopyTo(fileStream);
                    }
                }
            }
            // The CAN file sits directly in the configuration folder under the configuration's own
            // name, with the same plain-or-encrypted existence check as the data file.
            if (!File.Exists($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml") && !File.Exists($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xap"))
            {
                // creation d'une config ECU
                if (ecuParam != "No ECU")
                {
                    using (FileStream fileStream = new FileStream($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri($"pack://application:,,,/Configs/{Directoryparam}/CAN.xml")).Stream.CopyTo(fileStream);
                    }

                    // on le chiffre !
                    XapEncryption.EncryptFile($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", $"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xap");
                    // As with the data file, only the encrypted .xap copy remains.
                    File.Delete($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml");
                }
                else
                {
                    using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWCAN.xml")).Stream.CopyTo(fileStream);
                    }
                    // Only the no-ECU branch also creates a second CAN file with the _c2 suffix,
                    // filled from the same NEWCAN template. The ECU branch writes a single CAN
                    // file.
                    using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS}\\{nameParam}\\{nameParam}_c2.xml", FileMode.Create))
                    {
                        Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWCAN.xml")).Stream.CopyTo(fileStream);
                    }
                }
            }
            // The LED and diag templates are the same whatever the ECU choice, and each is copied
            // only when its file is missing.
            if (!File.Exists($"{XapPath.PATH_CONFIGS_LEDS}\\{nameParam}.xml"))
            {
                using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS_LEDS}\\{nameParam}.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWLED.xml")).Stream.CopyTo(fileStream);
                }
            }
            //Dans le cas d'une config multi-sht il n'y a pas forcément de fichier de diags.
            if (!File.Exists($"{XapPath.PATH_CONFIGS_DIAGS}\\{nameParam}.xml"))
            {
                using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS_DIAGS}\\{nameParam}.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWDIAG.xml")).Stream.CopyTo(fileStream);
                }
            }
            // DataSourceItems.xml lives in the shared Configs folder, not in one configuration. It
            // is deleted here, so the check below always finds it missing and recopies it from the
            // resource each time this method runs.
            if (File.Exists($"{XapPath.PATH_CONFIGS}\\DataSourceItems.xml"))
            {
                File.Delete($"{XapPath.PATH_CONFIGS}\\DataSourceItems.xml");
            }
            if (!File.Exists($"{XapPath.PATH_CONFIGS}\\DataSourceItems.xml"))
            {
                using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS}\\DataSourceItems.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/DataSourceItems.xml")).Stream.CopyTo(fileStream);
                }
            }

            // The hardware file is written to the same location stored in
            // PATH_CONFIGS_HARDWARECONFIG above.
            if (!File.Exists($"{XapPath.PATH_CONFIGS}\\{nameParam}\\Configs\\HardConfig.xml"))
            {
                using (var fileStream = new FileStream($"{XapPath.PATH_CONFIGS}\\{nameParam}\\Configs\\HardConfig.xml", FileMode.Create))
                {
                    Application.GetResourceStream(new Uri("pack://application:,,,/Configs/NEW/NEWHardConfig.xml")).Stream.CopyTo(fileStream);
                }
            }
            // Runs last, after all files exist, and leaves every table's collection null for
            // callers to reload against the new paths.
            Init();
        }

    }
}
