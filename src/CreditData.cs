/// <summary>
/// Holds one credits section: a title and the names listed under it.
/// </summary>
public class CreditData
{
    public string title;
    public string[] people;

    public CreditData(string title, string[] people)
    {
        this.title = title;
        this.people = people;
    }
}
