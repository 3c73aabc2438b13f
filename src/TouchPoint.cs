/*
 * Shows a marker at the touch position while the local player drags, and hides it when dragging
 * stops, the turn changes or the game ends. Visibility is animated by scaling between zero and the
 * editor-set scale. Show and Hide stop any running animation before starting their own. The
 * position is taken only on the first Show after a Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchPoint : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one stored.
	/// </summary>
	public static TouchPoint instance;
	private Vector2 originalScale;
	private Vector3 originalPosition;
	private bool isShowing;
	private float spawnVelocity = 10f;
	private bool canSetNewTouchPoint;

	private void Awake() {
		instance = this;
		canSetNewTouchPoint = true;
		originalPosition = transform.position;
		originalScale = transform.localScale;
		// Starts hidden; originalScale keeps the target size for ShowAnimation.
		transform.localScale = Vector2.zero;
	}

	private void Start() {
		GameManager.instance.onGameStarted += OnGameStarted;
		GameManager.instance.onGameEnd += OnGameEnd;
		GameManager.instance.onTurnChanged += OnTurnChanged;
	}

	private void OnTurnChanged(PlayerType type) {
		Hide();
	}

	private void OnGameEnd(PlayerController localPlayer, GameResultType gameResultType) {
		Hide();

		// Pairs with the subscription in OnGameStarted, so the handler is not added twice across
		// games.
		localPlayer.dragHandler.onDragingChange -= DragHandlerOnDragingChange;
	}

	private void OnGameStarted(PlayerController localPlayer) {
		localPlayer.dragHandler.onDragingChange += DragHandlerOnDragingChange;
	}

	private void DragHandlerOnDragingChange(bool isDragging) {
		if (isDragging) {
			Show();
		} else {
			Hide();
		}
	}

	public void Show() {
		StopAllCoroutines();

		isShowing = true;

		// Keeps the marker where dragging began: further Show calls do not move it until Hide
		// resets the flag.
		if (canSetNewTouchPoint) {
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			touchPosition.z = originalPosition.z;
			transform.position = touchPosition;
		}

		canSetNewTouchPoint = false;
		StartCoroutine(ShowAnimation());
	}

	public void Hide() {
		isShowing = false;
		canSetNewTouchPoint = true;
		StopAllCoroutines();

		StartCoroutine(HideAnimation());
	}

	private IEnumerator ShowAnimation() {
		while ((Vector2) transform.localScale != originalScale) {
			// MoveTowards changes the scale by spawnVelocity units per second. Growing from zero
			// to (1, 1) covers about 1.41, which takes roughly 0.14 s at 10.
			transform.localScale = Vector2.MoveTowards(transform.localScale, originalScale, spawnVelocity * Time.deltaTime);

			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}

	private IEnumerator HideAnimation() {
		while ((Vector2) transform.localScale != Vector2.zero) {
			transform.localScale = Vector2.MoveTowards(transform.localScale, Vector2.zero, spawnVelocity * Time.deltaTime);

			yield return new WaitForEndOfFrame();
		}

		yield return null;
	}
}
