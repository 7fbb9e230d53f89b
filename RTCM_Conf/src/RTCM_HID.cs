/*
 * Talks to one USB HID device, identified by a fixed vendor and product ID, through the GenericHid
 * library. It locates and opens the device, then exchanges 129-byte control-transfer reports: byte
 * 0 is report ID 0, byte 1 a command code and the later bytes that command's payload. Most
 * commands first call FindTheHid when no handle is held, so the first call after startup, or after
 * a failed status read, reopens the device by itself. Request/reply commands send an output
 * report, wait, then fetch an input report and accept it only when byte 1 echoes the command;
 * reset and force-output send without reading any reply. Whole-configuration upload and download
 * are built from the 32-byte page commands and move a WPF progress bar, while the shared LastCMD
 * field lets the status reads skip re-sending a request that is still current.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using GenericHid;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RTCM_Conf
{
    public class RTCM_HID
    {
        /// <summary>
        /// These IDs are used twice: formatted as hex into the WMI hardware ID in Init, and
        /// compared against the attributes read from each opened HID interface in FindTheHid.
        /// </summary>
        const int _myVendorId = 0xC251;
        const int _myProductId = 0x4850;
        const int HidReportId = 0;
        /// <summary>
        /// Payload length of one report; every report buffer is bufferSize + 1 bytes, so byte 0 can
        /// carry the report ID in front of 128 data bytes.
        /// </summary>
        const int bufferSize = 128;
       
        GenericHid.Hid _myHid;
        bool _deviceDetected;
        bool _deviceHandleObtained;

        readonly GenericHid.Debugging _myDebugging = new GenericHid.Debugging();
        readonly GenericHid.DeviceManagement _myDeviceManagement = new DeviceManagement();
        /// <summary>
        /// Command most recently sent. GetStatus and GetStatusCurrents compare against it to decide
        /// whether their request must be sent again, and every other command overwrites it.
        /// </summary>
        CommandesHID LastCMD;

        /// <summary>
        /// Handle to the notification for device arrival/removal.
        /// </summary>
        IntPtr _deviceNotificationHandle;
        /// <summary>
        /// Stream over the read/write handle, created only when the device reports a non-zero input
        /// report length; CloseCommunications closes it before any new search.
        /// </summary>
        FileStream _deviceData;
        /// <summary>
        /// Handle used by every transfer; FindTheHid replaces it with a handle opened for writing
        /// once the matching device is found.
        /// </summary>
        SafeFileHandle _hidHandle;
        string _hidUsage;

        /// <summary>
        /// ManagementEventWatcher object that watches for USB device arrivals.
        /// </summary>
        private ManagementEventWatcher _deviceArrivedWatcher;
        /// <summary>
        /// ManagementEventWatcher object that watches for USB device removals.
        /// </summary>
        private ManagementEventWatcher _deviceRemovedWatcher;

        bool _periodicTransfersRequested = false;
        ReportReadOrWritten _readOrWritten;
        ReportTypes _reportType;
        SendOrGet _sendOrGet;
        bool _transferInProgress = false;
        TransferTypes _transferType;

        /// <summary>
        /// Number of leading 32-byte EEPROM pages that SendConfigToRTCM leaves untouched, so the
        /// first 4 × 32 = 128 bytes of an image are never uploaded.
        /// </summary>
        const int reserved_pages = 4;

        private enum ReportReadOrWritten
        {
            Read = 0,
            Written = 1
        }

        private enum ReportTypes
        {
            Input = 0,
            Output = 1,
            Feature = 2
        }

        private enum SendOrGet
        {
            // Used to indicate that a transfer is requested in a send/receive dialog 
            // rather than established by inputting data in a text box.
            Send = 0,
            Get = 1
        }

        private enum TransferTypes
        {
            //  For transferring Feature and Output reports via control transfers.
            Control = 0,
            //  For transferring Input reports via interrupt or control transfers.
            //  To access an interrupt transfer endpoint, 
            //  applications must first set up and enable the corresponding pipe.
            Interrupt = 1
        }

        /// <summary>
        ///  Device properties.
        ///  The names are valid Win32_PnPEntity properties
        ///  (see the WMI SDK for more information).
        /// </summary>
        enum WmiDeviceProperties
        {
            Name,
            Caption,
            Description,
            Manufacturer,
            PNPDeviceID,
            DeviceID,
            ClassGUID
        }


        public RTCM_HID()
        {
            _myHid = new Hid();
     
        }


        /// <summary>
        /// Handshake: sends CMD_CONNECT and returns true only when the send and the read both
        /// succeed and the reply echoes the command followed by the characters 'X', 'A', 'P' in
        /// bytes 2 to 4.
        /// </summary>
        public bool Connect()
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    // Opening the device on demand lets Connect be the first call made, with or
                    // without a prior Init.
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    // Zero-filled 129-byte buffer; only the command byte is set, so the rest of
                    // the payload goes out as zeros.
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];
                   
                    OutputReportBuffer[0] = 0; // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_CONNECT;

                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    LastCMD = CommandesHID.CMD_CONNECT;

                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    // The send result is ANDed in after the read, so a failed send still fails the
                    // handshake even when a reply comes back.
                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer) && ret;
                    if (ret && (InputReportBuffer[1] == (byte)CommandesHID.CMD_CONNECT) && (InputReportBuffer[2] == 'X') && (InputReportBuffer[3] == 'A') && (InputReportBuffer[4] == 'P'))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Connect", ex);
                return false;
            }
        }


        /// <summary>
        /// Writes one EEPROM byte: the 16-bit address goes out little-endian in bytes 2 and 3 and
        /// the value in byte 4, followed by a 100 ms pause before the acknowledgement is read.
        /// </summary>
        public bool SendEEPROM1(UInt16 address, byte data)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                    OutputReportBuffer[0] = 0; // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_EEPROM_WRITE;
                    // Example: address 0x0123 gives byte 2 = 0x23 and byte 3 = 0x01.
                    OutputReportBuffer[2] = (byte)(address & 0xFF);
                    OutputReportBuffer[3] = (byte)(address >> 8);
                    OutputReportBuffer[4] = data;

                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    LastCMD = CommandesHID.CMD_EEPROM_WRITE;

                    // eeprom write time
                    System.Threading.Thread.Sleep(100);
                    
                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer) && ret;
                    // Byte 1 echoes the command and byte 2 equal to 1 is taken as success; a failed
                    // send fails the write whatever the reply says.
                    if (ret && (InputReportBuffer[1] == (byte)CommandesHID.CMD_EEPROM_WRITE) && (InputReportBuffer[2] == 1))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Send EEPROM 1", ex);
                return false;
            }
        }


        /// <summary>
        /// Writes one 32-byte EEPROM page: byte 2 holds the page number and bytes 3 to 34 the data.
        /// The device must echo the command with byte 2 set to 1 for the write to count.
        /// </summary>
        public bool SendEEPROM32(byte page, byte[] data)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                    OutputReportBuffer[0] = 0; // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_EEPROM_WRITE_PAGE;
                    OutputReportBuffer[2] = page;

                    // data must hold at least 32 bytes; a shorter array throws here, and the catch
                    // below turns that into a message box and false before anything is sent.
                    for (byte idx = 0; idx < 32; idx++)
                    {
                        OutputReportBuffer[3 + idx] = data[idx];
                    }

                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    // Recorded even when the send failed, which makes the next status read re-send
                    // its own request.
                    LastCMD = CommandesHID.CMD_EEPROM_WRITE_PAGE;

                    // eeprom write time
                    System.Threading.Thread.Sleep(100);
                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer) && ret;
                    if (ret && (InputReportBuffer[1] == (byte)CommandesHID.CMD_EEPROM_WRITE_PAGE) && (InputReportBuffer[2] == 1))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Send EEPROM 32", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads one 32-byte EEPROM page by sending its page number, waiting 100 ms, then copying
        /// bytes 3 to 34 of the reply into data. On any failure data is left unchanged and false is
        /// returned.
        /// </summary>
        public bool GetEEPROM32(byte page, ref byte[] data)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                    OutputReportBuffer[0] = 0; // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_EEPROM_READ_PAGE;
                    // Page numbers are one byte, so this command reaches pages 0 to 255.
                    OutputReportBuffer[2] = page;

                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    LastCMD = CommandesHID.CMD_EEPROM_READ_PAGE;

                    // eeprom read time
                    System.Threading.Thread.Sleep(100);
                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer) && ret;
                    if (ret && (InputReportBuffer[1] == (byte)CommandesHID.CMD_EEPROM_READ_PAGE) && (InputReportBuffer[2] == 1))
                    {

                        // Only the first 32 entries of data are written, so the caller's array
                        // must hold at least 32 bytes.
                        for (byte idx = 0; idx < 32; idx++)
                        {
                            data[idx] = InputReportBuffer[idx + 3];
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Get EEPROM 32", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads a single byte through GetEEPROM32. Example: address 70 fetches page 70 / 32 = 2
        /// and returns its entry 70 % 32 = 6.
        /// </summary>
        public bool GetEEPROM1(UInt16 address, ref byte data)
        {
            // The byte is read with the 32-byte page that holds it.
            byte[] page = new byte[32];
            // When the page read fails, page stays all zeros, so data is set to 0 while false is
            // returned.
            bool ret = GetEEPROM32((byte)(address / 32), ref page);
            data = page[address % 32];
            return ret;
        }

        /// <summary>
        /// Fetches the status report and copies its 126 payload bytes (reply bytes 2 to 127) into
        /// data, which must hold at least 126 bytes.
        /// </summary>
        public bool GetStatus(ref byte[] data)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    // When the previous command was already CMD_STATUS, the request is not sent
                    // again and only a new input report is read, so polling costs one transfer per
                    // call.
                    if (LastCMD != CommandesHID.CMD_STATUS)
                    {
                        byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                        OutputReportBuffer[0] = 0; // Report ID 0
                        OutputReportBuffer[1] = (byte)CommandesHID.CMD_STATUS;

                        _transferInProgress = true;
                        // Enable write
                        ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                        _transferInProgress = false;
                        // wait a little bit
                        System.Threading.Thread.Sleep(10);
                    }

                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    // Unlike the other commands, this result is not combined with the send result;
                    // only the read decides.
                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer);
                    // A failed read drops the device flag and moves LastCMD off CMD_STATUS, so the
                    // next call searches for the device again and re-sends the status request.
                    if (ret == false)
                    {
                        _deviceHandleObtained = false;
                        LastCMD = CommandesHID.CMD_CONNECT;
                    }

                    if ((ret == true) && (InputReportBuffer[1] == (byte)CommandesHID.CMD_STATUS))
                    {
                        // Reply byte 0 is the report ID and byte 1 the echoed command, so the copy
                        // starts at byte 2 and stops at the last byte of the 129-byte buffer.
                        for(int idx =0; idx < 126; idx ++)
                        {
                            data[idx] = InputReportBuffer[idx + 2];
                        }
                        LastCMD = CommandesHID.CMD_STATUS;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Get Status", ex);
                return false;
            }
        }
        /// <summary>
        /// Same request-caching and failure handling as GetStatus, but for the currents report.
        /// </summary>
        public bool GetStatusCurrents(ref byte[] data)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    // Skipping the send relies on LastCMD still being CMD_STATUS_CURRENTS from the
                    // previous successful call; any other command in between forces a new request.
                    if (LastCMD != CommandesHID.CMD_STATUS_CURRENTS)
                    {
                        byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                        OutputReportBuffer[0] = 0; // Report ID 0
                        OutputReportBuffer[1] = (byte)CommandesHID.CMD_STATUS_CURRENTS;

                        _transferInProgress = true;
                        // Enable write
                        ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                        _transferInProgress = false;
                        // wait a little bit
                        System.Threading.Thread.Sleep(10);
                    }

                    // read back the answer
                    byte[] InputReportBuffer = new Byte[bufferSize + 1];

                    ret = _myHid.GetInputReportViaControlTransfer(_hidHandle, ref InputReportBuffer);
                    if (ret == false)
                    {
                        _deviceHandleObtained = false;
                        LastCMD = CommandesHID.CMD_CONNECT;
                    }

                    if ((ret == true) && (InputReportBuffer[1] == (byte)CommandesHID.CMD_STATUS_CURRENTS))
                    {
                        // Copies reply bytes 0 to 57 as they stand, including the report ID in
                        // entry 0 and the echoed command in entry 1, so payload data starts at
                        // entry 2 of the caller's array.
                        for (int idx = 0; idx < 58; idx++)
                        {
                            data[idx] = InputReportBuffer[idx];
                        }
                        LastCMD = CommandesHID.CMD_STATUS_CURRENTS;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Get Status Currents", ex);
                return false;
            }
        }

        //  If a device is attached, calls functions to retrieve information about the device
        //  and its capabilities and communicate with the device.

        public bool Init()
        {
            try
            {
                // Builds the PnP ID prefix with four-digit upper-case hex, giving
                // "USB\VID_C251&PID_4850" for the constants above.
                String HardwareId = "USB\\VID_" + _myVendorId.ToString("X4") + "&PID_" + _myProductId.ToString("X4");
                _deviceDetected = false;

                using ManagementObjectSearcher search = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
                using ManagementObjectCollection devices = search.Get();

                foreach (ManagementObject device in devices)
                {
                    // Every Win32_PnPEntity is scanned and each one is disposed as it goes; a
                    // match only sets the flag and the loop carries on to the end.
                    if (device["PNPDeviceID"].ToString().Contains(HardwareId))
                    {
                        _deviceDetected = true;
                    }
                    device.Dispose();
                }

                if (_deviceDetected)
                {
                        // The result is not assigned here, but FindTheHid sets
                        // _deviceHandleObtained itself, so later commands still see whether a
                        // handle was obtained.
                        FindTheHid();
                }
                // Reports whether Windows lists the device, which can be true even when FindTheHid
                // failed to open it.
                return _deviceDetected;
            }
            catch (Exception ex)
            {
                DisplayException("Init HID", ex);
                return false;
            }
        }

        /// <summary>
        ///  Close open handles and return to the initial condition,
        ///  neither attached to nor seeking a device.
        /// </summary>

        void CloseCommunications()
        {
            // Called at the start of every search so the handle and stream from an earlier session
            // are released before new ones replace them.
            if (_deviceData != null)
            {
                _deviceData.Close();
            }

            if ((_hidHandle != null) && (!_hidHandle.IsInvalid))
            {
                _hidHandle.Close();
            }
            // Forces the next command to search for and reopen the device.
            _deviceHandleObtained = false;
        }

        /// <summary>
        ///  Requests the size of the input report buffer.
        /// </summary>
        void GetInputReportBufferSize()
        {
            // Filled by GetNumberOfInputBuffers and kept only inside this method.
            Int32 NumberOfInputBuffers = 0;

            try
            {
                // Windows XP and later.
                // The number of buffers in the Hid class driver's buffer queue for input reports.
                // This value is the same as the HidP_SetNumInputBuffers routine's NumberBuffers parameter.

                _myHid.GetNumberOfInputBuffers(_hidHandle, ref NumberOfInputBuffers);

            }
            catch (Exception ex)
            {
                DisplayException("Get Buffer size", ex);
            }
        }

        /// <summary>
        /// Uses a series of API calls to locate a HID-class device
        /// by its Vendor ID and Product ID.
        /// </summary>
        /// <returns>
        ///   True if the device is detected, False if not detected.
        ///  </returns>
        private bool FindTheHid()
        {
            // Receives the device interface paths found for the HID class GUID.
            string[] devicePathName = new string[bufferSize];
            string mydevicePathName = "";
            try
            {
                // Before we start, reset this indicator
                _deviceHandleObtained = false;

                // Close any open handles
                CloseCommunications();

                Guid hidGuid = _myHid.GetHidGuid();

                // Enumerates every present HID interface; each path is opened in turn until one
                // reports the wanted vendor and product ID.
                if (_myDeviceManagement.FindDeviceFromGuid(hidGuid, ref devicePathName))
                {
                    int MemberIndex = 0;

                    // Each non-matching or unreadable handle is closed before the next path is
                    // tried, so at most one handle stays open when the loop ends.
                    do
                    {
                        // Retrieves a handle to the device (read access not requested).
                        _hidHandle = _myHid.OpenHandle(devicePathName[MemberIndex],false);

                        if (!_hidHandle.IsInvalid)
                        {
                            // The returned handle is valid, 
                            // so find out if this is the device we're looking for.
                            // Set the Size property of DeviceAttributes to the number of bytes in the structure.

                            _myHid.DeviceAttributes.Size = Marshal.SizeOf(_myHid.DeviceAttributes);

                            //  Retrieves the Vendor ID, Product ID, and Product Version Number for the device.
                            bool MyDeviceDetected = _myHid.GetAttributes(_hidHandle, ref _myHid.DeviceAttributes);

                            if (MyDeviceDetected)
                            {
                                // Only vendor and product ID are compared; on a device exposing
                                // several HID interfaces, the first matching path in enumeration
                                // order is kept.
                                if ((_myHid.DeviceAttributes.VendorID == _myVendorId) && (_myHid.DeviceAttributes.ProductID == _myProductId))
                                {
                                    _deviceHandleObtained = true;
                                    mydevicePathName = devicePathName[MemberIndex];
                                }
                                else
                                {
                                    // It's not a match, so close the handle.
                                    _deviceHandleObtained = false;
                                    _hidHandle.Close();
                                }
                            }
                            else
                            {
                                // There was a problem in retrieving the information.
                                _deviceHandleObtained = false;
                                _hidHandle.Close();
                            }
                        }

                        // Keep looking until we find the device or there are no devices left to examine.
                        MemberIndex = MemberIndex + 1;
                    }
                    while (!_deviceHandleObtained && MemberIndex != devicePathName.Length);
                }

                // Capabilities are read through the first handle, which is then closed and
                // replaced by one opened for writing on the same path.
                if (_deviceHandleObtained)
                {
                    // The device was detected.
                    // Learn more about the device's capabilities.

                    _myHid.Capabilities = _myHid.GetDeviceCapabilities(_hidHandle);

                    // The usage string is stored in a field and not consulted by the transfer
                    // methods.
                    _hidUsage = _myHid.GetHidUsage(_myHid.Capabilities);

                    // Queries the input buffer count; the value it gets is not stored in any
                    // field.
                    GetInputReportBufferSize();

                    // Get a handle for writing Output reports.
                    _hidHandle.Close();
                    // Output reports need this handle; the earlier one was opened without the
                    // access this call requests.
                    _hidHandle = _myHid.OpenHandle(mydevicePathName, true);

                    // An invalid write handle leaves the flag false, so the next command starts a
                    // fresh search.
                    if (_hidHandle.IsInvalid)
                    {
                        // The next command searches for the device again.
                        _deviceHandleObtained = false;
                        return false;
                    }
                    else
                    {
                        // Get the number of bytes in an input report.

                        if (_myHid.Capabilities.InputReportByteLength > 0)
                        {
                            // The stream's buffer size is the device's input report length, and
                            // false makes it use synchronous I/O on the handle.
                            _deviceData = new FileStream(_hidHandle, FileAccess.ReadWrite, _myHid.Capabilities.InputReportByteLength, false);
                        }

                        // Flush any waiting reports in the input buffer.
                        _myHid.FlushQueue(_hidHandle);
                    }
                }
                else
                {
                    return false;
                }
                // Reaches here only on the success path, so this is true.
                return _deviceHandleObtained;
            }
            catch (Exception ex)
            {
                DisplayException("Find the HID", ex);
                return false;
            }
        }


        //*********************************************************************************************
        //
        //   Exception management
        //
        //*********************************************************************************************
        internal static void DisplayException(String moduleName, Exception e)
        {
            // Every catch block here reports through this dialog; it names the calling module and
            // the method where the exception was thrown.
            MessageBox.Show("Exception: " + e.Message + Environment.NewLine +
            "Module: " + moduleName + Environment.NewLine +
            "Method: " + e.TargetSite.Name,
            "Unexpected Exception", MessageBoxButton.OK);
        }

        //*********************************************************************************************
        //
        //   Specific HID functions on top of HID library
        //
        //*********************************************************************************************
        public bool ResetConfigVersionOnRTCM()
        {
            // Writes 0 into the configuration version byte and then resets the microcontroller;
            // the reset is sent only if the write was acknowledged.
            bool ret;
            ret = SendEEPROM1(RTCM_Config.CONFIG_VERSION, 0);
            if(ret)
            {
                ret = SendResetCommandToRTCM();
            }
            return ret;
        }

        /// <summary>
        /// Stores the given version in the single EEPROM byte at RTCM_Config.CONFIG_VERSION; it is
        /// acknowledged like any other single-byte write.
        /// </summary>
        public bool SetConfigVersionOnRTCM(byte configVersion)
        {
            return SendEEPROM1(RTCM_Config.CONFIG_VERSION, configVersion);
        }

        /// <summary>
        /// Reads the version through GetEEPROM1 and ignores its success flag.
        /// </summary>
        public byte GetConfigVersionOnRTCM()
        {
            byte data = 0;
            // A failed read answers 0, which is never a listed version.
            GetEEPROM1(RTCM_Config.CONFIG_VERSION, ref data);
            return data;
        }

        /// <summary>
        /// Uploads tab page by page starting after the reserved pages, stopping at the first page
        /// the device does not acknowledge. Returns the last page's result, which is false when tab
        /// holds no more than 4 pages.
        /// </summary>
        public bool SendConfigToRTCM(byte[] tab, ProgressBar Pb)
        {
            bool ret = false;
            byte[] pageTab = new byte[32];

            Pb.Value = 0;

            // Only whole pages are sent; trailing bytes beyond a multiple of 32 in tab are
            // ignored.
            for (int idx = reserved_pages; idx < (tab.Length/32); idx++)
            {
                Array.Copy(tab, idx * 32, pageTab, 0, 32);
                ret = SendEEPROM32((byte)idx, pageTab);
                if (ret == false)
                    break;

                // 3200 × idx / length equals idx × 32 × 100 / length, the percentage of bytes
                // before this page. Example: 4096 bytes and idx 64 give 3200 × 64 / 4096 = 50.
                Pb.Dispatcher.Invoke(() => Pb.Value = (3200 * idx )/ tab.Length, DispatcherPriority.Background);
            }

            // The reset is sent even when a page failed, and its own result does not change the
            // return value.
            SendResetCommandToRTCM();

            return ret;
        }
        /// <summary>
        /// Downloads the whole configuration image by reading its pages from page 0 upwards;
        /// returns null as soon as one page read fails.
        /// </summary>
        internal byte[] GetConfigFromRTCM(ProgressBar Pb)
        {
            bool ret;
            byte[] configTab = new byte[RTCM_Config.CONFIG_SIZE];
            byte[] pageTab = new byte[32];

            // Page count is RTCM_Config.CONFIG_SIZE / 32, and pageTab is reused for each read.
            for (int idx =0; idx < (configTab.Length/32); idx ++)
            {
                ret = GetEEPROM32((byte)idx, ref pageTab);
                // A failed page read gives no table (null), so a partial image is never applied.
                Array.Copy(pageTab, 0, configTab, idx * 32, 32);
                if (ret == false)
                    return null;

                // Same percentage formula as the upload; because it is computed before the next
                // page, the bar ends one page short of 100.
                Pb.Dispatcher.Invoke(() => Pb.Value =( 3200 * idx ) / configTab.Length, DispatcherPriority.Background);
            }
            return configTab;
        }

        /// <summary>
        /// Sends CMD_RESET_MICRO and waits 10 ms without reading any reply; returns false when no
        /// device could be opened.
        /// </summary>
        public bool SendResetCommandToRTCM()
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                    OutputReportBuffer[0] = 0; // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_RESET_MICRO;

                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    System.Threading.Thread.Sleep(10);
                }
                // Set even when no device was found, which makes the next status read send its
                // request again.
                LastCMD = CommandesHID.CMD_RESET_MICRO;
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Reset Micro", ex);
                return false;
            }
        }

        /// <summary>
        /// Forces one output of the device to a state: byte 2 carries the output number and byte 3
        /// the FORCED_STATE value. It is sent without reading any acknowledgement.
        /// </summary>
        public bool SendForceOutputCommandToRTCM(byte idOutput, FORCED_STATE _state)
        {
            try
            {
                bool ret = false;
                if (!_deviceHandleObtained)
                {
                    _deviceHandleObtained = FindTheHid();
                }

                if (_deviceHandleObtained)
                {
                    byte[] OutputReportBuffer = new Byte[bufferSize + 1];

                    OutputReportBuffer[0] = 0;          // Report ID 0
                    OutputReportBuffer[1] = (byte)CommandesHID.CMD_FORCE_OUTPUT;
                    // idOutput is passed through unchecked.
                    OutputReportBuffer[2] = idOutput;   // ID_OUPUT
                    OutputReportBuffer[3] = (byte)_state;
                                                        
                    _transferInProgress = true;
                    // Enable write
                    ret = _myHid.SendOutputReportViaControlTransfer(_hidHandle, OutputReportBuffer);
                    _transferInProgress = false;
                    System.Threading.Thread.Sleep(10);
                }
                // Like the reset, this is recorded whether or not the send happened, so a later
                // status poll re-sends its own request.
                LastCMD = CommandesHID.CMD_FORCE_OUTPUT;
                return ret;
            }
            catch (Exception ex)
            {
                DisplayException("Force output fail ", ex);
                return false;
            }
        }


    }
}
