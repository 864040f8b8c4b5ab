/// <summary>
/// Which user content RequestManager.DeleteUserData removes.
/// </summary>
public enum UserDataType
{
    ProfileMainMedia,
    PersonalAlbom,
    Advertisement,
    AlbomMedia
}
