/*
 * Brick whose life is stored in its model's Value, with every change announced through Text. A
 * ball hit on a brick of the current player's type, or on an unowned brick, removes one life and
 * destroys the brick at zero. A hit on the opponent's brick adds one life, capped by the shooter's
 * ammo in BrickLifeCap mode and by MaxLife otherwise, where a border marks a full brick. Bombs
 * halve own bricks and refill enemy ones. Colour comes from a per-player gradient sampled by life
 * against twice the current wave.
 */
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.Board;
using Assets.Scripts.GameModels;
using ZenleRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Brick : RowObject, IDestroyable, IBumber
{
    /// <summary>
    /// The setter writes the model and raises a Text notification, since Text is derived from Life.
    /// </summary>
    public int Life
    {
        get { return (int)Model.Value; }
        set
        {
            Model.Value = value;
            NotifyProperty(nameof(Text), Text);
        }
    }

    public Color Color

    {
        get { return color; }

        set
        {
            color = value;
            NotifyProperty(nameof(Color), color);
        }
    }
    


    public string Text
    {
        get
        {
            return Life.ToString();
        }
    }
    /// <summary>
    /// Backed by brickModel, which OnCreated assigns, so OnCreated must run before MaxLife is used.
    /// </summary>
    public int MaxLife
    {
        get
        {
            return brickModel.MaxValue;
        }
        set
        {
            brickModel.MaxValue = value;
        }    
    }

    protected BrickObjectModel brickModel;

    public SpriteRenderer spriteRenderer;
    public SpriteRenderer borderSprite;
    public SpriteRenderer alertSprite;
    public TextMeshPro lifeText;


    private Color color;
    /// <summary>
    /// Life is clamped to this value when picking a colour, so every life above 20 gets the colour
    /// of 20.
    /// </summary>
    private const int colorMaxNum = 20;
    private bool isBordered = false;
    private bool isAlert = false;
    private int showAlertPosition;

    public override ObjectType objectType { get { return ObjectType.Brick; } }

    void Start()
    {
    }

    /// <summary>
    /// Caches the model as BrickObjectModel, flips the label on a rotated network view, then sets
    /// the colours and hides the alert.
    /// </summary>
    public override void OnCreated()
    {
        base.OnCreated();
        brickModel = Model as BrickObjectModel;

        if (NetworkGame.IsRotated)
        {
            lifeText.transform.Rotate(0f, 0f, 180f);
        }

        lifeText.text = Life.ToString();
        lifeText.color = ColorsManager.instance.lifeTextColor;
	    SetColorBasedOnLife();
        HideAlert();
    }

	public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);
        CheckTakeDamage(ball);
        // The hit sound plays only when the brick survives; TakeDamage plays the destroy sound
        // itself.
        if (Life != 0)
        {
            SoundManager.instance.PlaySound(SoundId.Block_Hit);
        }
    }

    public void SetNormalLife()
    {
        Life = RowsGenerator.GetBlockHP(logic.CurrentWave);
        HideBorder();
    }

    public void SetDoubleLife()
    {
        Life = (RowsGenerator.GetBlockHP(logic.CurrentWave)) * 2;
        ShowBorder();
    }

    public void CheckTakeDamage(Ball ball)
	{
		// An unowned brick (PlayerType.None) counts as the current player's own.
		if(playerType == logic.CurrentPlayer.Type || playerType == PlayerType.None )
        {
            TakeDamage(ball);
        }
        else
        {
            AddLife(ball);
        }
    }

    public void HitByBomb(Ball ball)
    {
        if (playerType == logic.CurrentPlayer.Type || playerType == PlayerType.None)
        {
            // Integer halving that never goes below 1, so a bomb never destroys a brick: 7 becomes
            // 3, and 1 stays 1.
            Life = Mathf.Max(1, Life/2);
            HideBorder();
        }
        else
        {
            Life = MaxLife;
            ShowBorder();
        }
        
        UpdateLifeText();
    }


    public void TakeDamage(Ball ball)
    {
        // A brick already at zero is refused, which blocks a second destroy.
        if (Life == 0)
        {
            Debug.LogError("Bricks want to be destroyed twice");
            return;
        }

        // Each point of damage also adds one to the shooting player's score.
        Life--;
        ball.player.Score++;
        if (Life <= 0)
        {
            CheckIsLastOfBricks();

            // The particle and the sound play only when FPSCounter.GamesRunsOK is true; the brick
            // is destroyed either way.
            if (FPSCounter.GamesRunsOK)
            {
                InstantiateDestroyParticle();

                SoundManager.instance.PlaySound(SoundId.Block_Destroy);
            }

            DestroySelf();
        }
        else
        {
            // A surviving brick drops its border because it is no longer at full life.
            HideBorder();
            if(FPSCounter.GamesRunsOK)
                StartCoroutine(DamageColorEffect());
            UpdateLifeText();
            lifeText.color = ColorsManager.instance.lifeTextColor;
        }
    }

    /// <summary>
    /// In BrickLifeCap mode, life cannot exceed the current player's ammo, and no border is shown:
    /// with 5 ammo, a brick at 5 goes to 6 and is set back to 5. Otherwise, reaching MaxLife clamps
    /// life there and shows the border.
    /// </summary>
    public void AddLife(Ball ball)
    {
        Life++;
        ball.player.Score++;    
        if(GameManager.instance.mode.HasFlag(GameModes.BrickLifeCap))
        {
            if (Life > logic.CurrentPlayer.shootHandler.ammos)
                Life = logic.CurrentPlayer.shootHandler.ammos;
        }
        else
        {
            if (Life >= MaxLife)
            {
                Life = MaxLife;
                ShowBorder();
            }
        }

        if (FPSCounter.GamesRunsOK)
            StartCoroutine(DamageColorEffect());

        UpdateLifeText();
        lifeText.color = ColorsManager.instance.lifeTextColor;
    }

    /// <summary>
    /// t = min(Life, 20) / (2 · maxValue). A negative maxValue means the current wave. Example:
    /// wave 5 and life 4 give t = 4 / 10 = 0.4.
    /// </summary>
    private Color getTargetColorBasedOnLife(int maxValue = -1)
    {
        if (maxValue < 0)
            maxValue = logic.CurrentWave;

        var maxValueWithColorMax = maxValue * 2;
        var localLife = Life < colorMaxNum ? Life : colorMaxNum;

        float t = localLife / ((float)maxValueWithColorMax);

        Color targetColor;
        // The local player's bricks use the bottom gradient; all others use the top one.
        if (Parent.player.IsLocal)
            targetColor = ColorsManager.instance.bottomBrickColor.Evaluate(t);
        else
            targetColor = ColorsManager.instance.topBrickColor.Evaluate(t);

        return targetColor;
    }

    /// <summary>
    /// colorTransitionVelocity works as a duration: lerper grows by deltaTime / 0.1 each frame, so
    /// the fade from white to the target colour takes about 0.1 seconds.
    /// </summary>
    IEnumerator DamageColorEffect()
    {
        var targetColor = getTargetColorBasedOnLife(-1);

        var lerper = 0f;
        var colorTransitionVelocity = 0.1f;
        while (lerper < 1f)
        {
            lerper += Time.deltaTime / colorTransitionVelocity;
            spriteRenderer.color = Color.Lerp(Color.white, targetColor, lerper);
            yield return new WaitForEndOfFrame();
        }
    }

    void InstantiateDestroyParticle()
    {
        // The particle takes the brick's current sprite colour as its start colour.
        var particleInstance = GameObject.Instantiate(EffectPool.instance.hitParticleNone, this.transform.position, Quaternion.identity);
        var main = particleInstance.GetComponent<ParticleSystem>().main;
        main.startColor = new ParticleSystem.MinMaxGradient(spriteRenderer.color);
    }

    void UpdateLifeText()
    {
        lifeText.text = Life.ToString();
    }

    /// <summary>
    /// Turns the brick by a random multiple of 90 degrees, then resets the label to an upright
    /// world rotation, flipped when the network view is rotated.
    /// </summary>
    void setHalfBrickRotation()
    {
        var random = RowsGenerator.Random.Next(0, 4);
        transform.Rotate(0f, 0f, random * 90);

        lifeText.transform.eulerAngles = Vector3.zero;
        if (NetworkGame.instance != null)
        {
            if (NetworkGame.IsRotated)
            {
                lifeText.transform.Rotate(0f, 0f, 180f);
            }
        }
    }

    public void SetColorBasedOnLife()
    {
        if (lifeText == null)
        {
            Debug.LogError(Parent.position + "  " + position + "  " + Parent.player.Type);
        }
        else
        {
            lifeText.color = ColorsManager.instance.lifeTextColor;

            spriteRenderer.color = getTargetColorBasedOnLife();

            // The alert sprite uses a smaller scale, min(wave · 0.5, wave - 1) truncated to int.
            // Wave 4 gives 2, so t = life / 4 instead of life / 8, and the alert colour moves
            // along the gradient twice as fast.
            alertSprite.color = getTargetColorBasedOnLife((int) Mathf.Min(logic.CurrentWave * 0.5f, logic.CurrentWave - 1));
        }
    }
    /// <summary>
    /// A negative factor scales each channel toward black; a positive one moves it toward white by
    /// that fraction. For r = 0.5, a factor of -0.2 gives 0.4 and 0.2 gives 0.6. Alpha is kept.
    /// </summary>
    public static Color ChangeColorBrightness(Color color, float correctionFactor)
    {
        float red = color.r;
        float green = color.g;
        float blue = color.b;

        if (correctionFactor < 0)
        {
            correctionFactor = 1 + correctionFactor;
            red *= correctionFactor;
            green *= correctionFactor;
            blue *= correctionFactor;
        }
        else
        {
            red = (1 - red) * correctionFactor + red;
            green = (1 - green) * correctionFactor + green;
            blue = (1 - blue) * correctionFactor + blue;
        }

        return new Color(red, green, blue, color.a);
    }
    /// <summary>
    /// Acts only when the border is inactive, and never borders a brick of the current player's
    /// type.
    /// </summary>
    public void ShowBorder()
    {
        if (borderSprite != null && borderSprite.gameObject.activeSelf == false)
        {
            if (playerType == logic.CurrentPlayer.Type)
                return;

            isBordered = true;
            borderSprite.gameObject.SetActive(true);
        }

    }

    public void HideBorder()
    {
        if (borderSprite != null && borderSprite.gameObject.activeSelf == true)
        {
            isBordered = false;
            borderSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only at full life: it hides the border on the current player's bricks and shows it on
    /// the others.
    /// </summary>
    public void UpdateBorder()
    {
        if (Life >= MaxLife)
        {
            if (playerType == logic.CurrentPlayer.Type)
            {
                HideBorder();
            }
            else
            {
                ShowBorder();
            }
        }
    }

    /// <summary>
    /// The activeSelf guard means the row position is recorded and the brick is registered with the
    /// manager only once per activation.
    /// </summary>
    public void ShowAlert()
    {
        if (alertSprite != null && alertSprite.gameObject.activeSelf == false)
        {
            isAlert = true;
            showAlertPosition = Parent.position;

            alertSprite.gameObject.SetActive(true);

            

            Parent.manager.AddAlertedBrick(this);
        }
    }

    public void HideAlert()
    {
        if (alertSprite != null && alertSprite.gameObject.activeSelf)
        {
            isAlert = false;
            alertSprite.gameObject.SetActive(false);
        }
    }

    public void CheckIsLastOfBricks()
    {
        var bricksNum = Parent.GetBricksNum();
        if (bricksNum <= 1)
        {
        }
    }


}
