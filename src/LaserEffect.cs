/*
 * Laser burst effect. Start records the laser's authored scale and hides it. TriggerLaserEffect
 * restarts the animation, which shows the laser and grows it from zero to that scale in about
 * enlargementTime seconds. Afterwards it hides the laser and raises onEffectEnd.
 */
using System;
using UnityEngine;
using System.Collections;

public class LaserEffect : MonoBehaviour {

    public GameObject laser;
    private Vector2 originalScale;

    public event Action onEffectEnd;
    private float enlargementTime = 0.07f;

    void Start()
    {
        originalScale = laser.transform.localScale;
        laser.gameObject.SetActive(false);
    }

    public void TriggerLaserEffect()
    {
        // Stopping first makes a second trigger restart the growth from zero instead of running
        // two animations.
        StopAllCoroutines();
        StartCoroutine(LaserEffectAnimation());
    }

    public IEnumerator LaserEffectAnimation()
    {
        laser.SetActive(true);
        Vector2 scale = originalScale;
        scale.x = 0;
        scale.y = 0;
        laser.transform.localScale = scale;
        float lerper = 0;

        while (lerper < 1)
        {
            // With 0.07 s, lerper reaches 1 after about 4 to 5 frames at 60 fps; Lerp clamps, so
            // the last frame shows the full scale.
            lerper += Time.deltaTime / enlargementTime;
            laser.transform.localScale = Vector2.Lerp(scale, originalScale, lerper);
            yield return new WaitForEndOfFrame();
        }
        laser.SetActive(false);
        if (onEffectEnd != null)
        {
            onEffectEnd();
        }
    }

}
