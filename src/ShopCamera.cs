/*
 * Exposes the most recently awakened shop camera through a static instance and lets callers switch
 * its Camera component on or off.
 */
using UnityEngine;

public class ShopCamera : MonoBehaviour
{
    public static ShopCamera instance;
    public Camera currentCamera;

    private void Awake()
    {
        instance = this;
        currentCamera = this.GetComponent<Camera>();
    }

    void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    public void CameraActive(bool activated)
    {
        if (activated)
        {
            currentCamera.enabled = true;
        } else
        {
            currentCamera.enabled = false;
        }
    }
}
