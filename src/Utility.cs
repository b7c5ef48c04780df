/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Number of bits set in value, e.g. 0b1011 gives 3.
    /// </summary>
    public static int CountSetBits(int value)
    {
        int count = 0;
        while (value != 0)
        {
            value &= value - 1;
            count++;
        }
        return count;
    }
}
