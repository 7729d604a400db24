/*
 * Scrolls a list so that a newly focused item sits inside the viewport. LoadItems, run once the
 * items exist, subscribes to each item; an item's Destroyed event removes both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScrollViewContentAutoScroll : MonoBehaviour
{
    RectTransform viewport;
    RectTransform contentPanel;
    List<IScrollViewContentItem> items;

    private void Awake()
    {
        // Expects to sit on the content panel, with the viewport as its parent.
        contentPanel = GetComponent<RectTransform>();
        viewport = transform.parent.GetComponent<RectTransform>();
    }

    public void LoadItems()
    {
        items = GetComponentsInChildren<IScrollViewContentItem>().ToList();

        foreach (var item in items)
        {
            item.GotFocus += Item_GotFocus;
            item.Destroyed += Item_Destroyed;
        }
    }

    private void Item_GotFocus(IScrollViewContentItem obj)
    {
        var verticalOffset = contentPanel.transform.localPosition.y;
        var viewportEnd = verticalOffset + viewport.rect.height;

        // Worked case with a 300-high viewport at offset 0: an item at y -320 and 40 high ends at
        // 360, past 300, so the content moves to 60 and the item's bottom meets the viewport
        // bottom.
        var targetPosition = -obj.Transform.transform.localPosition.y;
        var targetSize = obj.Transform.rect.height;

        Canvas.ForceUpdateCanvases();

        // Moving downwards
        if (targetPosition + targetSize > viewportEnd)
        {
            contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, targetPosition + targetSize - viewport.rect.height);            
        }
        // Moving upwards
        else if (targetPosition < verticalOffset)
        {
            contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, targetPosition);
        }
    }

    private void Item_Destroyed(IScrollViewContentItem obj)
    {
        obj.Destroyed -= Item_Destroyed;
        obj.GotFocus -= Item_GotFocus;
    }
}
