/*
 * Keeps the main camera's viewport within an aspect range, letterboxing screens taller than
 * TargetMinAspect and pillarboxing screens wider than TargetMaxAspect, and recomputes this
 * whenever the screen size changes.
 */
using UnityEngine;

public class CameraRatioControl : MonoBehaviour
{
    public Vector2 TargetMinAspect = new Vector2(9, 16);
    public Vector2 TargetMaxAspect = new Vector2(3, 4);
    private int prevHeight;
    private int prevWidth;
    private float minRatio { get { return TargetMinAspect.x / TargetMinAspect.y; } }
    private float maxRatio { get { return TargetMaxAspect.x / TargetMaxAspect.y; } }

    void Update()
    {
        // prevWidth and prevHeight start at zero, so the first frame always resizes.
        if (Screen.width != prevWidth || Screen.height != prevHeight)
        {
            ResizeCamera(Camera.main);
            prevWidth = Screen.width;
            prevHeight = Screen.height;
        }
    }

    void ResizeCamera(Camera camera)
    {
        float screenRatio = (float)Screen.width / Screen.height;
        // Full screen unless a letterbox or pillarbox below applies.
        camera.rect = new Rect(0, 0, 1, 1);
        // Example: 1080x2400 gives 0.45 / 0.5625 = 0.8, so the view uses 80% of the height,
        // centred at y 0.1.
        float portraitRatio = screenRatio / minRatio;
        if (portraitRatio < 1)
        {
            Rect newRect = camera.rect;

            newRect.width = 1;
            newRect.height = portraitRatio;
            newRect.x = 0;
            newRect.y = (1f - portraitRatio) / 2f;

            camera.rect = newRect;
        }
        portraitRatio = screenRatio / maxRatio;
        if (portraitRatio > 1)
        {
            // Example: a 4:3 screen gives 1.333 / 0.75 = 1.78, so the width is 0.5625, centred at
            // x 0.219.
            float ratio = 1 / portraitRatio;
            Rect newRect = camera.rect;

            newRect.width = ratio;
            newRect.height = 1;
            newRect.x = (1 - ratio) / 2f;
            newRect.y = 0;

            camera.rect = newRect;
        }
    }
}
