/// <summary>
/// The "type" discriminator that MediaDataConverter writes and reads; MediaData comes first so an
/// unknown name falls back to it.
/// </summary>
public enum MediaType
{
    MediaData,
    AdImage,
    AdVideo,
    PersonalImage,
    PersonalVideo,
    ProfileMainImage,
    ProfileMainVideo,
    Image,
    Video
}
