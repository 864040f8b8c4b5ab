/*
 * Declares an album viewer subtype that adds no members.
 */
using UI;

public class AdViewer : AlbomViewer
{
}
