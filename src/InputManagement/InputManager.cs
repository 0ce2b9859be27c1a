using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InputManagement
{
    /// <summary>
    /// Keeps the connected game controllers and reports the ones that connect and disconnect. PadInput
    /// hands in the pad it finds; the device connected last is the active one.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<IInputDevice> connectedDevices = new List<IInputDevice>();

        public static event Action<IInputDevice> DeviceConnected;
        public static event Action<IInputDevice> DeviceDisconnected;

        public static ReadOnlyCollection<IInputDevice> ConnectedDevices
        {
            get { return connectedDevices.AsReadOnly(); }
        }

        /// <summary>
        /// Null while no device is connected.
        /// </summary>
        public static IInputDevice ActiveDevice { get; private set; }

        /// <summary>
        /// Takes in the pad that PadInput has found; PadInput updates its data every frame.
        /// </summary>
        public static void AttachPad(PadInputData data)
        {
            AttachDevice(new PadInputDevice(data));
        }

        /// <summary>
        /// PadInput follows a single pad, so its disconnect removes every pad device.
        /// </summary>
        public static void DetachPad()
        {
            IInputDevice[] devices = connectedDevices.ToArray();
            for (int i = 0; i < devices.Length; i++)
            {
                if (devices[i] is PadInputDevice)
                {
                    DetachDevice(devices[i]);
                }
            }
        }

        private static void AttachDevice(IInputDevice device)
        {
            connectedDevices.Add(device);
            ActiveDevice = device;

            if (DeviceConnected != null)
            {
                DeviceConnected(device);
            }
        }

        private static void DetachDevice(IInputDevice device)
        {
            connectedDevices.Remove(device);
            if (ActiveDevice == device)
            {
                ActiveDevice = connectedDevices.Count > 0 ? connectedDevices[connectedDevices.Count - 1] : null;
            }

            if (DeviceDisconnected != null)
            {
                DeviceDisconnected(device);
            }
        }
    }
}
