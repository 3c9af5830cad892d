// Stand-in for Unity's UnityEngine.UI.Dropdown (no rendering): the options, the chosen value
// (clamped to the options, onValueChanged on change), the caption showing the chosen option, and
// Show/Hide opening and closing a copy of the template as the list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get { return m_Options; }
                set { m_Options = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        private GameObject m_Dropdown;

        public List<OptionData> options
        {
            get { return m_Options.options; }
            set { m_Options.options = value; RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>
        /// The chosen option's index. Setting it is ignored with no options or the same index;
        /// otherwise it is clamped to the options, shown, and reported.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(int value, bool sendCallback = true)
        {
            if (value == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        /// <summary>Shows the chosen option in the caption (text and image).</summary>
        public void RefreshShownValue()
        {
            OptionData data = null;
            if (options.Count > 0)
            {
                data = options[Mathf.Clamp(m_Value, 0, options.Count - 1)];
            }
            if (m_CaptionText != null)
            {
                m_CaptionText.text = data != null && data.text != null ? data.text : string.Empty;
            }
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data != null ? data.image : null;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        /// <summary>Opens the list: an active copy of the template under the dropdown.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
            {
                return;
            }
            if (m_Template == null)
            {
                Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item.");
                return;
            }
            m_Dropdown = Instantiate(m_Template.gameObject, transform, false);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
        }

        /// <summary>Closes the list opened by Show.</summary>
        public void Hide()
        {
            if (m_Dropdown != null)
            {
                Destroy(m_Dropdown);
                m_Dropdown = null;
            }
        }
    }
}
