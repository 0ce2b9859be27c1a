/// <summary>
/// Pairs a hint index with its text; ErrorHint, with index -1, stands for unusable hint data.
/// </summary>
public class Hint
{
    public int index;
    public string text;

    public static Hint ErrorHint = new Hint(-1, "HINT DATA ERROR");

    public Hint(int index, string text)
    {
        this.index = index;
        this.text = text;
    }
}
