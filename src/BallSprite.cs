using UnityEngine;

/// <summary>
/// Holds no behaviour; it only marks the ball's sprite object.
/// </summary>
public class BallSprite : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
