/// <summary>
/// The way an obstacle spins. The value is the sign of the rotation about the z axis, where a
/// positive angle turns counter-clockwise on screen.
/// </summary>
public enum SpinDirection
{
    Clockwise = -1,
    CounterClockwise = 1
}
