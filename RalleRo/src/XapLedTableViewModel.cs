/*
 * Holds three observable tables (LED rows, button rows that reuse the LED row type, and LED
 * activation rows), saves them as three sibling XML files, loads them back, and writes all three
 * into one binary file. The sibling file names come from cutting the given path at its first
 * ".xml" and appending "_b.xml" and "_Led_Act.xml", so save and load need a path that contains
 * ".xml". Loading replaces each collection instance and raises PropertyChanged for it. Every
 * method catches its exceptions and logs them through XapLogger, and only ExportBinary reports
 * success to its caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace RalleRo
{
    public class XapLedTableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<XapLedVals> ListeLedTable { get; set; } = new ObservableCollection<XapLedVals>();
        /// <summary>
        /// Buttons share XapLedVals with the LEDs, but the binary export writes only a subset of
        /// its fields for them.
        /// </summary>
        public ObservableCollection<XapLedVals> ListeButtonTable { get; set; } = new ObservableCollection<XapLedVals>();
        public ObservableCollection<XapLedActivationParam> ListeLedActivationTable { get; set; } = new ObservableCollection<XapLedActivationParam>();
        //**********************/ LED /*************************/
        //	Serialiser dans un fichier XML
        public void SerializeLedTable(string filePathParam)
        {
            try
            {
                if (filePathParam == null) return;
                if (filePathParam.Equals("")) return;

                using StreamWriter ledTableWriter = new StreamWriter(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<XapLedVals>));
                serializer.Serialize(ledTableWriter, ListeLedTable);
                ledTableWriter.Close();

                // For example, "C:\cfg\led.xml" gives "C:\cfg\led", then "C:\cfg\led_b.xml" and
                // "C:\cfg\led_Led_Act.xml". A path without ".xml" makes IndexOf return -1 and
                // Substring throw, after the LED file has already been written.
                String temp = filePathParam.Substring(0, filePathParam.IndexOf(".xml"));
                using StreamWriter btnTableWriter = new StreamWriter(temp + "_b.xml", false);
                XmlSerializer serializerBtn = new XmlSerializer(typeof(ObservableCollection<XapLedVals>));
                serializerBtn.Serialize(btnTableWriter, ListeButtonTable);
                btnTableWriter.Close();

                using StreamWriter ledActTableWriter = new StreamWriter(temp + "_Led_Act.xml", false);
                XmlSerializer serializerLedAct = new XmlSerializer(typeof(ObservableCollection<XapLedActivationParam>));
                serializerLedAct.Serialize(ledActTableWriter, ListeLedActivationTable);
                ledActTableWriter.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapLedTableViewModel].SerializeLedTable() : " + except.Message);
            }
        }

        /// <summary>
        /// A missing LED file returns silently. The button file is opened without an existence
        /// check, so if it is missing the exception is logged after ListeLedTable has already been
        /// replaced. The activation file is optional.
        /// </summary>
        public void LoadLedTable(string filePathParam)
        {
            try
            {
                if (File.Exists(filePathParam) == false) return;

                using StreamReader ledTableReader = new StreamReader(filePathParam, false);
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<XapLedVals>));
                ListeLedTable = (ObservableCollection<XapLedVals>)serializer.Deserialize(ledTableReader);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeLedTable)));
                ledTableReader.Close();

                // Uses the same ".xml" cut as SerializeLedTable, so the sibling names resolve to
                // the files that method wrote.
                String temp = filePathParam.Substring(0, filePathParam.IndexOf(".xml"));
                using StreamReader btnTableReader = new StreamReader(temp + "_b.xml", false);
                XmlSerializer serializerB = new XmlSerializer(typeof(ObservableCollection<XapLedVals>));
                ListeButtonTable = (ObservableCollection<XapLedVals>)serializerB.Deserialize(btnTableReader);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeButtonTable)));
                btnTableReader.Close();

                // Without an activation file, the existing collection is emptied in place instead
                // of being replaced. No PropertyChanged is raised for this case, and bound views
                // see the change only through the collection's own change events.
                if (File.Exists(temp + "_Led_Act.xml") == false)
                {
                    ListeLedActivationTable.Clear();
                    return;
                }
                using StreamReader ledActTableReader = new StreamReader(temp + "_Led_Act.xml", false);
                XmlSerializer serializerLA = new XmlSerializer(typeof(ObservableCollection<XapLedActivationParam>));
                ListeLedActivationTable = (ObservableCollection<XapLedActivationParam>)serializerLA.Deserialize(ledActTableReader);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListeLedActivationTable)));
                ledActTableReader.Close();
            }
            catch (Exception except)
            {
                XapLogger.Log("[XapLedTableViewModel].LoadLedTable() : " + except.Message);
            }
        }

        /// <summary>
        /// Writes to the path with ".bin" appended and truncates any existing file. After the
        /// 4-byte identifier and the 16-byte origin block come three count-prefixed sections in the
        /// order LEDs, activations, buttons, which differs from the order of the properties.
        /// Returns false for a null or empty path or on any exception.
        /// </summary>
        public bool ExportBinary(string filePathParam)
        {
            byte[] stringByteArray = new byte[16];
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
                    System.Text.UTF8Encoding.UTF8.GetBytes(XapPath.XAP_EXPORT).CopyTo(stringByteArray, 0);
                    writer.Write(stringByteArray);
                    Array.Clear(stringByteArray, 0, stringByteArray.Length);

                    //  Configuration des LEDs
                    writer.Write(ListeLedTable.Count);
                    foreach (var sign in ListeLedTable)
                    {
                        // The field order in this loop is the LED record layout of the file, and
                        // any reader has to consume the fields in exactly this sequence.
                        writer.Write(sign.Type);
                        writer.Write(sign.BindingData);
                        writer.Write(sign.BindingDiag);
                        writer.Write(sign.BindingMsg);
                        writer.Write(sign.Trigger1);
                        writer.Write(sign.Trigger2);
                        writer.Write(sign.ColorT0);
                        writer.Write(sign.ColorT1);
                        writer.Write(sign.ColorT2);
                        writer.Write(sign.BlinkPeriod);
                        writer.Write(sign.BlinkTreshold);
                        // Priority and ActParam are narrowed to 2-byte UInt16 values.
                        // Convert.ToUInt16 throws OverflowException for a negative number or one
                        // above 65535, which ends the export with false.
                        writer.Write(Convert.ToUInt16(sign.Priority));
                        writer.Write(Convert.ToUInt16(sign.ActParam));
                    }

                    //  Configuration des activations de LEDs
                    writer.Write(ListeLedActivationTable.Count);
                    foreach (var sign in ListeLedActivationTable)
                    {
                        // Convert.ToByte throws OverflowException for a numeric value outside 0 to
                        // 255, which aborts the export partway through the file.
                        writer.Write(Convert.ToByte(sign.Led1));
                        writer.Write(Convert.ToByte(sign.Led2));
                        writer.Write(Convert.ToByte(sign.Led3));
                        writer.Write(Convert.ToByte(sign.Led4));
                        writer.Write(Convert.ToByte(sign.Led5));
                        writer.Write(Convert.ToByte(sign.Led6));
                        writer.Write(Convert.ToByte(sign.Led7));
                        writer.Write(Convert.ToByte(sign.Led8));
                        writer.Write(Convert.ToByte(sign.Led9));
                        writer.Write(Convert.ToByte(sign.Led10));
                        writer.Write(Convert.ToByte(sign.Led11));
                        writer.Write(Convert.ToByte(sign.Led12));
                        writer.Write(Convert.ToByte(sign.Led13));
                        writer.Write(Convert.ToByte(sign.Led14));
                        writer.Write(Convert.ToByte(sign.Led15));
                        writer.Write(Convert.ToByte(sign.Led16));
                    }

                    //  Configuration des boutons
                    writer.Write(ListeButtonTable.Count);
                    foreach (var sign in ListeButtonTable)
                    {
                        // The button record leaves out BindingMsg, Priority and ActParam, so it is
                        // shorter than the LED record even though both use XapLedVals.
                        writer.Write(sign.Type);
                        writer.Write(sign.BindingData);
                        writer.Write(sign.BindingDiag);
                        writer.Write(sign.Trigger1);
                        writer.Write(sign.Trigger2);
                        writer.Write(sign.ColorT0);
                        writer.Write(sign.ColorT1);
                        writer.Write(sign.ColorT2);
                        writer.Write(sign.BlinkPeriod);
                        writer.Write(sign.BlinkTreshold);
                    }

                    writer.Close();
                }
                return (true);
            }
            catch (Exception e)
            {
                XapLogger.Log("[XapLedTableViewModel].ExportBinary() : " + e.Message);
                return (false);
            }
        }
    }
}
