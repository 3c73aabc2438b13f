/*
 * Shows the owning player's ball count as a TextMesh and scales it out and back in around turns.
 * Start subscribes to the game-start, ball-fired and turn-change events. The text hides once no
 * balls remain to shoot. When the turn passes to another player type, it refreshes the count, pops
 * up "+N" for the balls gained since the last refresh, and scales back in. _lastCount stores the
 * ammo at each refresh so the gain can be computed.
 */
using UnityEngine;

public class AvailableBallsText : MonoBehaviour {
    [SerializeField] private TextMesh _plusXText;
    [SerializeField] private Vector3 _plusXFromPosition;
    [SerializeField] private Vector3 _plusXToPosition;
    [SerializeField] private AnimationCurve _plusXFadeAnimationCurve;
    [SerializeField] private float _plusXTime;

    private TextMesh countText;
    private Vector2 originalScale;
    private bool isHidden;
    private Vector2 hiddenScale = Vector2.zero;
    /// <summary>
    /// Scale change per second used by MoveTowards in both effects.
    /// </summary>
    private float animationVelocity = 0.4f;

    /// <summary>
    /// Ammo at the last refresh; the "+N" popup shows the difference from it.
    /// </summary>
    int _lastCount = 0;

    PlayerController _player;
    
    void Awake () {
        // Looked up on a parent, so this object must sit under a PlayerController.
        _player = GetComponentInParent<PlayerController>();
        countText = GetComponent<TextMesh>();
        originalScale = transform.localScale;
    }

    void Start() {
        GameManager.instance.onGameStarted += OnGameStarted;
        _player.shootHandler.onBallFired += ShootHandlerBallFired;
        GameManager.instance.onTurnChanged += OnTurnChanged;
    }

    private void OnGameStarted(PlayerController localPlayer) {
        countText.color = ArenaSkinManager.instance.currentSkin.textColor;

        UpdateCount(_player.shootHandler.ammos);
        _lastCount = _player.shootHandler.ammos;

        if (_plusXText != null)
        {
            _plusXText.gameObject.SetActive(false);
        }
    }

    private void ShootHandlerBallFired(int ballsToShoot, PlayerController player) {
        UpdateCount(ballsToShoot);
        // The isHidden check stops the hide from restarting on every later shot.
        if (!isHidden && player.shootHandler.ballsToShoot == 0) {
            Hide();
        }
    }

    private void OnTurnChanged(PlayerType type) {
        if (type != _player.Type)
        {
            if (_plusXText != null)
            {
                // For example, ammos 12 with _lastCount 10 shows "+2"; a zero or negative
                // difference is dropped by ShowPlusXAnimation.
                ShowPlusXAnimation(_player.shootHandler.ammos - _lastCount);
            }

            UpdateCount(_player.shootHandler.ammos);
            _lastCount = _player.shootHandler.ammos;
            if (isHidden) {
                Show();
            }
        }
    }

    private void ShowPlusXAnimation(int x)
    {
        if (x <= 0) return;

        _plusXText.text = "+" + x;
        SetPlusXAlpha(0);
        _plusXText.gameObject.SetActive(true);
        // Start and end positions are negated when the network view is rotated.
        _plusXText.transform.localPosition = NetworkGame.IsRotated ? -_plusXFromPosition : _plusXFromPosition;
        LeanTween.moveLocal(_plusXText.gameObject, NetworkGame.IsRotated ? -_plusXToPosition : _plusXToPosition, _plusXTime);
        // Alpha goes from 0 to 1 over _plusXTime, shaped by the curve, and the text is deactivated
        // when the tween completes.
        LeanTween.value(0f, 1f, _plusXTime).setOnUpdate(SetPlusXAlpha).setOnComplete(() => { _plusXText.gameObject.SetActive(false); }).setEase(_plusXFadeAnimationCurve);
    }

    private void SetPlusXAlpha(float alpha)
    {
        var color = _plusXText.color;
        color.a = alpha;
        _plusXText.color = color;
    }

    private void UpdateCount(int count) {
        countText.text = count.ToString();
    }

    public void Reset() {
        UpdateCount(_player.shootHandler.ammos);
        _lastCount = _player.shootHandler.ammos;
        if (isHidden) {
            Show();
        }
    }

    public void OnEnable() {
        UpdateCount(_player.shootHandler.ammos);
        Show();
    }

    public void Hide() {
        isHidden = true;
        // Coroutines cannot start on an inactive object, so the scale snaps to hidden instead.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(HideEffect());
        }
        else {
            transform.localScale = hiddenScale;
        }
    }

    public void Show() {
        if (gameObject.activeInHierarchy) {
            StartCoroutine(ShowEffect());
        }
        else {
            transform.localScale = originalScale;
            isHidden = false;
        }
    }

    System.Collections.IEnumerator HideEffect() {
        var targetScale = hiddenScale;
        // MoveTowards lands exactly on the target, so the loop ends; only x and y are compared.
        while ((Vector2)transform.localScale != targetScale) {
            transform.localScale = Vector2.MoveTowards(transform.localScale, targetScale, Time.deltaTime * animationVelocity);
            yield return new WaitForEndOfFrame();
        }
    }

    System.Collections.IEnumerator ShowEffect() {
        // Waits until the player's balls container is empty before clearing isHidden and growing
        // back.
        while (_player.ballsContainer.childCount() > 0) {
            yield return new WaitForEndOfFrame();
        }

        isHidden = false;

        while ((Vector2)transform.localScale != originalScale) {
            transform.localScale = Vector2.MoveTowards(transform.localScale, originalScale, Time.deltaTime * animationVelocity);
            yield return new WaitForEndOfFrame();
        }
    }
}
