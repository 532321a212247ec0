// Stand-in for TextMesh Pro: TMP_Dropdown (options, value, caption; no popup list is drawn). Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public OptionData(string text, Sprite image, Color color) { this.text = text; this.image = image; this.color = color; }

            public string text { get; set; }
            public Sprite image { get; set; }
            public Color color { get; set; } = Color.white;
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;

        public RectTransform template { get; set; }
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }
        public Graphic placeholder { get; set; }

        /// <summary>True between Show() (or a click) and Hide().</summary>
        public bool IsExpanded { get; private set; }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>The option list (the caller's list when assigned). Assigning refreshes the caption.</summary>
        public List<OptionData> options
        {
            get => m_Options ??= new List<OptionData>();
            set
            {
                m_Options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        /// <summary>Selected index. Setting clamps it to the options and raises onValueChanged when it changes; with no options nothing changes.</summary>
        public int value { get => m_Value; set => SetValue(value, true); }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        private void SetValue(int input, bool sendCallback)
        {
            var list = options;
            if (input == m_Value || list.Count == 0) return;
            // The real TMP_Dropdown lets the value go down to -1 when a placeholder is assigned;
            // this stub clamps to 0, so the placeholder shows only while there are no options.
            m_Value = Mathf.Clamp(input, 0, list.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        /// <summary>Shows the selected option's text and image in captionText/captionImage.</summary>
        public void RefreshShownValue()
        {
            var list = options;
            var data = list.Count > 0 && m_Value >= 0 && m_Value < list.Count ? list[m_Value] : null;
            if (captionText != null) captionText.text = data?.text ?? string.Empty;
            if (captionImage != null)
            {
                captionImage.sprite = data?.image;
                captionImage.enabled = data?.image != null;
            }
            if (placeholder != null) placeholder.enabled = list.Count == 0 || m_Value == -1;
        }

        public void AddOptions(List<OptionData> newOptions) { options.AddRange(newOptions); RefreshShownValue(); }
        public void AddOptions(List<string> newOptions) { foreach (var s in newOptions) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> newOptions) { foreach (var s in newOptions) options.Add(new OptionData(s)); RefreshShownValue(); }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Unlike TextMesh Pro, which builds the option list from template here, this stub only
        /// sets IsExpanded, so choosing an option has to go through value.
        /// </summary>
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() => IsExpanded = false;

        protected override void Start() { base.Start(); RefreshShownValue(); }
        protected override void OnDisable() { Hide(); base.OnDisable(); }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
    }
}
