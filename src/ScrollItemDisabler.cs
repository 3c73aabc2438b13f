/*
 * Shows or hides a target object depending on whether this item's RectTransform overlaps the
 * parent ScrollRect's viewport along one axis. The check runs each time the scroll value changes.
 * It compares the item's world corners against a viewport rectangle that is captured once in
 * Start. The object is toggled and onVisibilityChanged is raised only when the state actually
 * flips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollItemDisabler : MonoBehaviour
{
    public System.Action<bool> onVisibilityChanged;
    [SerializeField]
    private RectTransform _view;
    [SerializeField]
    private bool _isVertical;

    private RectTransform _rect;
    private ScrollRect _scrollRect;
    /// <summary>
    /// Computed once in Start from the viewport's world corners, so it is not updated if the
    /// viewport moves or resizes later.
    /// </summary>
    private Rect _scrollRectRect;
    private bool _isInitialized;
    private float epsilon = 0.01f;

    private void Start()
    {
        _rect = GetComponent<RectTransform>();
        // Needs a ScrollRect on this object or on a parent.
        _scrollRect = GetComponentInParent<ScrollRect>();
        var viewport = _scrollRect.viewport;
        _scrollRectRect = RectTransformToScreenSpace(viewport);
        _scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(Vector2 value)
    {
        Vector3[] corners = new Vector3[4];
        _rect.GetWorldCorners(corners);
        bool inScreen = false;
        if (_isVertical)
        {
            // The rect's y is the top edge, and the band runs down by its height.
            float maxY = _scrollRectRect.y;
            float minY = (_scrollRectRect.y - _scrollRectRect.height);
            foreach (Vector3 corner in corners)
            {
                // An item counts as visible if any one of its corners lies inside the band. An
                // item whose corners all fall outside the band counts as hidden.
                if (corner.y <= maxY && corner.y >= minY)
                {
                    inScreen = true;
                    break;
                }
            }
        }
        else
        {
            // x is the left edge and the band runs right by width.
            foreach (Vector3 corner in corners)
            {
                if (corner.x >= _scrollRectRect.x && corner.x <= _scrollRectRect.x + _scrollRectRect.width)
                {
                    inScreen = true;
                    break;
                }
            }
        }
        // This is true only when the current active state differs from inScreen, so unchanged
        // frames cause no SetActive call and no callback.
        if (_view.gameObject.activeSelf && !inScreen || !_view.gameObject.activeSelf && inScreen)
        {
            _view.gameObject.SetActive(inScreen);
            if (onVisibilityChanged != null)
            {
                onVisibilityChanged(inScreen);
            }
        }
    }
    private void OnDestroy()
    {
        if(_scrollRect != null)
        {
            _scrollRect.onValueChanged.RemoveListener(OnValueChanged);
        }
    }
    /// <summary>
    /// Unity returns world corners in the order bottom-left, top-left, top-right, bottom-right. The
    /// rect is anchored at top-left. Example: corners (0,0), (0,100), (200,100), (200,0) give x 0,
    /// y 100, width 200, height 100.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform rect)
    {
        Vector2 size = Vector2.Scale(rect.rect.size, rect.lossyScale);
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        return new Rect(corners[1], new Vector2(corners[2].x - corners[1].x, corners[1].y - corners[0].y));
    }
}
