using System;
using System.Windows;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RalleRo
{
    /// <summary>
    /// Class containing CAN configuration
    /// </summary>
    public class XapCanConfigurationViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CanConfiguration CanConfig = new CanConfiguration(); //!<  data listing

        /// <summary>
        /// Writes CanConfig as XML, replacing any existing file. A null or empty path returns
        /// without writing, and exceptions are only logged.
        /// </summary>
        public void SerializeCanConfiguration(string filePathParam, bool isEncrypted)
        {
            try
            {
                if (filePathParam == null)
                    return;
                if (filePathParam.Equals(""))
                    return;

                using StreamWriter fileVariable = new StreamWriter(filePathParam, false);
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(CanConfiguration));
                xmlSerialize.Serialize(fileVariable, CanConfig);
                fileVariable.Close();

                // With encryption, the output goes to the path with its extension changed to
                // ".xap", and the plain XML is then deleted.
                if (isEncrypted)
                {
                    string encryptFilePath = Path.ChangeExtension(filePathParam, ".xap");
                    XapEncryption.EncryptFile(filePathParam, encryptFilePath);
                    File.Delete(filePathParam);
                }
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapCanConfigurationViewModel].SerializeCanConfiguration() : " + e.Message);
            }
        }

        public void LoadCanConfiguration(string filePathParam, bool isEncrypted)
        {
            try
            {
                // A null path is not checked here, so Equals throws and the catch only logs it.
                if (filePathParam.Equals(""))
                    return;
                String encryptFilePath = Path.ChangeExtension(filePathParam, ".xap");
                if (isEncrypted && File.Exists(encryptFilePath))
                {
                    // Removing the plain file first makes the file read below the one decrypted
                    // from ".xap".
                    File.Delete(filePathParam);
                    XapEncryption.DecryptFile(encryptFilePath, filePathParam);
                }
                else if (!isEncrypted && File.Exists(encryptFilePath) && !File.Exists(filePathParam))
                {
                    return;//Case file is not encrypted and cannot be found zero exit
                }
                else if (File.Exists(encryptFilePath) && File.Exists(filePathParam))
                {
                    File.Delete(encryptFilePath);
                }

                using StreamReader fileVariable = new StreamReader(filePathParam, false);
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(CanConfiguration));
                // CanConfig is replaced only if deserializing succeeds. On any exception the
                // previous configuration stays.
                CanConfig = (CanConfiguration)xmlSerialize.Deserialize(fileVariable);
                fileVariable.Close();

                // When isEncrypted and a ".xap" copy exists, the plain XML is removed after
                // reading, so only that copy stays on disk.
                if (isEncrypted && File.Exists(encryptFilePath))
                {
                    File.Delete(filePathParam);
                }
                if (File.Exists(encryptFilePath))
                {
                    File.Delete(filePathParam);
                }
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapCanConfigurationViewModel].LoadCanConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// Exports the CAN configuration of the VCM to the specified binary file.
        /// </summary>
        /// <param name="filePathParam">Holds the path and name of the binary file.</param>
        /// <returns>True If everything goes well, false otherwise.</returns>
        public bool ExportBinary(string filePathParam)
        {
            return CanConfig.ExportBinary(filePathParam);
        }
    }
}
