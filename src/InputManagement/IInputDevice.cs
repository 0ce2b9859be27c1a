namespace InputManagement
{
    /// <summary>
    /// A connected game controller as the game reads it: analog values from 0 to 1 (sticks and
    /// D-pad from -1 to 1) and the menu command press.
    /// </summary>
    public interface IInputDevice
    {
        float LeftStickX { get; }

        float DPadX { get; }

        float RightTrigger { get; }

        float Action1 { get; }

        float RightBumper { get; }

        /// <summary>
        /// True only in the update in which the command (pause) button went down.
        /// </summary>
        bool CommandWasPressed { get; }
    }
}
