/*
 * Holds a list of circuit definitions for GPS lap timing, saves and reloads it as XML, and exports
 * it to fixed-layout binary files. SerializeCircuitConfiguration and LoadCircuitConfiguration
 * round-trip only the CircuitConfig collection through XmlSerializer, and they log errors rather
 * than throw them. ExportBinary can write every circuit to "ListLapConfig.bin" and the circuit
 * chosen by CurrentCircuit to "LapConfig.bin". When given a lap index, it writes only that circuit
 * to "LapConfig.bin". Records share one field order, so the list file is a header, a count and
 * then records laid out like the single-lap file's record.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Text;
using System.Collections.ObjectModel;

namespace RalleRo
{
    /// <summary>
    /// ViewModel dedicated to GPS Lap configuration
    /// </summary>
    public class XapConfigGPSLapViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CurrentCircuit is the index into CircuitConfig that the default export uses. The
        /// serialize method here writes only CircuitConfig, so this attribute is not saved by it.
        /// </summary>
        [XmlAttribute]
        public int CurrentCircuit { get; set; }

        /// <summary>
        /// This is a public field. LoadCircuitConfiguration swaps in a new collection instance, so
        /// code holding the old instance keeps the old contents.
        /// </summary>
        public ObservableCollection<XapCircuit> CircuitConfig = new ObservableCollection<XapCircuit>();

        public  void SerializeCircuitConfiguration(string filePathParam)
        {
            // A null collection returns before the try, so nothing is written and nothing is
            // logged.
            if (CircuitConfig == null)
                return;
            try
            {
                // A null or empty path returns silently and leaves any existing file untouched.
                if (filePathParam == null)
                    return;
                if (filePathParam.Equals(""))
                    return;

                using StreamWriter fileVariable = new StreamWriter(filePathParam, false);
                // The StreamWriter was opened with append set to false, so an existing file is
                // overwritten and the whole collection becomes one XML document.
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapCircuit>));
                xmlSerialize.Serialize(fileVariable, CircuitConfig);
                fileVariable.Close();
            }
            catch (Exception e)
            {
                // Failures such as an unwritable path are logged and swallowed, and the caller
                // gets no result value.
                XapLogger.Log("[XapConfigGPSLapViewModel].SerializeCircuitConfiguration() : " + e.Message);
            }
        }

        public void LoadCircuitConfiguration(string filePathParam)
        {
            try
            {
                // File.Exists returns false for a null, empty or missing path, so all three leave
                // the current CircuitConfig as it was.
                if (!File.Exists(filePathParam))
                    return;

                using StreamReader fileVariable = new StreamReader(filePathParam, false);
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(ObservableCollection<XapCircuit>));
                // Malformed XML throws before this assignment, so the old collection stays. On
                // success the loaded collection replaces it entirely.
                CircuitConfig = (ObservableCollection<XapCircuit>)xmlSerialize.Deserialize(fileVariable);
                fileVariable.Close();

            }
            catch (Exception e)
            {
                XapLogger.Log("[XapConfigGPSLapViewModel].LoadCircuitConfiguration() : " + e.Message);
            }
        }

        /// <summary>
        /// A lapToExport below zero, as with the default -1, selects the full export. Any other
        /// value is used directly as an index into CircuitConfig.
        /// </summary>
        public void ExportBinary(string filePathParam, int lapToExport = -1)
        {
            // Used to convert name string to bytes.
            byte[] byteArray = new byte[32];

            try
            {
                if (filePathParam == null)
                    return;
                if (filePathParam.Equals(""))
                    return;

                // Both branches write the same record layout. They differ only in which files are
                // produced and which circuit fills LapConfig.bin.
                if (lapToExport < 0)//Default case when exporting config
                {
                    //Write list config
                    using (FileStream writer = File.Open(filePathParam + "ListLapConfig.bin", FileMode.Create))
                    {
                        // Each file name is appended directly to filePathParam, so the path acts
                        // as a prefix. For example, "out/" gives "out/ListLapConfig.bin" and
                        // "out/LapConfig.bin".
                        BinaryWriter binWr = new BinaryWriter(writer, Encoding.UTF8);
                        // The same fixed 32-bit header value starts every binary file written in
                        // this document, ahead of any data.
                        binWr.Write(5259608);
                        // The circuit count follows the header so a reader knows how many records
                        // come next. An empty collection writes 0 and no records.
                        binWr.Write(CircuitConfig.Count);

                        foreach (XapCircuit circuit in CircuitConfig)
                        {
                            // The UTF-8 name is copied into the 32-byte buffer, and the rest stays
                            // zero, so a five-byte name is followed by 27 zero bytes. A name over
                            // 32 bytes makes CopyTo throw, and a null name makes GetBytes throw,
                            // both ending the export in the catch.
                            Encoding.UTF8.GetBytes(circuit.Name).CopyTo(byteArray, 0);
                            binWr.Write(byteArray);
                            // Clearing after each write stops a shorter next name from carrying
                            // the tail bytes of the previous one.
                            Array.Clear(byteArray, 0, byteArray.Length);

                            // Convert.ToInt32(true) is 1, written as a four-byte int in the slot
                            // where each intermediate line writes its IsValid flag. This means the
                            // start line is always marked valid.
                            binWr.Write(Convert.ToInt32(true));//Dummy byte for DAM firmware version compliance
                            binWr.Write(circuit.StartLine.startPointLat);
                            binWr.Write(circuit.StartLine.startPointLong);
                            binWr.Write(circuit.StartLine.headPointLat);
                            binWr.Write(circuit.StartLine.headPointLong);

                            // Each intermediate line writes its IsValid flag as a four-byte 0 or
                            // 1, followed by its four coordinates. The coordinates are written
                            // even when the flag is 0.
                            binWr.Write(Convert.ToInt32(circuit.Inter1.IsValid));
                            binWr.Write(circuit.Inter1.startPointLat);
                            binWr.Write(circuit.Inter1.startPointLong);
                            binWr.Write(circuit.Inter1.headPointLat);
                            binWr.Write(circuit.Inter1.headPointLong);

                            binWr.Write(Convert.ToInt32(circuit.Inter2.IsValid));
                            binWr.Write(circuit.Inter2.startPointLat);
                            binWr.Write(circuit.Inter2.startPointLong);
                            binWr.Write(circuit.Inter2.headPointLat);
                            binWr.Write(circuit.Inter2.headPointLong);

                            binWr.Write(Convert.ToInt32(circuit.Inter3.IsValid));
                            binWr.Write(circuit.Inter3.startPointLat);
                            binWr.Write(circuit.Inter3.startPointLong);
                            binWr.Write(circuit.Inter3.headPointLat);
                            binWr.Write(circuit.Inter3.headPointLong);

                            binWr.Write(Convert.ToInt32(circuit.Inter4.IsValid));
                            binWr.Write(circuit.Inter4.startPointLat);
                            binWr.Write(circuit.Inter4.startPointLong);
                            binWr.Write(circuit.Inter4.headPointLat);
                            binWr.Write(circuit.Inter4.headPointLong);
                            // Minutes and seconds are combined into milliseconds, so 1 min 25 s
                            // gives 60000 + 25000 = 85000. The maximum bound on the next line uses
                            // the same formula.
                            binWr.Write(circuit.LapTimeMinMn * 60 * 1000 + circuit.LapTimeMinSec * 1000);
                            binWr.Write(circuit.LapTimeMaxMn * 60 * 1000 + circuit.LapTimeMaxSec * 1000);

                            // The delimiter is stored as a single byte, and Convert.ToByte throws
                            // OverflowException for a numeric value outside 0 to 255.
                            binWr.Write(Convert.ToByte(circuit.GPSLapDelimiter));
                        }

                        // Closing the BinaryWriter also closes the underlying FileStream before
                        // the using block disposes it.
                        binWr.Close();
                    }

                    //Write current selected lap
                    using (FileStream writer = File.Open(filePathParam + "LapConfig.bin", FileMode.Create))
                    {
                        BinaryWriter binWr = new BinaryWriter(writer, Encoding.UTF8);
                        binWr.Write(5259608);

                        // The circuit is chosen by CurrentCircuit. If that index is out of range,
                        // including on an empty CircuitConfig, the throw comes after
                        // ListLapConfig.bin is complete, and LapConfig.bin is left incomplete.
                        Encoding.UTF8.GetBytes(CircuitConfig[this.CurrentCircuit].Name).CopyTo(byteArray, 0);
                        binWr.Write(byteArray);
                        Array.Clear(byteArray, 0, byteArray.Length);

                        binWr.Write(Convert.ToInt32(true));//Dummy byte for compliance
                        binWr.Write(CircuitConfig[this.CurrentCircuit].StartLine.startPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].StartLine.startPointLong);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].StartLine.headPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].StartLine.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[this.CurrentCircuit].Inter1.IsValid));
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter1.startPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter1.startPointLong);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter1.headPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter1.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[this.CurrentCircuit].Inter2.IsValid));
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter2.startPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter2.startPointLong);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter2.headPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter2.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[this.CurrentCircuit].Inter3.IsValid));
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter3.startPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter3.startPointLong);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter3.headPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter3.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[this.CurrentCircuit].Inter4.IsValid));
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter4.startPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter4.startPointLong);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter4.headPointLat);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].Inter4.headPointLong);
                        // This is the same millisecond conversion as in the list loop.
                        binWr.Write(CircuitConfig[this.CurrentCircuit].LapTimeMinMn * 60 * 1000 + CircuitConfig[this.CurrentCircuit].LapTimeMinSec * 1000);
                        binWr.Write(CircuitConfig[this.CurrentCircuit].LapTimeMaxMn * 60 * 1000 + CircuitConfig[this.CurrentCircuit].LapTimeMaxSec * 1000);

                        binWr.Write(Convert.ToByte(CircuitConfig[this.CurrentCircuit].GPSLapDelimiter));

                        binWr.Close();
                    }
                }
                else//Lap to export has been set
                {
                    //Write current selected lap
                    using (FileStream writer = File.Open(filePathParam + "LapConfig.bin", FileMode.Create))
                    {
                        BinaryWriter binWr = new BinaryWriter(writer, Encoding.UTF8);
                        binWr.Write(5259608);

                        // A lapToExport past the last index throws ArgumentOutOfRangeException
                        // here, and the catch below handles it. By then LapConfig.bin has been
                        // created and is incomplete. No list file is written in this branch.
                        Encoding.UTF8.GetBytes(CircuitConfig[lapToExport].Name).CopyTo(byteArray, 0);
                        binWr.Write(byteArray);
                        Array.Clear(byteArray, 0, byteArray.Length);

                        binWr.Write(Convert.ToInt32(true));//Dummy byte for compliance
                        binWr.Write(CircuitConfig[lapToExport].StartLine.startPointLat);
                        binWr.Write(CircuitConfig[lapToExport].StartLine.startPointLong);
                        binWr.Write(CircuitConfig[lapToExport].StartLine.headPointLat);
                        binWr.Write(CircuitConfig[lapToExport].StartLine.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[lapToExport].Inter1.IsValid));
                        binWr.Write(CircuitConfig[lapToExport].Inter1.startPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter1.startPointLong);
                        binWr.Write(CircuitConfig[lapToExport].Inter1.headPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter1.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[lapToExport].Inter2.IsValid));
                        binWr.Write(CircuitConfig[lapToExport].Inter2.startPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter2.startPointLong);
                        binWr.Write(CircuitConfig[lapToExport].Inter2.headPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter2.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[lapToExport].Inter3.IsValid));
                        binWr.Write(CircuitConfig[lapToExport].Inter3.startPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter3.startPointLong);
                        binWr.Write(CircuitConfig[lapToExport].Inter3.headPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter3.headPointLong);

                        binWr.Write(Convert.ToInt32(CircuitConfig[lapToExport].Inter4.IsValid));
                        binWr.Write(CircuitConfig[lapToExport].Inter4.startPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter4.startPointLong);
                        binWr.Write(CircuitConfig[lapToExport].Inter4.headPointLat);
                        binWr.Write(CircuitConfig[lapToExport].Inter4.headPointLong);
                        binWr.Write(CircuitConfig[lapToExport].LapTimeMinMn * 60 * 1000 + CircuitConfig[lapToExport].LapTimeMinSec * 1000);
                        binWr.Write(CircuitConfig[lapToExport].LapTimeMaxMn * 60 * 1000 + CircuitConfig[lapToExport].LapTimeMaxSec * 1000);

                        binWr.Write(Convert.ToByte(CircuitConfig[lapToExport].GPSLapDelimiter));

                        binWr.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in the export is logged and the log is flushed at once. The method
                // returns nothing, so the log is the only record of the failure.
                XapLogger.Log("[XapConfigGPSLapViewModel].ExportBinary() : " + e.Message);
                XapLogger.Flush();
            }
        }

    }
}
