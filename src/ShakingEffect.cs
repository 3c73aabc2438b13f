using UnityEngine;
using System.Collections;

public class ShakingEffect :  MonoBehaviour{

    private Vector3 originalPosition;

    public float shakingPower;
    public float shakingVelocity;

    public RectTransform rectTransform;

    void Awake()
    {
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public IEnumerator StartEffect()
    {
        while (true)
        {
            // The z of the sphere offset is dropped when assigned to anchoredPosition.
            // shakingVelocity is the pause in seconds between jumps.
            rectTransform.anchoredPosition = originalPosition + Random.insideUnitSphere * shakingPower;
            yield return new WaitForSeconds(shakingVelocity);
        }
    }

    void OnEnable()
    {
        // Overrides any inspector value. The base position is captured on each enable, before
        // shaking starts.
        rectTransform = GetComponent<RectTransform>();
        originalPosition = rectTransform.anchoredPosition;
        StartCoroutine(StartEffect());
    }

    void OnDisable()
    {
        // Stops the shaking (a disabled component's coroutine would run on) and goes back to the base
        // position, so the next enable does not take a shaken offset as its base.
        StopAllCoroutines();
        rectTransform.anchoredPosition = originalPosition;
    }
}
