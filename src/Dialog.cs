/// <summary>
/// Holds one dialog as parallel arrays that are read together at each screen index.
/// </summary>
[System.Serializable]
public class Dialog
{
    public Expressions[] expressions;
    public string[] texts;
    public string[] answers;
}
