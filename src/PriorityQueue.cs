using System;
using System.Collections.Generic;

/// <summary>
/// Lowest priority value first; equal priorities leave in the order they came.
/// Declared in the global namespace so it wins over System.Collections.Generic.PriorityQueue in files that import both.
/// </summary>
public class PriorityQueue<TPriority, TValue>
{
    private readonly List<KeyValuePair<TPriority, TValue>> items = new List<KeyValuePair<TPriority, TValue>>();

    public void Enqueue(TValue value, TPriority priority)
    {
        int index = items.FindIndex(i => Comparer<TPriority>.Default.Compare(i.Key, priority) > 0);
        items.Insert(index < 0 ? items.Count : index, new KeyValuePair<TPriority, TValue>(priority, value));
    }

    public TValue Dequeue()
    {
        var first = items[0];
        items.RemoveAt(0);
        return first.Value;
    }

    public bool IsEmpty()
    {
        return items.Count == 0;
    }

    public void Remove(Predicate<TValue> match)
    {
        items.RemoveAll(i => match(i.Value));
    }
}
