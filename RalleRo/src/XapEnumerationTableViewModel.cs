/*
 * Holds the enumeration table as an observable list of rows for data binding, saves it to XML and
 * loads it back, and writes it out as a fixed-layout binary file. The XML save and load handle the
 * whole collection in one step. Loading replaces the collection instance and raises
 * PropertyChanged, so bound views switch to the new rows. The binary export writes a 4-byte
 * identification integer, a 16-byte origin block and the row count, then ten value/text pairs for
 * each row, with each text in a 16-byte zero-padded block. Every method catches its exceptions and
 * logs them through XapLogger.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace RalleRo
{
    public class XapEnumerationTableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<XapEnumerationVals> ListeEnumerationTable { get; set; } = new ObservableCollection<XapEnumerationVals>();

        /// <summary>
        /// Returns true only when the XML file was written, replacing any existing file. A null or
        /// empty path returns false without touching the disk, and any I/O or serialization
        /// exception is logged and also returns false.
        /// </summary>
        public bool SerializeEnumerationTable(string filePathParam)
        {
            try
            {
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                using StreamWriter writer = new StreamWriter(filePathParam, false);
                // The serialized type must match the one LoadEnumerationTable deserializes, or
                // files written here cannot be read back.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<XapEnumerationVals>));
                serializer.Serialize(writer, ListeEnumerationTable);
                writer.Close();
                return true;
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapEnumerationTableViewModel].SerializeEnumerationTable() : " + except.Message);
                return false;
            }
        }

        /// <summary>
        /// A missing file returns silently and leaves the table as it is; File.Exists also returns
        /// false for a null path. A malformed file throws inside Deserialize, and because the
        /// assignment then never runs, the current table is kept and only the log shows the
        /// failure.
        /// </summary>
        public void LoadEnumerationTable(string filePathParam)
        {
            try
            {
                if (File.Exists(filePathParam) == false) return;

                using StreamReader reader = new StreamReader(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<XapEnumerationVals>));
                // The property gets a new collection instance and says so to bound views; anything
                // holding the previous reference keeps the old rows.
                ListeEnumerationTable = (ObservableCollection<XapEnumerationVals>)serializer.Deserialize(reader);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeEnumerationTable)));
                reader.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapEnumerationTableViewModel].LoadEnumerationTable() : " + except.Message);
            }
        }

        /// <summary>
        /// Writes to the given path with ".bin" appended, so "table" becomes "table.bin", and
        /// FileMode.Create truncates any existing file. Returns false for a null or empty path or
        /// on any exception; an exception partway through leaves the bytes written so far in the
        /// file.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            // Scratch buffers give every text a fixed 16-byte slot. Each buffer is zeroed after
            // use so that a short string never carries trailing bytes from a longer one written
            // before it.
            byte[] stringByteArray = new byte[16];
            byte[] byteArray = new byte[16];

            try
            {
                if (filePathParam == null) return false;
                if (filePathParam.Equals("")) return false;

                using (FileStream fs = File.Open(filePathParam + ".bin", FileMode.Create))
                {
                    BinaryWriter writer = new BinaryWriter(fs, System.Text.Encoding.UTF8);

                    //  Header for files format identification
                    writer.Write(0x00504158);

                    //  Header to specify export origin
                    System.Text.UTF8Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(byteArray, 0);
                    // Writing a byte array adds no length prefix, so the origin header is exactly
                    // 16 bytes. An origin text longer than 16 UTF-8 bytes makes CopyTo throw, and
                    // the export returns false.
                    writer.Write(byteArray);
                    Array.Clear(byteArray, 0, byteArray.Length);

                    // The row count goes first as a 4-byte integer so that a reader knows how many
                    // records follow; an empty table produces just the headers and a zero count.
                    writer.Write(ListeEnumerationTable.Count);
                    foreach (var sign in ListeEnumerationTable)
                    {
                        writer.Write(sign.Value1);
                        // For example, "ON" fills bytes 0 and 1 and leaves 14 zero bytes. A text
                        // longer than 16 UTF-8 bytes makes CopyTo throw ArgumentException, and a
                        // null text also throws; either way the export stops and returns false.
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text1).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value2);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text2).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value3);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text3).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value4);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text4).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value5);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text5).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value6);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text6).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value7);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text7).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value8);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text8).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value9);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text9).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);

                        writer.Write(sign.Value10);
                        System.Text.UTF8Encoding.UTF8.GetBytes(sign.Text10).CopyTo(stringByteArray, 0);
                        writer.Write(stringByteArray);
                        Array.Clear(stringByteArray, 0, stringByteArray.Length);
                    }

                    writer.Close();
                }
                return (true);
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapEnumerationTableViewModel].ExportBinary() : " + e.Message);
                return (false);
            }
        }
    }
}
