namespace AnimationContainers
{
    /// <summary>
    /// Clock an animation runs on: real time keeps running while the game is paused.
    /// </summary>
    public enum TimeMode
    {
        RealTime,
        GameTime
    }
}
