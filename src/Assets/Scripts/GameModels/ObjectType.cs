namespace Assets.Scripts.GameModels
{
    /// <summary>
    /// Everything a row slot can hold. The numbers are the ids used in the title data's WeightsData
    /// and the names are the prefab names under Resources/RowObjects/. Order matters:
    /// ObjectTypeExtensions counts Brick1 to HalfBrick135 as bricks and everything after as bonuses.
    /// </summary>
    public enum ObjectType
    {
        Empty = 0,
        Brick1 = 1,
        Brick = 2,
        HalfBrick = 3,
        DiamondBrick = 4,
        HalfBrick135 = 5,
        PlusBonus = 6,
        Coin = 7,
        Bomb = 8,
        Skull = 9,
        BounceBonus = 10,
        HorizontalBonus = 11,
        VerticalBonus = 12
    }
}
