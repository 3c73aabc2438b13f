/*
 * Classifies ObjectType by enum order: Brick1 through HalfBrick135 inclusive are bricks, any value
 * above HalfBrick135 is a bonus, and values below Brick1 are neither.
 */
namespace Assets.Scripts.GameModels
{
    public static class ObjectTypeExtensions
    {
        public static bool IsBrick(this ObjectType o)
        {
            return o >= ObjectType.Brick1 && o <= ObjectType.HalfBrick135;
        }

        public static bool IsBonus(this ObjectType o)
        {
            return o > ObjectType.HalfBrick135;
        }
    }
}
