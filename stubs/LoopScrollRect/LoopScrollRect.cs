// Stand-in for the LoopScrollRect UI plug-in's abstract base (outside code) of src/UnityEngine/UI/LoopHorizontalScrollRect: a scroll list that makes only the cells in view from a template.
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// Cells are copies of prefabSource under content, numbered from 0 to totalCount - 1 (a negative
    /// totalCount means no end); dataSource fills each cell with its index. RefillCells makes the cells
    /// that fill the view from the given index; after that, each frame the subclass's UpdateItems adds or
    /// removes cells at both ends as the content moves. Sizes are measured along the subclass's axis.
    /// </summary>
    public abstract class LoopScrollRect : MonoBehaviour
    {
        public GameObject prefabSource;
        public int totalCount = -1;
        public LoopScrollDataSource dataSource = LoopScrollSendIndexSource.Instance;
        public RectTransform content;
        public RectTransform viewport;

        protected float contentSpacing = 0f;
        protected GridLayoutGroup m_GridLayout = null;
        protected int directionSign = 0;
        protected float threshold = 0f;
        protected int itemTypeStart = 0;
        protected int itemTypeEnd = 0;

        private const int MaxCellsPerFill = 500;

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        /// <summary>
        /// With no content set, the first child is the content.
        /// </summary>
        protected virtual void Awake()
        {
            if (content == null && transform.childCount > 0)
            {
                content = transform.GetChild(0) as RectTransform;
            }
            if (content != null)
            {
                m_GridLayout = content.GetComponent<GridLayoutGroup>();
            }
        }

        /// <summary>
        /// Removes every cell and makes new ones from index offset until the view is full (or the cells
        /// run out).
        /// </summary>
        public void RefillCells(int offset = 0)
        {
            if (content == null || prefabSource == null)
            {
                return;
            }
            ClearCells();
            itemTypeStart = totalCount >= 0 ? Mathf.Clamp(offset, 0, totalCount) : offset;
            itemTypeEnd = itemTypeStart;
            content.anchoredPosition = Vector2.zero;
            float filled = 0f;
            float view = ViewSize;
            for (int i = 0; i < MaxCellsPerFill && filled < view; i++)
            {
                float size = NewItemAtEnd();
                if (size <= 0f)
                {
                    break;
                }
                filled += size;
            }
        }

        public void ClearCells()
        {
            if (content == null)
            {
                return;
            }
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                RemoveCell(content.GetChild(i));
            }
            itemTypeStart = itemTypeEnd = 0;
        }

        protected float NewItemAtStart()
        {
            if (content == null || prefabSource == null || (totalCount >= 0 && itemTypeStart <= 0))
            {
                return 0f;
            }
            itemTypeStart--;
            var cell = MakeCell(itemTypeStart);
            cell.SetAsFirstSibling();
            float size = SizeOf(cell);
            // The content grows at its start edge, so it moves back by the new cell's size and the
            // cells already shown stay where they are.
            content.anchoredPosition += GetVector(size);
            return size;
        }

        protected float NewItemAtEnd()
        {
            if (content == null || prefabSource == null || (totalCount >= 0 && itemTypeEnd >= totalCount))
            {
                return 0f;
            }
            var cell = MakeCell(itemTypeEnd);
            itemTypeEnd++;
            cell.SetAsLastSibling();
            return SizeOf(cell);
        }

        protected float DeleteItemAtStart()
        {
            if (content == null || content.childCount <= 1)
            {
                return 0f;
            }
            var first = content.GetChild(0);
            float size = SizeOf(first);
            RemoveCell(first);
            itemTypeStart++;
            content.anchoredPosition -= GetVector(size);
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (content == null || content.childCount <= 1)
            {
                return 0f;
            }
            var last = content.GetChild(content.childCount - 1);
            float size = SizeOf(last);
            RemoveCell(last);
            itemTypeEnd--;
            return size;
        }

        protected virtual void LateUpdate()
        {
            if (content == null || content.childCount == 0)
            {
                return;
            }
            // Both ranges are measured along the axis from the view's start edge; they are written into
            // x and y alike so a horizontal or a vertical subclass reads its own axis.
            float contentStart = directionSign * GetDimension(content.anchoredPosition);
            float contentSize = 0f;
            for (int i = 0; i < content.childCount; i++)
            {
                contentSize += SizeOf(content.GetChild(i));
            }
            UpdateItems(Range(0f, ViewSize), Range(contentStart, contentSize));
        }

        private static Bounds Range(float start, float size)
        {
            float centre = start + size / 2f;
            return new Bounds(new Vector3(centre, centre, 0f), new Vector3(size, size, 0f));
        }

        private float ViewSize
        {
            get
            {
                var view = viewport != null ? viewport : transform as RectTransform;
                return view != null ? Mathf.Abs(GetDimension(view.rect.size)) : 0f;
            }
        }

        private Transform MakeCell(int index)
        {
            var cell = Instantiate(prefabSource, content);
            cell.SetActive(true);
            if (dataSource != null)
            {
                dataSource.ProvideData(cell.transform, index);
            }
            return cell.transform;
        }

        private float SizeOf(Transform cell)
        {
            var rect = cell as RectTransform;
            return rect != null ? GetSize(rect) : 0f;
        }

        /// <summary>
        /// Taken out of the content first, as Destroy only happens at the end of the frame.
        /// </summary>
        private static void RemoveCell(Transform cell)
        {
            cell.SetParent(null);
            Destroy(cell.gameObject);
        }
    }
}
