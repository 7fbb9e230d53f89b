/*
 * Keeps one hardware configuration object, saves it to XML and loads it back, and passes binary
 * export on to the configuration object itself. Both XML methods log their exceptions through
 * XapLogger instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace RalleRo
{
    public class XapHardwareConfigurationViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A public field rather than a notifying property. LoadHardwareConfiguration assigns a new
        /// instance and raises no PropertyChanged, so code holding the old reference keeps the old
        /// values.
        /// </summary>
        public HardwareConfiguration HardConfig = new HardwareConfiguration();

        /**********************************************************/
        //	 Serialiser le dictionnaire de configuration Hardware
        public bool SerializeHardwareConfiguration(string filePathParam)
        {
            try
            {
                // A null or empty path returns false before any file is created; an existing file
                // at the path is overwritten.
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                using StreamWriter writer = new StreamWriter(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(HardwareConfiguration));
                serializer.Serialize(writer, HardConfig);
                writer.Close();                
                return true;
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapHardwareConfigurationViewModel].SerializeHardwareConfiguration() : " + except.Message);
                return false;
            }
        }

        /**********************************************************/
        //	Charger le dictionnaire de configuration Hardware
        public void LoadHardwareConfiguration(string filePathParam)
        {
            try
            {
                // A missing file, or a null path, leaves HardConfig unchanged with no log entry.
                if (File.Exists(filePathParam) == false) return;

                using StreamReader reader = new StreamReader(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(HardwareConfiguration));
                // If deserialization throws, this assignment never runs, so the previous
                // configuration survives and the error is only logged.
                HardConfig = (HardwareConfiguration)serializer.Deserialize(reader);
                reader.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapHardwareConfigurationViewModel].LoadHardwareConfiguration() : " + except.Message);
            }
        }

        public void ExportBinary(string filePathParam)
        {
            // The path is passed on unchanged, and no result or exception handling is added here.
            HardConfig.ExportBinary(filePathParam);
        }
    }
}
