/// <summary>
/// Special power of a ball, set on its BallAbility child (BallAbility_Bomb, BallAbility_Horizontal).
/// </summary>
public enum BallAbilityType
{
    none,
    Bomb,
    Horizontal
}
