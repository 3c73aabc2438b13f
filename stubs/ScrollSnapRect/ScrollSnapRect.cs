// Stand-in for the ScrollSnapRect UI widget (outside code): a horizontal ScrollRect that shows one page (child of its content) at a time.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pages are the active children of the ScrollRect's content, counted whenever asked, so pages added later
/// (arenas arrive after login) count. The content slides to the shown page; OnPageChangeEvent tells
/// listeners the new page index. Sits on the ScrollRect's object (or below it).
/// </summary>
[AddComponentMenu("UI/Scroll Snap Rect")]
public class ScrollSnapRect : MonoBehaviour
{
    [Tooltip("Page shown first (0 = the first page).")]
    public int startingPage = 0;

    [Tooltip("How fast the content slides to a page (share of the way per second).")]
    public float decelerationRate = 10f;

    public event Action<int> OnPageChangeEvent;

    private int _currentPage;
    private bool _pageSet;
    private RectTransform _content;

    public int PageCount
    {
        get
        {
            var content = Content;
            if (content == null)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < content.childCount; i++)
            {
                if (content.GetChild(i).gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }
    }

    private RectTransform Content
    {
        get
        {
            if (_content == null)
            {
                var scrollRect = FindScrollRect();
                if (scrollRect != null)
                {
                    _content = scrollRect.content;
                }
            }
            return _content;
        }
    }

    private void Start()
    {
        if (!_pageSet)
        {
            ShowPage(startingPage, false);
        }
    }

    /// <summary>The page shown now (0 when there are no pages).</summary>
    public int GetPage()
    {
        if (!_pageSet)
        {
            _currentPage = startingPage;
            _pageSet = true;
        }
        int count = PageCount;
        return count == 0 ? 0 : Mathf.Clamp(_currentPage, 0, count - 1);
    }

    public void SetPage(int page)
    {
        ShowPage(page, true);
    }

    public void NextScreen()
    {
        ShowPage(GetPage() + 1, true);
    }

    public void PreviousScreen()
    {
        ShowPage(GetPage() - 1, true);
    }

    private void ShowPage(int page, bool notify)
    {
        int count = PageCount;
        // With no pages yet the wish is kept, to show once pages arrive.
        int shown = count == 0 ? Mathf.Max(0, page) : Mathf.Clamp(page, 0, count - 1);
        bool changed = !_pageSet || shown != _currentPage;
        _currentPage = shown;
        _pageSet = true;
        if (changed && notify && OnPageChangeEvent != null)
        {
            OnPageChangeEvent(shown);
        }
    }

    private void Update()
    {
        var content = Content;
        if (content == null)
        {
            return;
        }
        float target = -GetPage() * PageWidth;
        var position = content.anchoredPosition;
        float step = Mathf.Clamp01(decelerationRate * Time.deltaTime);
        position.x = Mathf.Abs(position.x - target) < 0.5f ? target : Mathf.Lerp(position.x, target, step);
        content.anchoredPosition = position;
    }

    private ScrollRect FindScrollRect()
    {
        var scrollRect = GetComponent<ScrollRect>();
        return scrollRect != null ? scrollRect : GetComponentInParent<ScrollRect>();
    }

    /// <summary>A page is as wide as the view (the ScrollRect's viewport, or this object).</summary>
    private float PageWidth
    {
        get
        {
            var scrollRect = FindScrollRect();
            RectTransform view = scrollRect != null && scrollRect.viewport != null ? scrollRect.viewport : transform as RectTransform;
            return view != null ? view.rect.width : 0f;
        }
    }
}
