/*
 * Supplies data to scroll cells by index. One source sends the index itself as a ScrollCellIndex
 * message, and the other sends the array element at that index as ScrollCellContent.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public abstract class LoopScrollDataSource
    {
        public abstract void ProvideData(Transform transform, int idx);
    }

    public class LoopScrollSendIndexSource : LoopScrollDataSource
    {
        private LoopScrollSendIndexSource()
        {
        }

        /// <summary>
        /// A stateless shared instance; the private constructor keeps it the only one.
        /// </summary>
        public static readonly LoopScrollSendIndexSource Instance = new LoopScrollSendIndexSource();
        public override void ProvideData(Transform transform, int idx)
        {
            transform.SendMessage("ScrollCellIndex", idx);
        }
    }

    public class LoopScrollArraySource<T> : LoopScrollDataSource
    {
        private T[] objectsToFill;

        public LoopScrollArraySource(T[] objectsToFill)
        {
            this.objectsToFill = objectsToFill;
        }

        public override void ProvideData(Transform transform, int idx)
        {
            // idx must lie within the array, because an index outside it throws
            // IndexOutOfRangeException.
            transform.SendMessage("ScrollCellContent", this.objectsToFill[idx]);
		}
    }
}
