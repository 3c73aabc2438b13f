/*
 * Base screen: Show activates the GameObject and then hands its argument to the Init hook, Hide
 * deactivates it, and subclasses override Init and back-button handling.
 */
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : ObservableBehaviour
{
    [SerializeField]
    private UIScreenId _id;
    public UIScreenId Id { get { return _id; } }

    public virtual void Show(object args)
    {
        gameObject.SetActive(true);
        Init(args);
    }


    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnBackButtonPress()
    {
    }

    protected virtual void Init(object args)
    {
    }
}
