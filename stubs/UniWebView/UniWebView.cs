// Stands in for the UniWebView plug-in, a web view that renders pages, which can't be had here. It
// renders nothing: it keeps the pages it loaded, the one it is on, and whether it shows.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public UniWebViewEdgeInsets insets;

    private List<string> _pages = new List<string>();
    private int _current = -1;


    /// <summary>
    /// The page it is on, or null before the first Load.
    /// </summary>
    public string url
    {
        get { return _current < 0 ? null : _pages[_current]; }
    }


    public bool isShowing { get; private set; }


    /// <summary>
    /// Drops the pages ahead of the current one, as a browser does.
    /// </summary>
    public void Load(string url)
    {
        _pages.RemoveRange(_current + 1, _pages.Count - _current - 1);
        _pages.Add(url);
        _current = _pages.Count - 1;
    }


    public void GoBack()
    {
        if(_current > 0)
        {
            --_current;
        }
    }


    public void GoForward()
    {
        if(_current < _pages.Count - 1)
        {
            ++_current;
        }
    }


    public void Show(bool fade, UniWebViewTransitionEdge edge, float duration, System.Action finishAction)
    {
        isShowing = true;
        finishAction?.Invoke();
    }


    public void Hide(bool fade, UniWebViewTransitionEdge edge, float duration, System.Action finishAction)
    {
        isShowing = false;
        finishAction?.Invoke();
    }
}


public struct UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;


    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}


public enum UniWebViewTransitionEdge
{
    None
}
