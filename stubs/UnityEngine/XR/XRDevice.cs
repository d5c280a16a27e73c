// Stand-in for UnityEngine.XR.XRDevice: whether a headset is present (set by the host).
namespace UnityEngine.XR
{
    public static class XRDevice
    {
        public static bool isPresent { get { return EngineHost.HeadsetPresent; } }
    }
}
