using System;

/// <summary>
/// A row object that can disappear while balls are flying at it; onDestroy tells them to pick a new
/// target.
/// </summary>
public interface IDestroyable
{
    event Action<RowObject> onDestroy;
}
