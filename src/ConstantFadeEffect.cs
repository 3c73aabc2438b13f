using UnityEngine;

/// <summary>
/// No behaviour: Start and Update are empty.
/// </summary>
public class ConstantFadeEffect : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
