/*
 * Holds RTCM data rows grouped under integer keys, saves the groups to XML and loads them back,
 * and flattens them into one binary file. XmlSerializer cannot handle a Dictionary, so saving
 * turns each key/group pair into an XapDicoItem and writes the array under an "items" root
 * element; loading reverses this with ToDictionary and raises PropertyChanged. The binary export
 * writes the 4-byte identifier and the 16-byte origin block, then the total row count across all
 * groups, then one fixed-order record per row without the group keys. Failures in every method are
 * logged and not reported to the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace RalleRo
{
    public class XapRTCMDataTableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each key becomes XapDicoItem.id in the XML file, and each group of rows becomes its
        /// value.
        /// </summary>
        public Dictionary<int, ObservableCollection<XapDataVals>> ListeRTCMDataTable { get; set; } = new Dictionary<int, ObservableCollection<XapDataVals>>();

        private byte[] key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        private byte[] iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        /// <summary>
        /// A null or empty path returns before any file is created; an existing file is
        /// overwritten.
        /// </summary>
        public void SerializeDataTable(string filePathParam)
        {
            try
            {

                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;

                using StreamWriter writer = new StreamWriter(filePathParam, false);
                // The "items" root name must match the one in LoadDataTable, or deserialization
                // fails.
                XmlSerializer serializer = new XmlSerializer(typeof(XapDicoItem[]), new XmlRootAttribute { ElementName = "items" });
                serializer.Serialize(writer, ListeRTCMDataTable.Select(kv => new XapDicoItem
                {
                    id = kv.Key,
                    value = kv.Value,
                }).ToArray());
                writer.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapRTCMDataTableViewModel].SerializeDataTable() : " + except.Message);
            }
        }

        /// <summary>
        /// A null path throws at Equals, and a missing file throws when the reader opens. Both
        /// exceptions are logged and the current table is left unchanged.
        /// </summary>
        public void LoadDataTable(string filePathParam)
        {
            try
            {
                if (filePathParam.Equals("")) return;

                using StreamReader reader = new StreamReader(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(XapDicoItem[]), new XmlRootAttribute { ElementName = "items" });
                // If two items share an id, ToDictionary throws ArgumentException before the
                // assignment, so the old table is kept and only the log records the failure.
                ListeRTCMDataTable = ((XapDicoItem[])serializer.Deserialize(reader)).ToDictionary(i => i.id, i => i.value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeRTCMDataTable)));
                reader.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapRTCMDataTableViewModel].LoadDataTable() : " + except.Message);
            }
        }

        /// <summary>
        /// Writes to the path with ".bin" appended, truncating any existing file. The method
        /// returns nothing, so a caller cannot tell a failed export from a successful one.
        /// </summary>
        public void ExportBinary(string filePathParam)
        {
            byte[] stringByteArray = new byte[16];
            try
            {
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;

                using (FileStream fs = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    BinaryWriter writer = new BinaryWriter(fs, System.Text.Encoding.UTF8);

                    //  Header for files format identification
                    writer.Write(0x00504158);

                    //  Header to specify export origin
                    System.Text.UTF8Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(stringByteArray, 0);
                    writer.Write(stringByteArray);
                    Array.Clear(stringByteArray, 0, stringByteArray.Length);

                    // The count has to come before the rows, so the groups are summed first; for
                    // example, groups of 3 and 5 rows give a count of 8.
                    Int32 dataCnt = 0;
                    foreach (var sign in ListeRTCMDataTable)
                    {
                        dataCnt += sign.Value.Count;
                    }

                    writer.Write(dataCnt);
                    // Rows are written group by group in the dictionary's enumeration order. The
                    // keys are not written, so a reader sees a single flat list.
                    foreach (var dico in ListeRTCMDataTable)
                    {
                        foreach (var sign in dico.Value)
                        {
                            // Name takes a 16-byte zero-padded slot. A name longer than 16 UTF-8
                            // bytes makes CopyTo throw, and the export stops with a partial file
                            // on disk.
                            System.Text.Encoding.UTF8.GetBytes(sign.Name).CopyTo(stringByteArray, 0);
                            writer.Write(stringByteArray);
                            Array.Clear(stringByteArray, 0, stringByteArray.Length);
                            writer.Write(sign.Min);
                            writer.Write(sign.Max);
                            writer.Write(sign.ALVal);
                            writer.Write(sign.WLVal);
                            writer.Write(sign.WHVal);
                            writer.Write(sign.ALHVal);
                            // Sign, ConvType, OpenCanSigned and OpenCanOrder are passed through
                            // Convert.ToInt32, so each takes 4 bytes in the file whatever its
                            // declared type.
                            writer.Write(Convert.ToInt32(sign.Sign));
                            writer.Write(sign.IntPart);
                            writer.Write(sign.FloatPart);
                            writer.Write(sign.AL);
                            writer.Write(sign.WL);
                            writer.Write(sign.N);
                            writer.Write(sign.WH);
                            writer.Write(sign.AH);
                            writer.Write(sign.SrcAlert);
                            writer.Write(sign.TrigAlert);
                            writer.Write(sign.DelayA);
                            writer.Write(sign.TempoA);
                            writer.Write(sign.PriorA);
                            writer.Write(sign.DiagAL);
                            writer.Write(sign.DiagWL);
                            writer.Write(sign.DiagD);
                            writer.Write(sign.DiagWH);
                            writer.Write(sign.DiagAH);
                            writer.Write(Convert.ToInt32(sign.ConvType));
                            writer.Write(sign.Gain);
                            writer.Write(sign.Offset);
                            writer.Write(sign.TrsholdX1);
                            writer.Write(sign.TrsholdY1);
                            writer.Write(sign.TrsholdX2);
                            writer.Write(sign.TrsholdY2);
                            writer.Write(sign.TrsholdX3);
                            writer.Write(sign.TrsholdY3);
                            writer.Write(sign.TrsholdX4);
                            writer.Write(sign.TrsholdY4);
                            writer.Write(sign.TrsholdX5);
                            writer.Write(sign.TrsholdY5);
                            writer.Write(sign.TrsholdX6);
                            writer.Write(sign.TrsholdY6);
                            writer.Write(sign.OpenCanTrame);
                            writer.Write(sign.OpenCanSize);
                            writer.Write(Convert.ToInt32(sign.OpenCanSigned));
                            writer.Write(Convert.ToInt32(sign.OpenCanOrder));
                            writer.Write(sign.OpenCanMask);
                            writer.Write(sign.OpenCanOffset);
                            writer.Write(sign.PosMode);
                            writer.Write(sign.OpenCanPos);
                            writer.Write(sign.FreqAcq);
                            writer.Write(sign.Arrondi);
                            writer.Write(sign.FiltreFC);
                            // This ends the row record. The field order from Name down to
                            // DataSource is the record layout, and a reader must follow the same
                            // sequence.
                            writer.Write(sign.DataSource);
                        }
                    }

                    writer.Close();
                }
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapRTCMDataTableViewModel].ExportBinary() : " + e.Message);
            }
        }


    }
}
