/*
 * Scroll view items expose a RectTransform and declare focus and destroyed events whose handlers
 * receive the item.
 */
using UnityEngine;

public interface IScrollViewContentItem
{
    public delegate void ScrollViewItemDelegate(IScrollViewContentItem obj);
    public event ScrollViewItemDelegate GotFocus;
    public event ScrollViewItemDelegate Destroyed;

    public RectTransform Transform { get; }
}
