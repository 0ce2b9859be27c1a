using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InputManagement
{
    /// <summary>
    /// Keeps the connected game controllers and reports the ones that connect and disconnect. The
    /// pad found by PadInput is taken in as a device; the device connected last is the active one.
    /// </summary>
    public static class InputManager
    {
        private static readonly List<IInputDevice> connectedDevices = new List<IInputDevice>();

        public static event Action<IInputDevice> DeviceConnected;
        public static event Action<IInputDevice> DeviceDisconnected;

        static InputManager()
        {
            PadInput.PadConnected += HandlePadConnected;
            PadInput.PadDisconnected += HandlePadDisconnected;

            // A pad found before the first use of this class is taken in at once.
            if (PadInput.padInputData != null && PadInput.padInputData.padConnected)
            {
                AttachDevice(new PadInputDevice(PadInput.padInputData));
            }
        }

        public static ReadOnlyCollection<IInputDevice> ConnectedDevices
        {
            get { return connectedDevices.AsReadOnly(); }
        }

        /// <summary>
        /// Null while no device is connected.
        /// </summary>
        public static IInputDevice ActiveDevice { get; private set; }

        private static void HandlePadConnected()
        {
            AttachDevice(new PadInputDevice(PadInput.padInputData));
        }

        private static void HandlePadDisconnected()
        {
            // PadInput follows a single pad, so its disconnect removes every pad device.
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
