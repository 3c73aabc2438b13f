/*
 * Brick whose model stores a quarter-turn count, which is applied when the brick is created.
 */
using Assets.Scripts.GameModels;
using UnityEngine;

public class HalfBrick : Brick
{
    public override ObjectType objectType
    {
        get { return ObjectType.HalfBrick; }
    }
    public byte Rotation
    {
        get { return brickModel.HalfBrickRotation; }
        set { brickModel.HalfBrickRotation = value; }
    }

    public override void OnCreated()
    {
        base.OnCreated();
        // A Rotation of 2 turns the brick 180 degrees; the life text is then reset upright, and is
        // flipped along with the view when NetworkGame.IsRotated.
        transform.Rotate(0, 0, Rotation*90);
        lifeText.transform.eulerAngles = Vector3.zero;
        if (NetworkGame.IsRotated)
            lifeText.transform.Rotate(0, 0, 180);
    }
}
