/// <summary>
/// Serializable holder for top, bottom, left and right margin values.
/// </summary>
[System.Serializable]
public class Margin
{
    public float marginTop;
    public float marginBottom;
    public float marginLeft;
    public float marginRight;
}
