/// <summary>
/// Serializable data naming a presentation by id, with its title and icon URL.
/// </summary>
[System.Serializable]
public class AppOnboardPresentationPreview
{
    public uint presentationId;
    public string title;
    public string iconURL;
}
