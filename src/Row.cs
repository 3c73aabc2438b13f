using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameModels;
using ZenleRix;
using UnityEngine;

/// <summary>
/// One row of a player's board: up to nine row objects side by side. A row is made at the centre
/// line (position 0) and every MoveDown takes it one step further towards its owner's base
/// (down for Bottom, up for Top). The objects are children of the row, so they move with it.
/// </summary>
public class Row : MonoBehaviour, IEnumerable<RowObject>
{
    /// <summary>
    /// Seconds one step down takes.
    /// </summary>
    public const float MoveDownTime = 0.3f;

    public RowsManager manager;
    public PlayerController player;

    /// <summary>
    /// Steps from the centre line.
    /// </summary>
    public int position;

    private readonly List<RowObject> objects = new List<RowObject>();

    public bool isScrollingDown { get; private set; }

    /// <summary>
    /// Row objects as models, in the order they were added; a brick's value is its current life.
    /// </summary>
    public RowModel Model
    {
        get
        {
            return new RowModel
            {
                Position = position,
                objects = LiveObjects().Select(o => o.Model).ToList()
            };
        }
    }

    /// <summary>
    /// A new empty row at the centre line, appended to the manager's rows. Rows left empty by
    /// earlier turns are cleared away first.
    /// </summary>
    public static Row CreateRow(RowsManager manager)
    {
        foreach (var emptyRow in manager.rows.Where(r => r != null && !r.Any()).ToList())
            emptyRow.DestroyThisRow();

        return CreateRow(manager, 0);
    }

    /// <summary>
    /// A row rebuilt from a model: its position and every object in it.
    /// </summary>
    public static Row CreateRow(RowsManager manager, RowModel model)
    {
        var row = CreateRow(manager, model.Position);
        foreach (var objectModel in model.objects)
            row.AddRowObject(objectModel);
        return row;
    }

    private static Row CreateRow(RowsManager manager, int position)
    {
        GameObject prefab = EffectPool.instance != null ? EffectPool.instance.Row : null;
        if (prefab == null)
            prefab = Resources.Load<GameObject>("Row");

        Row row;
        if (prefab != null)
        {
            var go = Instantiate(prefab);
            row = go.GetComponent<Row>();
            if (row == null)
                row = go.AddComponent<Row>();
        }
        else
        {
            row = new GameObject("Row").AddComponent<Row>();
        }

        row.manager = manager;
        row.player = manager.player;
        row.position = position;
        row.transform.SetParent(manager.transform, true);
        row.transform.rotation = Quaternion.identity;
        row.transform.position = row.PositionOf(position);

        manager.rows.Add(row);
        return row;
    }

    /// <summary>
    /// Makes the object of the model (nothing for Empty) in its slot and tells it it was created.
    /// </summary>
    public void AddRowObject(RowObjectModel model)
    {
        if (model == null || model.Type == ObjectType.Empty)
            return;

        var rowObject = RowObject.CreateRowObject(model);
        if (rowObject == null)
        {
            Debug.LogError("[Row] No prefab RowObjects/" + model.Type);
            return;
        }

        rowObject.logic = manager.logic;
        rowObject.transform.SetParent(transform, true);
        var scale = RowsGenerator.calculatedBrickScale;
        rowObject.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        rowObject.transform.position = new Vector3(SlotX(model.Position), transform.position.y, transform.position.z);

        Add(rowObject);
        rowObject.OnCreated();
    }

    public void Add(RowObject rowObject)
    {
        if (rowObject == null || objects.Contains(rowObject))
            return;

        if (rowObject.logic == null)
            rowObject.logic = manager.logic;
        objects.Add(rowObject);
    }

    /// <summary>
    /// Takes the object off the board. Its colliders stop at once, so balls looking for a new
    /// target pass where it was; the object itself goes at the end of the frame. A second call
    /// for the same object does nothing.
    /// </summary>
    public void Remove(RowObject rowObject)
    {
        if (!objects.Remove(rowObject))
            return;
        if (rowObject == null)
            return;

        foreach (var collider in rowObject.GetComponentsInChildren<Collider2D>(true))
            collider.enabled = false;

        Destroy(rowObject.gameObject);
    }

    /// <summary>
    /// Moves the row one step towards its owner's base.
    /// </summary>
    public IEnumerator MoveDown()
    {
        isScrollingDown = true;
        position++;

        var start = transform.position;
        var end = PositionOf(position);
        float time = 0f;

        while (time < MoveDownTime)
        {
            yield return null;
            time += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, time / MoveDownTime);
        }

        transform.position = end;
        isScrollingDown = false;
    }

    /// <summary>
    /// Removes the row and everything in it from the board.
    /// </summary>
    public void DestroyThisRow()
    {
        foreach (var rowObject in LiveObjects())
        {
            foreach (var collider in rowObject.GetComponentsInChildren<Collider2D>(true))
                collider.enabled = false;
        }
        objects.Clear();

        if (manager != null)
            manager.rows.Remove(this);

        Destroy(gameObject);
    }

    /// <summary>
    /// Calls the action on every object of type T; objects removed meanwhile are still visited.
    /// </summary>
    public void ForEach<T>(Action<T> action) where T : class
    {
        foreach (var rowObject in LiveObjects())
        {
            var item = rowObject as T;
            if (item != null)
                action(item);
        }
    }

    public int GetBricksNum()
    {
        return LiveObjects().Count(o => o is Brick);
    }

    public IEnumerator<RowObject> GetEnumerator()
    {
        return LiveObjects().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// A snapshot of the objects still alive, safe to walk while objects are removed.
    /// </summary>
    private List<RowObject> LiveObjects()
    {
        return objects.Where(o => o != null).ToList();
    }

    private static float StepSize
    {
        get { return RowsGenerator.sideSize + RowsGenerator.spaceBetweenEachBrick; }
    }

    /// <summary>
    /// Row 0 lies on the centre line between the two bases.
    /// </summary>
    private Vector3 PositionOf(int rowPosition)
    {
        var centre = GameBounds.instance.centerLeftCorner();
        float direction = player != null && player.Type == PlayerType.Top ? 1f : -1f;
        return new Vector3(0f, centre.y + direction * rowPosition * StepSize, 0f);
    }

    /// <summary>
    /// Centre x of slot 0..8: the slots fill the width between the side walls with an equal gap
    /// before, between and after them.
    /// </summary>
    private static float SlotX(int slot)
    {
        float left = GameBounds.instance.topLeftCorner().x;
        float side = RowsGenerator.sideSize;
        return left + RowsGenerator.spaceBetweenEachBrick + side / 2f + slot * (side + RowsGenerator.spaceBetweenEachBrick);
    }
}
