/// <summary>
/// Where shared media is laid out: floating in the world, or on a planet's ring.
/// </summary>
public enum MediaLocation
{
    World,
    PlanetRing
}
