using System;
using UnityEngine;

/// <summary>
/// A full-screen overlay with a spinner that blocks input while something is pending (a purchase,
/// a Facebook link). Each frame it checks its condition; once true it calls its callback and
/// destroys itself. Made from the Resources prefab "UIWaitForCondition".
/// </summary>
public class UIWaitForCondition : MonoBehaviour
{
    private const string PrefabPath = "UIWaitForCondition";

    private Func<bool> _condition;
    private Action _onDone;
    private bool _isDone;

    /// <summary>
    /// Shows the overlay under parent (normally the Top screen) until condition returns true; then
    /// onDone, when given, is called.
    /// </summary>
    public static new UIWaitForCondition Instantiate(Func<bool> condition, Action onDone, Transform parent)
    {
        UIWaitForCondition wait = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath), parent).GetComponent<UIWaitForCondition>();
        wait._condition = condition;
        wait._onDone = onDone;
        return wait;
    }

    private void Update()
    {
        if (_isDone || (_condition != null && !_condition()))
        {
            return;
        }

        _isDone = true;
        Destroy(gameObject);
        if (_onDone != null)
        {
            _onDone();
        }
    }
}
