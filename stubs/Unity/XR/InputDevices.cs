// Stand-in for UnityEngine.XR's InputDevices and InputDevice (Unity engine), written for this
// project's callers: no XR device is present; the host may simulate one connecting, which raises
// deviceConnected and lists the device in GetDevices.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public struct InputDevice
    {
        internal InputDevice(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public bool isValid => name != null;
    }

    public static class InputDevices
    {
        private static readonly List<InputDevice> connected = new List<InputDevice>();

        public static event Action<InputDevice> deviceConnected;

        /// <summary>Fills the list with the connected devices (none unless the host simulated some).</summary>
        public static void GetDevices(List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            inputDevices.AddRange(connected);
        }

        internal static void Reset() => connected.Clear();

        /// <summary>For the host: a device (e.g. a headset) connects; deviceConnected is raised.</summary>
        public static InputDevice SimulateDeviceConnected(string name)
        {
            var device = new InputDevice(name ?? "XR Device");
            connected.Add(device);
            deviceConnected?.Invoke(device);
            return device;
        }
    }
}
