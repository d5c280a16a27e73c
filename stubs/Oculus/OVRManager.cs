// Stand-in for Oculus' OVRManager: the headset input-focus events, raised by the host (EngineHost.RaiseInputFocusLost/Acquired).
using System;

public class OVRManager
{
    public static event Action InputFocusAcquired;
    public static event Action InputFocusLost;

    internal static void RaiseInputFocusAcquired()
    {
        Action handler = InputFocusAcquired;
        if (handler != null) handler();
    }

    internal static void RaiseInputFocusLost()
    {
        Action handler = InputFocusLost;
        if (handler != null) handler();
    }

    internal static void ClearEvents()
    {
        InputFocusAcquired = null;
        InputFocusLost = null;
    }
}
