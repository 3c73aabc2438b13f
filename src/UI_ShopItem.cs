/*
 * Base shop-entry component: Awake caches its Image and RectTransform so that they are set before
 * Start calls UpdateItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ShopItem : MonoBehaviour {

    protected Image image;
    protected RectTransform rect;

    void Awake() {
        image = GetComponent<UnityEngine.UI.Image>();
        rect = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start() {
        UpdateItem();
    }


    /// <summary>
    /// Does nothing here; an override runs once from Start, after Awake has set image and rect.
    /// </summary>
    public virtual void UpdateItem() {

    }
}
