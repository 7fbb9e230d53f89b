// Stand-in for the GenericHid USB HID library and for the RTCM module behind it: the one device
// found is a file in the temp folder that stands for the module.
using System;
using System.IO;

namespace GenericHid
{
    public class DeviceManagement
    {
        public bool FindDeviceFromGuid(Guid myGuid, ref string[] devicePathName)
        {
            if (myGuid != RtcmModule.HidGuid)
                return false;
            string path = Path.Combine(Path.GetTempPath(), "RTCM_module.hid");
            if (!File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            devicePathName = new[] { path };
            return true;
        }
    }
}
