/*
 * Adapts PadInputData to IInputDevice: each property reads the stored data object when asked,
 * giving sticks, D-pad and trigger as floats, buttons as 1 or 0, and the pause press as a flag.
 */
namespace InputManagement
{
    /// <summary>
    /// The pad that PadInput found, read through the PadInputData it updates every frame.
    /// </summary>
    public class PadInputDevice : IInputDevice
    {
        private readonly PadInputData data;

        public PadInputDevice(PadInputData data)
        {
            this.data = data;
        }

        public float LeftStickX
        {
            get { return data.leftStick.x; }
        }

        public float DPadX
        {
            get { return data.dPadAxis.x; }
        }

        public float RightTrigger
        {
            get { return data.R2Analog; }
        }

        public float Action1
        {
            // Buttons map true to 1f and false to 0f, so they share the float type of the axes.
            get { return data.buttonA ? 1f : 0f; }
        }

        public float RightBumper
        {
            get { return data.R1 ? 1f : 0f; }
        }

        public bool CommandWasPressed
        {
            get { return data.pausePress; }
        }
    }
}
