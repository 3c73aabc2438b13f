using System.Collections;
using UnityEngine;

public class EmoticonSelectionPanel : MonoBehaviour
{
	private RectTransform _rect;

	public RectTransform Rect => _rect ?? (_rect = GetComponent<RectTransform>());

	public void Show()
	{
		// Alpha is zero while active so the panel stays invisible until the slide starts on the
		// next frame. A hide slide still running is stopped, so it cannot deactivate the panel.
		LeanTween.cancel(base.gameObject);
		GetComponent<CanvasGroup>().alpha = 0f;
		base.gameObject.SetActive(value: true);
		StartCoroutine(ShowCoroutine());
	}

	private IEnumerator ShowCoroutine()
	{
		yield return new WaitForEndOfFrame();
		GetComponent<CanvasGroup>().alpha = 1f;
		// The panel slides from one full height below its anchor (y = -height) up to 0.
		LeanTween.value(Rect.sizeDelta.y, 0f, 0.4f).setEaseInCubic().setOnUpdate(SetAnchoredPosition);
	}

	public void SetAnchoredPosition(float value)
	{
		Vector2 anchoredPosition = Rect.anchoredPosition;
		anchoredPosition.y = 0f - value;
		Rect.anchoredPosition = anchoredPosition;
	}

	public void Hide()
	{
		// This runs the reverse slide, and the panel is deactivated only when the tween completes.
		LeanTween.value(base.gameObject, SetAnchoredPosition, 0f, Rect.sizeDelta.y, 0.4f).setEaseInOutCubic().setOnComplete(delegate
		{
			base.gameObject.SetActive(value: false);
		});
	}
}
