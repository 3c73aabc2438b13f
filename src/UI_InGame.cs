/*
 * A MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InGame : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
