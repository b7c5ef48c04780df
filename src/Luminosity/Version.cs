/*
 * Holds a major.minor.patch game version as a serializable value type with public fields. Equality
 * compares all three fields, the hash code is built from the same three fields so that equal
 * versions hash alike, and ToString gives the dotted form such as "1.2.3".
 */
using System;

namespace Luminosity
{
    /// <summary>
    /// A game version, compared by value. Public fields so that it comes back equal from a save file.
    /// </summary>
    [Serializable]
    public struct Version : IEquatable<Version>
    {
        public static readonly Version Zero = new Version(0, 0, 0);

        public int Major;
        public int Minor;
        public int Patch;

        public Version(int major, int minor, int patch)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
        }

        public bool Equals(Version other)
        {
            return Major == other.Major && Minor == other.Minor && Patch == other.Patch;
        }

        public override bool Equals(object obj)
        {
            // Null, or a boxed value of any other type, gives false.
            return obj is Version && Equals((Version)obj);
        }

        public override int GetHashCode()
        {
            // For example, 1.2.3 hashes to (1*397+2)*397+3 = 158406; by default the arithmetic is
            // unchecked, so very large fields wrap around rather than throw.
            return (Major * 397 + Minor) * 397 + Patch;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", Major, Minor, Patch);
        }

        public static bool operator ==(Version a, Version b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Version a, Version b)
        {
            return !a.Equals(b);
        }
    }
}
