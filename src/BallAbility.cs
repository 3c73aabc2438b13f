/*
 * Base ball ability with empty virtual hooks for a brick hit and for destruction. Also declares
 * AbilityDestroy, a trigger that calls CheckTakeDamage with its parent Ball on any "Brick"-tagged
 * object it touches.
 */
using UnityEngine;

public class BallAbility : MonoBehaviour
{
    public BallAbilityType type;
    public string Description;

    public virtual void OnHitBrick(Brick _brick)
    {

    }

    public virtual void OnDestroy()
    {

    }
}


public class AbilityDestroy : MonoBehaviour
{
    private Ball _ball;

    private void Awake()
    {
        _ball = GetComponentInParent<Ball>();
    }
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Brick")
        {
            var brick = coll.GetComponent<Brick>();

            if (brick != null)
                brick.CheckTakeDamage(_ball);
        }
    }
}
