using System.Collections.Generic;
using UnityEngine;

public class DotGenerator : MonoBehaviour
{
	[SerializeField]
	private int _dotCount;

	[SerializeField]
	private float _startPosition;

	[SerializeField]
	private Vector2 _dotSize;

	[SerializeField]
	private Vector2 _gapSize;

	[SerializeField]
	private GameObject _dotPrefab;

	private List<GameObject> _dots = new List<GameObject>();

	private bool _initialized;

	private void Init()
	{
		for (int i = 0; i < _dotCount; i++)
		{
			GameObject dot = Object.Instantiate(_dotPrefab, base.transform);
			_dots.Add(dot);
			// Dots are stacked along local y, spaced by the gap's x component until UpdateView
			// first runs.
			dot.transform.localPosition = new Vector2(0f, _startPosition + i * _gapSize.x);
			dot.transform.localScale = new Vector2(_dotSize.x, _dotSize.y);
		}
	}

	/// <summary>
	/// Dots are created lazily on the first call, so calling this before Start is fine.
	/// </summary>
	public void UpdateView(float value)
	{
		if (!_initialized)
		{
			Init();
			_initialized = true;
		}
		for (int i = 0; i < _dotCount; i++)
		{
			// value 0 gives gap x and size x, and 1 gives gap y and size y. For example, start 0,
			// gap (10,20) and value 0.5 put dot 2 at y 30.
			_dots[i].transform.localPosition = new Vector2(0f, _startPosition + i * Mathf.Lerp(_gapSize.x, _gapSize.y, value));
			float size = Mathf.Lerp(_dotSize.x, _dotSize.y, value);
			_dots[i].transform.localScale = new Vector3(size, size, size);
		}
	}

	public void OnDestroy()
	{
		foreach (GameObject dot in _dots)
		{
			Object.Destroy(dot);
		}
	}
}
