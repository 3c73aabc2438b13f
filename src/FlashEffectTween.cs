using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FlashEffectTween : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve _easingFirst;

	[SerializeField]
	private float _timeFirst = 0.5f;

	[SerializeField]
	private AnimationCurve _easingSecond;

	[SerializeField]
	private float _timeSecond = 0.5f;

	private Image _image;

	private float _imageAlpha;

	public float ImageAlpha
	{
		get
		{
			return _imageAlpha;
		}
		set
		{
			// Only the alpha changes, and the Image's RGB is kept.
			_imageAlpha = value;
			Color color = _image.color;
			color.a = value;
			_image.color = color;
		}
	}

	private void Awake()
	{
		_image = GetComponent<Image>();
	}

	/// <summary>
	/// Every enable replays the flash: alpha goes 0→1 over _timeFirst with the first curve, then
	/// 1→0 over _timeSecond.
	/// </summary>
	private void OnEnable()
	{
		LeanTween.value(base.gameObject, delegate(float alpha)
		{
			ImageAlpha = alpha;
		}, 0f, 1f, _timeFirst).setEase(_easingFirst).setOnComplete((System.Action)delegate
		{
			SecondPart();
		});
	}

	private void SecondPart()
	{
		LeanTween.value(base.gameObject, delegate(float alpha)
		{
			ImageAlpha = alpha;
		}, 1f, 0f, _timeSecond).setEase(_easingSecond);
	}

	private void OnDisable()
	{
		// This cancels both fades on this object, so a re-enable starts again from alpha 0 instead
		// of stacking tweens.
		LeanTween.cancel(base.gameObject);
	}
}
