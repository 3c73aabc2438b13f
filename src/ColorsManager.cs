/*
 * Holds the inspector-set text colour and brick gradients, reachable through the static instance
 * that Awake assigns.
 */
using UnityEngine;

public class ColorsManager : MonoBehaviour {

    public Color lifeTextColor;

    public Gradient bottomBrickColor;
    public Gradient topBrickColor;

    public static ColorsManager instance;

    void Awake () {
        instance = this;
    }

    void Start () {
        
    }
	
	void Update () {
        
	}
}
