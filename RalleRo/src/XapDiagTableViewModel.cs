/*
 * Keeps the diagnostic display table as an observable collection, saves and reloads it as plain
 * XML, and exports it to a fixed-layout binary file. LoadDiagTable replaces the collection and
 * raises PropertyChanged so bound views follow it. Both XML methods log failures instead of
 * throwing them. ExportBinary writes a header, a 16-byte path field, the entry count and one
 * record per entry, with its two text lines each padded to 64 bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Text;

namespace RalleRo
{
    /// <summary>
    /// Class containing dianostic Data Table
    /// </summary>
    public class XapDiagTableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<XapDiagVals> ListeDiagTable { get; set; }= new ObservableCollection<XapDiagVals>();    //!<  data listing

        /// <summary>
        /// A null or empty path returns silently. Otherwise any existing file is overwritten with
        /// the whole table.
        /// </summary>
        public void SerializeDiagTable(string filePathParam)
        {
            try
            {
                if (filePathParam == null)
                    return;
                if (filePathParam.Equals(""))
                    return;

                using StreamWriter fileVariable = new StreamWriter(filePathParam, false);
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapDiagVals>));
                xmlSerialize.Serialize(fileVariable, ListeDiagTable);
                fileVariable.Close();
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapDiagTableViewModel].SerializeDiagTable() : " + e.Message);
            }
        }

        public void LoadDiagTable(string filePathParam)
        {
            try
            {
                // File.Exists returns false for a null, empty or missing path, so in those cases
                // the table is left as it was.
                if (!File.Exists(filePathParam))
                    return;

                using StreamReader fileVariable = new StreamReader(filePathParam, false);
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapDiagVals>));
                // Bad XML throws before this assignment, so the old table stays. PropertyChanged
                // is raised only on success.
                ListeDiagTable = (ObservableCollection<XapDiagVals>)xmlSerialize.Deserialize(fileVariable);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeDiagTable)));
                fileVariable.Close();

            }
            catch (Exception e)
            {
                XapLogger.Log("[XapDiagTableViewModel].LoadDiagTable() : " + e.Message);
            }
        }

        /// <summary>
        /// Returns true only when the whole file is written. The file name is formed by appending
        /// ".bin" to filePathParam.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {//Used to handle Strings encoding
            // These are separate buffers: 64 bytes for each description line and 16 bytes for the
            // export path.
            byte[] byteArray64 = new byte[64];
            byte[] byteArray16 = new byte[16];
            try
            {
                if (filePathParam == null)
                    return false;
                if (filePathParam.Equals(""))
                    return false;

                using (FileStream writer = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    BinaryWriter binWr = new BinaryWriter(writer, System.Text.Encoding.UTF8);
                    binWr.Write(5259608);

                    //Temp exported path but a path nonetheless
                    Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(byteArray16, 0);
                    binWr.Write(byteArray16);
                    Array.Clear(byteArray16, 0, byteArray16.Length);

                    binWr.Write(ListeDiagTable.Count);
                    foreach (XapDiagVals dataVal in ListeDiagTable)
                    {
                        binWr.Write(Convert.ToByte(dataVal.Position));
                        binWr.Write(Convert.ToByte(dataVal.NbLines));
                        binWr.Write(Convert.ToByte(dataVal.Line1Mode));

                        // Description and Line2Description each fill a 64-byte slot. Text over 64
                        // UTF-8 bytes, or null text, throws and ends the export with false.
                        // Clearing afterwards keeps the next slot's padding zero.
                        Encoding.UTF8.GetBytes(dataVal.Description).CopyTo(byteArray64, 0);
                        binWr.Write(byteArray64);
                        Array.Clear(byteArray64, 0, byteArray64.Length);

                        // Line data, channel and priority are narrowed to two-byte signed values.
                        // Any value outside -32768 to 32767 throws OverflowException.
                        binWr.Write(Convert.ToInt16(dataVal.Line1Data));
                        binWr.Write(Convert.ToByte(dataVal.Line2Mode));

                        Encoding.UTF8.GetBytes(dataVal.Line2Description).CopyTo(byteArray64, 0);
                        binWr.Write(byteArray64);
                        Array.Clear(byteArray64, 0, byteArray64.Length);

                        binWr.Write(Convert.ToInt16(dataVal.Line2Data));

                        // Colours, blink period and mask are written at the width of their own
                        // types.
                        binWr.Write(dataVal.TextColor);
                        binWr.Write(Convert.ToByte(dataVal.BackColorMode));
                        binWr.Write(dataVal.BackColor);
                        binWr.Write(dataVal.BlinkPeriod);
                        binWr.Write(dataVal.Mask);
                        binWr.Write(Convert.ToInt16(dataVal.Channel));
                        binWr.Write(Convert.ToInt16(dataVal.Priority));
                    }

                    binWr.Close();
                }

                return true;

            }
            catch (Exception e)
            {
                // Failures are logged and return false, and they may leave a partial ".bin" file
                // behind.
                XapLogger.Log("[XapDiagTableViewModel].ExportBinary() : " + e.Message);
                return false;
            }
        }
    }
}
