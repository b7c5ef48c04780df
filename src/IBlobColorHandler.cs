/// <summary>
/// Shows a blob's attackable colour in its own way, instead of tinting its sprite.
/// </summary>
public interface IBlobColorHandler
{
    void ApplyColor(AttackColor attackableColor);
}
