/*
 * Keeps the data-channel table as an observable collection, saves it to XML with optional
 * encryption, reloads it, and exports it to a fixed-layout binary file. SerializeDataTable writes
 * the XML and, when asked, replaces it with an encrypted ".xap" copy. LoadDataTable works the
 * other way: it decrypts into the XML path when needed, reads the file, and removes the plain file
 * again while a ".xap" copy exists. ExportBinary writes a header, a 16-byte path field, the record
 * count and one record per entry. For each entry it looks up the data source code in
 * DataSourceItems.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Text;
using System.Security.Cryptography;

namespace RalleRo
{
    /// <summary>
    /// Class containing Data Table
    /// </summary>
    public class XapDataTableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// LoadDataTable replaces this collection with a new instance and raises PropertyChanged.
        /// Code that kept the old instance keeps the old contents.
        /// </summary>
        public ObservableCollection<XapDataVals> ListeDataTable { get; set; } = new ObservableCollection<XapDataVals>();    //!<  data listing

        //Encryption keys
        private byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        /// <summary>
        /// ExportBinary indexes this list by each entry's DataSource value to fetch the code it
        /// writes into the binary record.
        /// </summary>
        public XapListDataSourceItems DataSourceItems { get; set; } = new XapListDataSourceItems(); // List of data source items

        /// <summary>
        /// Returns true only when the XML, and the encrypted copy if one was requested, are written
        /// without an exception. A null or empty path returns false.
        /// </summary>
        public bool SerializeDataTable(string filePathParam, bool isEncrypted)
        { 
            try
            {
                if (filePathParam == null)
                    return false;
                if (filePathParam.Equals(""))
                    return false;

                using StreamWriter fileVariable = new StreamWriter(filePathParam, false);
                // The whole collection becomes one XML document, which overwrites any existing
                // file at that path.
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapDataVals>));
                xmlSerialize.Serialize(fileVariable, ListeDataTable);
                fileVariable.Close();

                if (isEncrypted)
                {
                    // The encrypted output goes to the path with its extension changed to ".xap",
                    // and the plain XML is then deleted.
                    string encryptFilePath = Path.ChangeExtension(filePathParam, ".xap");
                    // Encryption reads the plain file just written, so the writer is closed before
                    // this call. If encryption throws, the catch returns false and the plain XML
                    // stays on disk.
                    XapEncryption.EncryptFile(filePathParam, encryptFilePath);
                    File.Delete(filePathParam);
                }
                return true;
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapDataTableViewModel].SerializeDataTable() : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Chooses the file to read by checking both the plain XML path and its ".xap" sibling.
        /// With isEncrypted and a ".xap" present, it decrypts over the plain path. Without
        /// isEncrypted and with only the ".xap" present, it stops. Without isEncrypted and with
        /// both present, it deletes the ".xap" and reads the plain file.
        /// </summary>
        public void LoadDataTable(string filePathParam, bool isEncrypted)
        {
            try
            {
                // A null path throws here and is logged by the catch, so the table stays
                // unchanged.
                if (filePathParam.Equals(""))
                    return;
                String encryptFilePath = Path.ChangeExtension(filePathParam, ".xap");
                if (isEncrypted && File.Exists(encryptFilePath))
                {
                    // The plain file is deleted first so the decrypted output fully replaces any
                    // stale XML. File.Delete does nothing if the file is missing.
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
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapDataVals>));
                // A missing file or bad XML throws before this assignment, so the old table stays
                // in place.
                ListeDataTable = (ObservableCollection<XapDataVals>)xmlSerialize.Deserialize(fileVariable);
                // This event is raised before the clean-up steps below, so listeners see the new
                // table even if a later delete fails.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeDataTable)));
                fileVariable.Close();

                if (isEncrypted && File.Exists(encryptFilePath))
                {
                    File.Delete(filePathParam);
                }
                // Whenever a ".xap" copy remains, the plain XML is deleted so only the encrypted
                // form stays on disk.
                if (File.Exists(encryptFilePath))
                {
                    File.Delete(filePathParam);
                }
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapDataTableViewModel].LoadDataTable() : " + e.Message);
            }
        }

        /// <summary>
        /// Returns true when the whole file is written. The method appends ".bin" to filePathParam,
        /// so "table" becomes "table.bin".
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {// Used to convert name string to bytes.
            // This 16-byte buffer is reused for the export path field and for every entry name,
            // and each is zero-padded to exactly 16 bytes.
            byte[] byteArray = new byte[16];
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
                    Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(byteArray, 0);
                    // XapPath.XAP_EXPORT must encode to at most 16 UTF-8 bytes. Otherwise CopyTo
                    // throws and the export returns false.
                    binWr.Write(byteArray);
                    Array.Clear(byteArray, 0, byteArray.Length);

                    // The entry count is written as a 32-bit int so a reader knows how many
                    // records follow. An empty table writes 0 and no records.
                    binWr.Write(ListeDataTable.Count);
                    foreach (XapDataVals dataVal in ListeDataTable)
                    {
                        // A name longer than 16 UTF-8 bytes, or a null name, throws here and ends
                        // the whole export. Clearing afterwards keeps the next name's padding
                        // zero.
                        Encoding.UTF8.GetBytes(dataVal.Name).CopyTo(byteArray, 0);
                        binWr.Write(byteArray);
                        Array.Clear(byteArray, 0, byteArray.Length);

                        binWr.Write(dataVal.Min);
                        binWr.Write(dataVal.Max);
                        binWr.Write(dataVal.ALVal);
                        binWr.Write(dataVal.WLVal);
                        binWr.Write(dataVal.WHVal);
                        binWr.Write(dataVal.ALHVal);

                        // From here on, Convert.ToByte fields take one byte and Convert.ToUInt16
                        // fields take two, while fields written directly take the width of their
                        // own type. A numeric value out of range for a Convert call throws
                        // OverflowException, and the export returns false.
                        binWr.Write(Convert.ToByte(dataVal.Sign));
                        binWr.Write(Convert.ToByte(dataVal.IntPart));
                        binWr.Write(Convert.ToByte(dataVal.FloatPart));
                        binWr.Write(Convert.ToUInt16(dataVal.ExtColor));
                        binWr.Write(dataVal.AL);
                        binWr.Write(dataVal.WL);
                        binWr.Write(dataVal.N);
                        binWr.Write(dataVal.WH);
                        binWr.Write(dataVal.AH);

                        binWr.Write(dataVal.Fault);
                        binWr.Write(Convert.ToUInt16(dataVal.SrcFault1));
                        binWr.Write(dataVal.FaultThreshold1);
                        binWr.Write(Convert.ToByte(dataVal.OpFault1));
                        binWr.Write(Convert.ToUInt16(dataVal.SrcFault2));
                        binWr.Write(dataVal.FaultThreshold2);
                        binWr.Write(Convert.ToByte(dataVal.OpFault2));
                        binWr.Write(Convert.ToUInt16(dataVal.SrcAlert));
                        binWr.Write(dataVal.TrigAlert);
                        binWr.Write(Convert.ToByte(dataVal.OpAlert));
                        binWr.Write(Convert.ToUInt16(dataVal.SrcAlert2));
                        binWr.Write(dataVal.TrigAlert2);
                        binWr.Write(Convert.ToByte(dataVal.OpAlert2));
                        binWr.Write(Convert.ToUInt16(dataVal.SrcAlert3));
                        binWr.Write(dataVal.TrigAlert3);
                        binWr.Write(Convert.ToByte(dataVal.OpAlert3));
                        binWr.Write(dataVal.DelayA);
                        binWr.Write(dataVal.TempoA);

                        binWr.Write(Convert.ToUInt16(dataVal.PriorA));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagAL));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagWL));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagWH));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagAH));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagD));

                        binWr.Write(Convert.ToByte(dataVal.ConvType));
                        binWr.Write(dataVal.Gain);
                        binWr.Write(dataVal.Offset);
                        binWr.Write(dataVal.TrsholdX1);
                        binWr.Write(dataVal.TrsholdY1);
                        binWr.Write(dataVal.TrsholdX2);
                        binWr.Write(dataVal.TrsholdY2);
                        binWr.Write(dataVal.TrsholdX3);
                        binWr.Write(dataVal.TrsholdY3);
                        binWr.Write(dataVal.TrsholdX4);
                        binWr.Write(dataVal.TrsholdY4);
                        binWr.Write(dataVal.TrsholdX5);
                        binWr.Write(dataVal.TrsholdY5);
                        binWr.Write(dataVal.TrsholdX6);
                        binWr.Write(dataVal.TrsholdY6);

                        binWr.Write(Convert.ToByte(dataVal.OpenCanTrame));
                        binWr.Write(Convert.ToByte(dataVal.OpenCanSize));
                        binWr.Write(Convert.ToByte(dataVal.OpenCanSigned));
                        binWr.Write(Convert.ToByte(dataVal.OpenCanOrder));
                        binWr.Write(dataVal.OpenCanMask);
                        binWr.Write(Convert.ToByte(dataVal.OpenCanOffset));

                        binWr.Write(Convert.ToByte(dataVal.PosMode));
                        binWr.Write(Convert.ToByte(dataVal.OpenCanPos));
                        binWr.Write(Convert.ToByte(dataVal.FreqAcq));
                        binWr.Write(Convert.ToByte(dataVal.Arrondi));
                        binWr.Write(dataVal.FiltreFC);

                        try
                        {
                            // DataSource is treated as an index into ListDataSourceItems, and the
                            // item's code is written as two bytes.
                            binWr.Write(Convert.ToUInt16(DataSourceItems.ListDataSourceItems[dataVal.DataSource].Code));
                        }
                        catch (Exception)
                        {
                            // Any failure in the lookup, such as an index out of range or a null
                            // item, writes 0 instead. This way the field cannot stop the export,
                            // and the record keeps its length.
                            binWr.Write(Convert.ToUInt16(0));
                        }

                        // Eight two-byte values follow, in fixed order from Mx0 to Mx7.
                        binWr.Write(Convert.ToUInt16(dataVal.Mx0));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx1));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx2));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx3));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx4));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx5));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx6));
                        binWr.Write(Convert.ToUInt16(dataVal.Mx7));

                        binWr.Write(Convert.ToByte(dataVal.EnumSrc));
                        binWr.Write(Convert.ToUInt16(dataVal.DiagN));
                        binWr.Write(Convert.ToByte(dataVal.AOC));
                    }

                    // Closing the writer flushes the data and closes the file before true is
                    // returned.
                    binWr.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                // Errors are logged and reported as false. By then the ".bin" file may already
                // exist holding only some of the records.
                XapLogger.Log("[XapDataTableViewModel].ExportBinary() : " + e.Message);
                return false;
            }
        }
    }
}
