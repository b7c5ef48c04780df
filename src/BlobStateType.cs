/// <summary>
/// The states of a blob's AI; BlobAI.Update calls the handler of the current one each frame.
/// Idle comes first, since nothing sets a start state.
/// </summary>
public enum BlobStateType
{
    Idle,
    Patrolling,
    Chasing,
    Attacking,
    Stunned,
    Return,
    Dead,
    Falling,
    Explode,
    TakeOff
}
