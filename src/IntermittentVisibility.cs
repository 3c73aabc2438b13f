using UnityEngine;
using System.Collections;

public class IntermittentVisibility : MonoBehaviour
{
    private CanvasRenderer canvasRenderer;
    private float originalAlpha;

    public float visibleDuration;
    public float hiddenDuration;

    void Awake()
    {
        canvasRenderer = GetComponent<CanvasRenderer>();
        // The alpha read on wake is what each visible phase restores.
        originalAlpha = canvasRenderer.GetAlpha();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Loops forever: visible for visibleDuration, then alpha 0 for hiddenDuration.
    /// </summary>
    IEnumerator StartEffect()
    {
        while (true)
        {
            yield return new WaitForSeconds(visibleDuration);
            canvasRenderer.SetAlpha(0);
            yield return new WaitForSeconds(hiddenDuration);
            canvasRenderer.SetAlpha(originalAlpha);
        }
    }

    void OnEnable()
    {
        // Unity stops coroutines on disable, so each enable restores the alpha and starts a fresh
        // cycle.
        canvasRenderer.SetAlpha(originalAlpha);
        StartCoroutine(StartEffect());
    }
}
