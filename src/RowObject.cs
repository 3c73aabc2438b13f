/*
 * Base for items placed in a Row. Each one wraps a RowObjectModel and is loaded from a Resources
 * prefab named after its ObjectType. Trigger contacts with balls become OnHitByBall calls, which
 * subclasses extend. The parent row and collider are looked up on first use and then cached.
 * DestroySelf removes the object from its row and notifies onDestroy listeners once.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
///     Base class for all Row Objects (includes ball, brick, bonus)
/// </summary>
public abstract class RowObject : ObservableBehaviour, IHitable

{
    //this is to access all models (static and temporary)
    private RowObjectModel model;

    public abstract ObjectType objectType { get; }

    public RowObjectModel Model
    {
        get { return model; }
    }

    public event Action<RowObject> onDestroy;
    public GameLogic logic;

    public event Action onHit;

    public int position
    {
        get { return model.Position; }
    }

    private Row parent;

    public Row Parent
    {
        // Found by searching up the hierarchy, so the object must sit under a Row before first
        // use.
        get { return parent ?? (parent = GetComponentInParent<Row>()); }
    }
    public PlayerType playerType
    {
        get { return Parent.player.Type; }
    }

    private Collider2D collider2d;

    public Collider2D Collider2D
    {
        get { return collider2d ?? (collider2d = GetComponentInChildren<Collider2D>()); }
    }
    public void DestroySelf()
    {
        Parent.Remove(this);
        if (onDestroy != null)
            onDestroy(this);
        // Cleared after raising, so a later DestroySelf call notifies no one again.
        onDestroy = null;
    }

    public void As<T>(Action<T> action) where T : class
    {
        var typed = this as T;
        if (typed != null) action(typed);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Only colliders whose parent is tagged Ball count; the Ball component is then read from
        // the collider's own object.
        if (coll.transform.parent.tag == "Ball")
            OnHitByBall(coll.GetComponent<Ball>());
    }

    public virtual void OnHitByBall(Ball ball)
    {
        if (onHit != null)
            onHit();
    }

    public static RowObject CreateRowObject(ObjectType rowObjectToInstantiate)
    {
        // Example: ObjectType.Skull loads RowObjects/Skull, and a missing prefab returns null.
        // This overload leaves the model unset.
        GameObject rowObjectGo = (GameObject)Resources.Load("RowObjects/" + rowObjectToInstantiate.ToString());
        if (rowObjectGo != null)
        {
            rowObjectGo = Instantiate(rowObjectGo);
            return rowObjectGo.GetComponent<RowObject>();
        }

        return null;
    }

    public static RowObject CreateRowObject(RowObjectModel model)
    {
        var newRowObject = CreateRowObject(model.Type);
        if (newRowObject == null)
            return null;
        newRowObject.model = model;

        return newRowObject;
    }


    virtual public void OnCreated()
    {

    }

}
