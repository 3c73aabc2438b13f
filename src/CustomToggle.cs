using UnityEngine;
using UnityEngine.UI;

public class CustomToggle : MonoBehaviour
{
	[SerializeField]
	private Image _background;

	[SerializeField]
	private RectTransform _knob;

	[SerializeField]
	private Color _offColor;

	[SerializeField]
	private Color _onColor;

	[SerializeField]
	private RectTransform _offPositionRect;

	[SerializeField]
	private RectTransform _onPositionRect;

	/// <summary>
	/// Positions are taken in world space from the two marker rects, so the knob always lands
	/// wherever those markers sit in the current layout.
	/// </summary>
	public void SetInstant(bool isOn)
	{
		_knob.position = (isOn ? _onPositionRect.position : _offPositionRect.position);
		_background.color = (isOn ? _onColor : _offColor);
	}

	public void SetAnimated(bool isOn)
	{
		LeanTween.move(_knob.gameObject, (!isOn) ? _offPositionRect.position : _onPositionRect.position, 0.4f).setEaseInOutCubic();
		// The colour tween starts from the opposite state's colour rather than the current one, so
		// each call begins from a fixed colour.
		LeanTween.value(base.gameObject, isOn ? _offColor : _onColor, isOn ? _onColor : _offColor, 0.4f).setOnUpdate((Color color) =>
		{
			_background.color = color;
		});
	}
}
