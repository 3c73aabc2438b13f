using UnityEngine;

/// <summary>
/// Trigger line that switches on the warning on any brick that crosses it.
/// </summary>
public class GameAlertBound : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Brick")
        {
            coll.GetComponent<Brick>().ShowAlert();
        }
    }

}
