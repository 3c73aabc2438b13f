/*
 * Moves a ball from hit point to hit point. Shoot creates a BallPhysics from the current position,
 * and Bounce asks it for the next hit and starts GoToTarget. GoToTarget steps toward the hit each
 * fixed update, reports the collision, notifies the target and bounces again. If the target is
 * destroyed mid-flight, its callback stops the movement and recomputes the hit from the current
 * position. Brick and wall hits count against Life: they fade the sprite and destroy the ball once
 * Life is used up.
 */
using Assets.ZenleRix;
using Assets.Scripts.Board.Ball;
using Assets.Scripts.GameModels;
using Core.InitData;
using ZenleRix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour {

    private float radius = 0.1f;
    public float Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
            // Visual scale is the base scale times the size, so a size of 1.5 gives 0.3 on each
            // axis.
            _spriteRenderer.transform.localScale = _baseSpriteScale * _size;
        }
    }
    public Vector3 FinalScale => _baseSpriteScale * Size;
    public Sprite BallSprite {
        get
        {
            return _spriteRenderer.sprite;
        }
        set
        {
            _spriteRenderer.sprite = value;
        }
    }
    /// <summary>
    /// Collision radius is 0.1 times Size, so a size of 2 gives 0.2; Shoot reads it once when
    /// creating BallPhysics.
    /// </summary>
    public float RadiusForCollisions => (radius * this.Size);
    private float velocity = 10;
    private float pointerReturnVelocity = 8;

    public bool IsVisible = true;
    public bool IsLocked = true;
    public string Name = "A Ball";
    public int Life = 5;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    private Vector3 _baseSpriteScale = new Vector3(0.2f, 0.2f, 0.2f);
    private float _size = 1;
    public int Price = 100;
    public Color MainColor = Color.black;
    public Color WaitColor = Color.yellow;

    /// <summary>
    /// Consecutive wall-only hits; a non-wall collision or Reset sets it back to zero.
    /// </summary>
    int boundOnlyHits = 0;
    int bricksHits = 0;

    bool collidedWithSomething = false;
    bool returningToPointer = false;
    public PlayerController player;

    public bool IsUnlockedByDefault;

    WaitForFixedUpdate fixedUpdate = new WaitForFixedUpdate();

    [SerializeField] private AnimationCurve _pulsationCurve;

    [HideInInspector]
    public BallAbilityType abilityType;
    public BallAbility ability;
    public float Spinning;

    Vector3 currentDirection;
    Transform trans;
    BallPhysics ballPhysics;
    BallPhysics.BallHitInfo target;
    SpriteRenderer sprite;
    /// <summary>
    /// Cached position that GoToTarget advances and copies into the transform.
    /// </summary>
    Vector3 currentPosition;
    bool _isPulsating;

    private void Awake() {
        trans = transform;
        currentPosition = trans.position;
        ability = GetComponentInChildren<BallAbility>();
        if (ability == null) {
            abilityType = BallAbilityType.none;
        }
        else {
            abilityType = ability.type;
        }
        if (sprite == null) {
            sprite = GetComponentInChildren<SpriteRenderer>();
        }
    }

    public void Shoot(Vector3 direction) {
        SoundManager.instance.PlaySound(SoundId.Ball_Shoot);
        ballPhysics = new BallPhysics(currentPosition, direction, RadiusForCollisions);
        Bounce();
    }

    void Bounce(bool recompute = false) {
        // Unregisters from the previous target so its later destruction does not trigger a
        // recompute.
        if (target != null) {
            target.UnRegister(OnCurrentTargetDestroyed);
        }
        // With recompute set, the hit is re-derived from the current position instead of advancing
        // to the next hit.
        target = recompute ? ballPhysics.RecomputeCurrentHitInfoFrom(currentPosition) : ballPhysics.GetNextHitInfo();
        target.Register(OnCurrentTargetDestroyed);
        StartCoroutine(GoToTarget());
    }

    private void OnCurrentTargetDestroyed(RowObject destroyedTarget) {
        // Unity's == reports a destroyed object as null, and the callback can arrive after the
        // ball is gone.
        if (this == null) {
            return;
        }
        // Stops the running GoToTarget so that only one coroutine moves the ball.
        StopAllCoroutines();
        Bounce(recompute: true);
    }

    IEnumerator GoToTarget() {
        while (currentPosition != target.position) {
            yield return fixedUpdate;
            // Each step covers BallSpeed times 10 times deltaTime; with BallSpeed 1 and a 0.02 s
            // step, that is 0.2 units.
            trans.position = currentPosition = Vector3.MoveTowards(currentPosition, target.position, GameManager.instance.BallSpeed * velocity * Time.deltaTime);
            if (Spinning != 0) {
                trans.Rotate(0, 0, Spinning);
            }
        }
        // The target is unregistered before HitByBall, so destroying it during the hit does not
        // start a second bounce.
        OnChildCollisionEnter2D(target.targetCollider);
        target.UnRegister(OnCurrentTargetDestroyed);
        target.HitByBall(this);
        if (!returningToPointer) {
            Bounce();
        }
    }

    public void DestroyBall(bool withParticle = false) {
        if (target != null) {
            target.UnRegister(OnCurrentTargetDestroyed);
        }

        // The particle and sound play only when requested and when FPSCounter.GamesRunsOK is true.
        if (withParticle && FPSCounter.GamesRunsOK) {
            InstantiateDestroyParticle();
            SoundManager.instance.PlaySound(SoundId.Ball_Destroy);
        }

        Destroy(this.gameObject);
    }

    public IEnumerator DestroyBallDelay(float sec)
    {
        yield return new WaitForSeconds(sec);
        DestroyBall(false);
    }

    public void OnChildCollisionEnter2D(Collider2D coll) {
        collidedWithSomething = true;

        if (returningToPointer) return;

        if (coll == null) {
            return;
        }

        if (coll.gameObject.tag == "Brick" || coll.transform.parent.tag == "GameBounds") {
            bricksHits++;
            // Alpha fades linearly toward 0.1. With Life 5, two hits give 0.9*3/5+0.1 = 0.64, and
            // five hits give 0.1.
            sprite.color = new Color(
                sprite.color.r,
                sprite.color.g,
                sprite.color.b,
                0.9f * Mathf.Max(Life - bricksHits, 0) / (Life) + 0.1f);
        }

        // The ball is destroyed once its hits reach Life, unless the game mode has the
        // UnlimitedBallsLife flag.
        if (bricksHits >= Life && !GameManager.instance.mode.HasFlag(GameModes.UnlimitedBallsLife)) {
            DestroyBall(true);
            return;
        }

        if (coll.transform.parent.tag == "GameBounds") {
            SoundManager.instance.PlaySound(SoundId.Ball_Wall);
            boundOnlyHits += 1;
        }
        else {
            boundOnlyHits = 0;
        }
    }

    public void SetNextDirection(Vector3 direction) {
        // Writes to the current hit info, so it needs a target, which exists only after Shoot.
        target.nextDirection = direction;
    }

    public void Reset() {
        boundOnlyHits = 0;
    }

    void InstantiateDestroyParticle() {
        var particle = Instantiate(EffectPool.instance.hitParticleBall, transform.position, Quaternion.identity);
        var main = particle.GetComponent<ParticleSystem>().main;
        main.startColor = new ParticleSystem.MinMaxGradient(MainColor);
    }

    public void ChangeColorToWait() {
        sprite.color = WaitColor;
    }

    public void StartPulsation()
    {
        if(_isPulsating)
        {
            return;
        }
        _isPulsating = true;
        // Loops the sprite between its scale and 115% along the curve; the flag stops repeated
        // calls from stacking tweens.
        LeanTween.scale(_spriteRenderer.gameObject, Size * 1.15f * _baseSpriteScale, 1).setEase(_pulsationCurve).setLoopClamp();
    }

    public void EndPulsation()
    {
        if(!_isPulsating)
        {
            return;
        }
        // Cancels every tween on the sprite object and restores the unpulsed scale.
        LeanTween.cancel(_spriteRenderer.gameObject);
        _spriteRenderer.transform.localScale = _baseSpriteScale * Size;
        _isPulsating = false;
    }
}
