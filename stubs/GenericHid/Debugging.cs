// Stand-in for the GenericHid USB HID library and for the RTCM module behind it.
namespace GenericHid
{
    public class Debugging
    {
    }
}
