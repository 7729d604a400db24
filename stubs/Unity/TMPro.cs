// Stand-in for TextMeshPro (package com.unity.textmeshpro: TMPro): only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36, fontSizeMax = 72;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_SpriteAsset : ScriptableObject { }

    /// <summary>Typing reaches the field while it is the selected, interactable object (selection is its focus here).</summary>
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public string text = "";
        public int characterLimit;

        /// <summary>
        /// Does nothing here. TextMeshPro's version puts the field into editing with a caret. In
        /// this stub Type needs only selection, so OnSubmit has no visible effect.
        /// </summary>
        public void ActivateInputField() { }
        public void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) ActivateInputField(); }

        internal void Type(char c)
        {
            if (!IsActive() || !IsInteractable() || char.IsControl(c) || characterLimit > 0 && text.Length >= characterLimit) return;
            text += c;
        }

    }

    /// <summary>Submit opens the list (no item objects are made): Up/Down move the highlight, Submit picks, Escape closes.</summary>
    public class TMP_Dropdown : Selectable, ISubmitHandler
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        [NonSerialized] internal int highlighted = -1;

        public int value
        {
            get => m_Value;
            set
            {
                // Dormant objects (assets, layouts being read) take the value as it is and send nothing.
                if (gameObject == null || !gameObject.IsLive) { m_Value = value; return; }
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public bool IsExpanded => highlighted >= 0;

        public void AddOptions(List<string> optionList)
        {
            foreach (var s in optionList) options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void OnSubmit(BaseEventData eventData) => Show();

        void Show()
        {
            var es = EventSystem.current;
            if (!IsActive() || !IsInteractable() || IsExpanded || es == null || options.Count == 0) return;
            if (es.openList != null) es.openList.Hide();
            highlighted = Mathf.Clamp(m_Value, 0, options.Count - 1);
            es.openList = this;
        }

        internal void Hide()
        {
            highlighted = -1;
            var es = EventSystem.current;
            if (es != null && ReferenceEquals(es.openList, this)) es.openList = null;
        }

        internal void MoveHighlight(int step) => highlighted = Mathf.Clamp(highlighted + step, 0, options.Count - 1);

        internal void PickHighlighted()
        {
            int pick = highlighted;
            Hide();
            value = pick;
        }

        internal override void EngineOnEnable() => m_Value = Mathf.Clamp(m_Value, 0, Mathf.Max(0, options.Count - 1));
        internal override void EngineOnDisable() => Hide();
    }
}
