using System;

namespace InputManagement
{
    /// <summary>
    /// Settings of the controller that connects over the local network.
    /// </summary>
    [Serializable]
    public class LanControllerSettings
    {
    }
}
