// Stand-in of the Unity engine: WrapMode.
namespace UnityEngine
{
    /// <summary>What an AnimationCurve gives for times before its first or after its last key.</summary>
    public enum WrapMode
    {
        /// <summary>Repeats the curve from its first key.</summary>
        Loop = 2,
        /// <summary>Plays the curve forwards, then backwards, and so on.</summary>
        PingPong = 4,
        /// <summary>Holds the value of the end key.</summary>
        ClampForever = 8,
    }
}
