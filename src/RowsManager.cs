/*
 * Owns one player's Row objects. It creates rows through a RowsGenerator built in Start, moves
 * them down and raises onEndOfScrolling once scrolling finishes, resets them, and answers queries
 * about their contents. The Model getter takes a PlayerBoard snapshot of the rows, and the setter
 * destroys the current rows without ending the game before rebuilding them from the snapshot.
 * alertedBricks drives player.IsAlerted, which is set when the list gains its first brick and
 * cleared when it empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameModels;
using Assets.Scripts.GameLogicUI.Models;
using Assets.Scripts.Managers;
using ZenleRix;

public class RowsManager : MonoBehaviour
{
	public List<Row> rows;
	public PlayerController player;
	public RowsGenerator Generator { get; private set; }
	public Assets.Scripts.GameLogic logic;

    public List<RowObject> alertedBricks = new List<RowObject>();

    public event System.Action<PlayerController> onEndOfScrolling;
	public RowsManager(){}

	public Assets.Scripts.GameModels.PlayerBoard Model
	{
		get
		{
			// Each read builds a new PlayerBoard from the current rows.
			return new Assets.Scripts.GameModels.PlayerBoard()
			{
				Rows = rows.Select(s=>s.Model).ToList()
			};
		}

		set
		{
			// Reset(false) clears the rows but leaves the player's IsAlerted flag unchanged.
			Reset(false);
		    foreach (var rowModel in value.Rows)
		    {
		        Row.CreateRow(this,rowModel);
		    }

		}
	}

	void Awake()
	{
		// When no player is assigned, the first PlayerController found among the parents is used.
		if (player == null)
			player = GetComponentInParent<PlayerController>();

		rows = new List<Row>();
	}

	void Start()
	{
		// Generator exists only after Start, by which time Awake has resolved player.
		Generator = new RowsGenerator(this,player);
	}

    public void CreateNewRow()
    {
        // The local player's rows and the opponent's rows play different sounds.
        Singleton<SoundManager>.instance.PlaySound(player.IsLocal? SoundId.CreateNewRow : SoundId.CreateEnemyRow);

        Generator.GenerateRow(this.logic);
    }

	public void CreateCustomRow(List<RowObjectModel> elements)
	{
		Generator.GenerateCustomRow (this.logic, elements);
	}
	   
	public void RefreshBrickColors()
	{
		foreach(var row in rows)
        {
            row.ForEach((Brick brick )  => {
               brick.SetColorBasedOnLife();
            });
        }
	}

    /// <summary>
    /// Updates the border of all the bricks
    /// </summary>
    public void RefreshBorder()
    {
        foreach (var row in rows)
        {
            row.ForEach((Brick brick) => {
                brick.UpdateBorder();
            });
        }
    }

    public void MoveRowsDown()
	{
        foreach(Row row in rows)
        {
            if (row != null)
                StartCoroutine(row.MoveDown());
        }
        // The waiting coroutine is started after every row's move has begun.
        StartCoroutine(WaitForEndOfScrolling());
	}
    private IEnumerator WaitForEndOfScrolling()
    {
        if (rows.Count > 0)
        {
            // Only the last row's isScrollingDown is polled, once per frame; with no rows, the
            // event fires at once.
            while (rows[rows.Count - 1].isScrollingDown == true)
                yield return new WaitForEndOfFrame();
        }

        if (this.onEndOfScrolling != null)
        {
            this.onEndOfScrolling(player);
        }
    }
	public void Reset(bool endGame = true)
	{
		// Stops pending move and wait coroutines, so no end-of-scrolling notice follows a reset.
		StopAllCoroutines();

        // The loop runs over a copy, so it is unaffected if destroying a row changes this.rows.
        var copyRows = new List<Row>(this.rows);
        this.alertedBricks.Clear();
        if (endGame)
        {
            player.IsAlerted = false;
        }
        foreach (Row row in copyRows)
		{
			row.DestroyThisRow();
		}
	}

	public List<T> GetObjectsOfType<T>(List<T> list = null) where T:class
	{
		// Passing a list appends the results to it instead of allocating a new one.
		if(list == null)
			list = new List<T>();
		
		foreach(var row in rows)
		{
			list.AddRange(
				row.Select(elem=>elem as T).Where(s=>s != null).ToList()
			);
		}
		
		return list;
	}

    public void AddAlertedBrick(Brick brick)
    {
        this.alertedBricks.Add(brick);
        brick.onDestroy += RemoveBrickFromAlertedBricks;
        // Only the first alerted brick raises the flag; RemoveBrickFromAlertedBricks clears it
        // when the last one is removed.
        if (this.alertedBricks.Count == 1)
        {
            player.IsAlerted = true;
        }
    }
    private void RemoveBrickFromAlertedBricks(RowObject brick)
    {
        this.alertedBricks.Remove(brick);
        brick.onDestroy -= RemoveBrickFromAlertedBricks;
        if (this.alertedBricks.Count == 0)
        {
            player.IsAlerted = false;
        }
    }

    public int GetObjectCount<T> () where T : RowObject
    {
        int count = 0;

        foreach (var row in rows)
        {
            // Counts only the objects that ForEach<T> visits for type T.
            row.ForEach<T>((T s) => {
                          count ++;
            });
        }

        return count;
    }
}
