/*
 * Classifies a path as image or video from its extension alone and never reads the file; comparing
 * in lowercase makes ".PNG" and ".png" equal.
 */
using System.IO;

public static class FileChecker
{
    public static bool IsImage(string filePath)
    {
        string extension = Path.GetExtension(filePath).ToLower();
        return extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".gif" || extension == ".bmp";
    }

    public static bool IsVideo(string filePath)
    {
        string extension = Path.GetExtension(filePath).ToLower();
        return extension == ".mp4" || extension == ".mov" || extension == ".avi" || extension == ".mkv";
    }
}
