/*
 * Reports when this item's first child Selectable becomes the EventSystem selection, and when the
 * item is destroyed, to listeners such as ScrollViewContentAutoScroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollViewContentItem : MonoBehaviour, IScrollViewContentItem
{
    Selectable selectable;
    GameObject lastSelected;

    public event IScrollViewContentItem.ScrollViewItemDelegate GotFocus;
    public event IScrollViewContentItem.ScrollViewItemDelegate Destroyed;

    public RectTransform Transform { get => GetComponent<RectTransform>(); }

    private void Start()
    {
        selectable = GetComponentInChildren<Selectable>();
        lastSelected = null;
    }
    private void Update()
    {
        // With no Selectable in its children the item never fires GotFocus.
        if (selectable == null) return;

        // Polled every frame; GotFocus fires only on the frame the selection switches to this
        // item, because lastSelected matches on later frames.
        var current = EventSystem.current.currentSelectedGameObject;

        // if this item's selectable has just gained focus, call GotFocus event
        if ((current != lastSelected) && (current == selectable.gameObject))
        {
            GotFocus?.Invoke(this);
        }

        lastSelected = current;
    }

    private void OnDestroy()
    {
        Destroyed?.Invoke(this);
    }
}
