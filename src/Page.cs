/// <summary>
/// The app's pages, as CurrentPageSeter reports them; Desktop is the world view.
/// </summary>
public enum Page
{
    Desktop = 0,
    Feed,
    MyProfile,
    OtherProfile
}
