/*
 * Specializes the looping scroll rect for horizontal content by supplying the x axis for sizes and
 * vectors. Awake fixes directionSign to 1 and logs an error if the content's GridLayoutGroup uses
 * any constraint other than a fixed row count. Each UpdateItems call compares the view and content
 * bounds on x and adds or removes at most one item at each end, reporting whether anything
 * changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// use this component to automatically create looped horizontal ScrollRect
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Horizontal Scroll Rect", 50)]
    [DisallowMultipleComponent]
    public class LoopHorizontalScrollRect : LoopScrollRect
    {
        // get item size from gridlayout cell size or from item's rect size
        protected override float GetSize(RectTransform item)
        {
            // Each item's size includes the spacing; for example, spacing 10 and a grid cell 100
            // wide give 110.
            float size = contentSpacing;
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.x;
            }
            else
            {
                size += LayoutUtility.GetPreferredWidth(item);
            }

            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.x;
        }

        protected override Vector2 GetVector(float value)
        {
            // The value is negated on x, so a positive amount becomes a leftward offset.
            return new Vector2(-value, 0);
        }

        protected override void Awake()
        {
            base.Awake();
            directionSign = 1;

            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedRowCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        // override this method if you want custom content bounds
        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;

            // The view's right edge is past the content, so one item is added at the end.
            if (viewBounds.max.x > contentBounds.max.x)
            {
                float size = NewItemAtEnd();
                if (size > 0)
                {
                    // When an added item is larger than the threshold, the threshold grows to 110
                    // percent of that item; for example, an item of 100 raises a threshold of 50
                    // to 110, leaving a margin greater than one item before the removal test
                    // fires.
                    if (threshold < size)
                        threshold = size * 1.1f;
                    changed = true;
                }
            }
            else if (viewBounds.max.x < contentBounds.max.x - threshold)
            {
                // This is reached only when the content extends past the view's right edge by more
                // than threshold, and it removes one item from that end.
                float size = DeleteItemAtEnd();
                if (size > 0)
                    changed = true;
            }

            // The left edge is checked independently of the right, so one call can change both
            // ends.
            if (viewBounds.min.x < contentBounds.min.x)
            {
                float size = NewItemAtStart();
                if (size > 0)
                {
                    if (threshold < size)
                        threshold = size * 1.1f;
                    changed = true;
                }
            }
            else if (viewBounds.min.x > contentBounds.min.x + threshold)
            {
                float size = DeleteItemAtStart();
                if (size > 0)
                    changed = true;
            }

            return changed;
        }
    }
}
