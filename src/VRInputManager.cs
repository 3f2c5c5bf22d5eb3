using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Tells whether a VR headset is connected, so the view button can offer VR or first person.
/// </summary>
public class VRInputManager : MonoBehaviour
{
    public bool CheckHeadsetStatus()
    {
        var devices = new List<InputDevice>();
        InputDevices.GetDevices(devices);
        return devices.Exists(device => device.isValid);
    }
}
