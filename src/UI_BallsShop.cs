/*
 * Adds ball-specific bound properties to the shop view. The browsed entry follows scroll page
 * changes. The back action returns it to the manager's current ball, and the play action makes it
 * the current ball. The Life, Size and AbilityType setters notify only when the value really
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_BallsShop : UI_Shop
{
    [SerializeField]
    private int _life;
    [SerializeField]
    private float _size;
    [SerializeField]
    private BallAbilityType _abilityType;

    public UI_BallShopItem currentBall;

    public int Life
    {
        get
        {
            return _life;
        }
        set
        {
            if (_life == value)
            {
                return;
            }
            _life = value;
            NotifyProperty("Life", value);
        }
    }

    public float Size
    {
        get
        {
            return _size;
        }
        set
        {
            if (_size == value)
            {
                return;
            }
            _size = value;
            NotifyProperty("Size", value);
        }
    }
    public BallAbilityType AbilityType
    {
        get
        {
            return _abilityType;
        }
        set
        {
            if (_abilityType == value)
            {
                return;
            }
            _abilityType = value;
            NotifyProperty("AbilityType", value);
        }
    }
    public List<UI_BallShopItem> ballsList;

    /// <summary>
    /// Matches by Name, so the first entry with that name wins. If nothing matches, it returns 0
    /// and the shop falls back to the first entry.
    /// </summary>
    public int FindCurBallNum()
    {
        for (int i = 0; i < ballsList.Count; i++)
        {
            if (ballsList[i].ball.Name == BallsManager.instance.currentBall.Name)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Moves the scroll to the equipped ball's page and shows that ball's data.
    /// </summary>
    public override void UpdateShop()
    {
        int i = FindCurBallNum();
        scroll.SetPage(i);
        currentBall = ballsList[i];
        UpdateBallInfo();
    }

    public void UpdateBallInfo()
    {
        // Each assignment goes through a property setter, so only the fields that changed raise a
        // notification.
        IsLocked = currentBall.ball.IsLocked;
        Name = currentBall.ball.Name;
        Life = currentBall.ball.Life;
        Size = currentBall.ball.Size;
        sprite = currentBall.ball.BallSprite;
        Price = currentBall.ball.Price;
        AbilityType = currentBall.ball.abilityType;
    }

    /// <summary>
    /// Driven by scroll page changes; pageIndex indexes ballsList, so page order must match list
    /// order.
    /// </summary>
    public override void OnNumChangeEvent(int pageIndex)
    {
        Num = pageIndex;
        currentBall = ballsList[pageIndex];
        UpdateBallInfo();
    }

    public void OnBackClick()
    {
        currentBall = ballsList[FindCurBallNum()];
        UpdateBallInfo();
    }

    public void OnPlayClick()
    {
        // Makes the browsed ball the manager's current ball, so later FindCurBallNum calls land on
        // it.
        BallsManager.instance.currentBall = currentBall.ball;
    }
}
