/*
 * Serializable tween settings for a window: its type, duration and easing curve.
 */
using System;
using UnityEngine;
using ZenleRix;

[Serializable]
public class UITweenForWindowInfo
{
	public UITweenForWindowType TweenType;
	public float Time;
	public AnimationCurve Easing;
}
