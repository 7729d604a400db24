/*
 * Lets pointer hover drive the EventSystem selection, so mouse and directional navigation share
 * one highlighted element, and plays a navigation sound when this element becomes selected. Every
 * handler first checks that the object is active and that its Selectable is enabled and
 * interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class UISelectable : MonoBehaviour, IPointerEnterHandler, IPointerMoveHandler, ISelectHandler, IDeselectHandler
{
    private Selectable selectable;
    /// <summary>
    /// False when the object is inactive, the Selectable is missing or disabled, or it is not
    /// interactable; the hover and select handlers then do nothing.
    /// </summary>
    private bool IsSelectableOK
    {
        get
        {
            return gameObject.activeInHierarchy &&
                   selectable != null &&
                   selectable.enabled &&
                   selectable.interactable;
        }
    }

    protected virtual void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        if (IsSelectableOK)
        {
            if (eventData.hovered.Contains(gameObject))
            {
                // Automatic move input via cursor.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Requiring a moving pointer keeps a still cursor from taking the selection when this
        // element appears under it.
        if (IsSelectableOK && eventData.IsPointerMoving())
        {
            // Automatic move input via cursor.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public virtual void OnSelect(BaseEventData eventData)
    {
        if (IsSelectableOK)
        {
            // Hover selection also triggers OnSelect, so the sound plays for both pointer and
            // directional navigation.
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX, 1.0f);
        }
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {

    }
}
