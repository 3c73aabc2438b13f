// Stand-in for the MoPub ads SDK's demo GUI component (ads service test panel): prints that it opened; no ads are loaded.
using System;
using UnityEngine;

public class MoPubDemoGUI : MonoBehaviour
{
    private void Start()
    {
        Console.WriteLine("[MoPub] demo GUI opened on " + gameObject.name);
    }
}
