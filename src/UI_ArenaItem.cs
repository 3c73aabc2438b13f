/*
 * Holds one ArenaSkin reference in a public field; it has no behaviour of its own.
 */
using UnityEngine;

public class UI_ArenaItem : MonoBehaviour
{

    public ArenaSkin arena;


    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
