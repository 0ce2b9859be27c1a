using UnityEngine;

public class GP_Event
{

    /// <summary>
    /// Stays null until a download started by LoadIcon has finished.
    /// </summary>
    public Texture2D icon
    {
        get
        {
            return _icon;
        }
    }

    private Texture2D _icon;

    public string Id;
    public string Description;
    public string IconImageUrl;
    //lets users and TPA display values in the native format they would expect on the device.
    public string FormattedValue;
    //value of the event
    public long Value;

    public void LoadIcon()
    {

        // Does nothing once an icon is present. Calls made before the first download finishes each
        // start a new loader.
        if (icon == null)
        {
            var loader = WWWTextureLoader.Create();
            loader.OnLoad += OnTextureLoaded;
            loader.LoadTexture(IconImageUrl);
        }
    }

    /// <summary>
    /// The loader callback. A later load replaces the earlier icon.
    /// </summary>
    void OnTextureLoaded(Texture2D tex)
    {
        _icon = tex;
    }
}
