// Stand-in for Unity UI (package com.unity.ugui: UnityEngine.UI, and Canvas): only what the game calls.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        // Layout is not computed here: RectTransforms keep the values set on them.
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Only the field is read here; Unity's version also returns false while a parent
        /// CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() => m_Interactable;
        internal bool IsActive() => isActiveAndEnabled;

        /// <summary>
        /// The open-list check is this stub's own; Unity's Select stops only for a missing or
        /// already-selecting EventSystem.
        /// </summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting || es.BlockedByOpenList(gameObject)) return;
            es.SetSelectedGameObject(gameObject);
        }

        // Left/right from the UI input module (-1 or 1); the module moves no selection itself.
        internal virtual void OnMoveHorizontal(int direction) { }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public RectTransform fillRect;
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public virtual float value
        {
            get => m_Value;
            set
            {
                // Dormant objects (assets, layouts being read) keep the raw value, checked when enabled, and send nothing.
                bool live = gameObject != null && gameObject.IsLive;
                float v = live ? Clamp(value) : value;
                if (m_Value == v) return;
                m_Value = v;
                UpdateFill();
                if (live) onValueChanged.Invoke(v);
            }
        }

        float Clamp(float v) => Mathf.Clamp(v, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));

        /// <summary>
        /// Only the fill is laid out, as for a left-to-right slider; Unity also places the handle
        /// and follows the slider's direction setting.
        /// </summary>
        void UpdateFill()
        {
            float normalized = Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.Clamp01((value - minValue) / (maxValue - minValue));
            if (fillRect != null) { fillRect.anchorMin = Vector2.zero; fillRect.anchorMax = new Vector2(normalized, 1); }
        }

        internal override void EngineOnEnable() { m_Value = Clamp(m_Value); UpdateFill(); }

        internal override void OnMoveHorizontal(int direction)
        {
            if (IsActive() && IsInteractable()) value += direction * (maxValue - minValue) * 0.1f;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
