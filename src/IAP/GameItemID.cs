namespace IAP
{
    /// <summary>
    /// Consumable items kept in the local store data.
    /// </summary>
    public enum GameItemID
    {
        continue_level,
    }
}
