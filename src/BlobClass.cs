/// <summary>
/// The blob's classification: which kind of blob a BlobState belongs to.
/// </summary>
public enum BlobClass
{
    Little,
    Medium,
    Large,
    Speedy,
    Bludgeon,
    Cloud,
    Knight,
    Bat,
    Butterfly,
    Giant,
    Legion,
    Unstable,
    Psychedelic,
    Boss
}
