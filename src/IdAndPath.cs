/// <summary>
/// Plain data holder pairing an integer id with a path string.
/// </summary>
public class IdAndPath
{
    public int id;
    public string path;
}
