using TMPro;
using UnityEngine;

/// <summary>
/// A short message over the screen ("Your turn", "Level up first"): it pops in, stays a moment,
/// then floats up while fading out and destroys itself. Made from the Resources prefab
/// "UIFloatText" (a TextMeshProUGUI label with this component), placed at the parent's centre.
/// </summary>
public class UIFloatText : MonoBehaviour
{
    private const string PrefabPath = "UIFloatText";

    [SerializeField]
    private TextMeshProUGUI _label;
    [SerializeField]
    private float _popTime = 0.25f;
    [SerializeField]
    private float _stayTime = 0.75f;
    [SerializeField]
    private float _fadeTime = 1f;
    [SerializeField]
    private float _floatDistance = 150f;

    /// <summary>
    /// Creates a float text from its prefab under parent (normally the Top screen).
    /// </summary>
    public static new UIFloatText Instantiate(Transform parent)
    {
        return Object.Instantiate(Resources.Load<GameObject>(PrefabPath), parent).GetComponent<UIFloatText>();
    }

    /// <summary>
    /// Shows the text offsetY canvas units above (below when negative) the parent's centre.
    /// </summary>
    public void Show(string text, Color color, float offsetY)
    {
        _label.text = text;
        _label.color = color;

        transform.localPosition = new Vector3(0f, offsetY, 0f);
        transform.localScale = Vector3.zero;

        float fadeDelay = _popTime + _stayTime;
        Color transparent = color;
        transparent.a = 0f;

        LeanTween.scale(gameObject, Vector3.one, _popTime).setEaseOutBack();
        LeanTween.moveLocal(gameObject, new Vector3(0f, offsetY + _floatDistance, 0f), _fadeTime)
            .setDelay(fadeDelay)
            .setEaseInQuad();
        LeanTween.value(gameObject, color, transparent, _fadeTime)
            .setDelay(fadeDelay)
            .setOnUpdate((Color value) => { _label.color = value; })
            .setOnComplete(() => { Destroy(gameObject); });
    }

    public void Show(string text, float offsetY)
    {
        Show(text, Color.white, offsetY);
    }

    public void Show(string text, Color color)
    {
        Show(text, color, 0f);
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
