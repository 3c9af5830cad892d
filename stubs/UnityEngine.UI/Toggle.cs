// Stand-in for Unity's UnityEngine.UI.Toggle (no rendering): isOn, raising onValueChanged when it
// changes; a click flips it while active and interactable. In an active ToggleGroup, one turned on
// turns the others off first (their events, then its own), and the last one on stays on unless
// the group allows switching off.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        // Serialized in Unity; hidden here so that the engine stand-in, which gives unset
        // serialized component fields blank children, leaves a toggle without a group. Prefab
        // files (a path to the group's object) and Instantiate still set and copy it.
        [SerializeField, HideInInspector] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
                {
                    if (!value && !m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
                    {
                        m_IsOn = true;
                        return;
                    }
                    if (value)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>Setting it moves the toggle from its group to the new one.</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                }
            }
        }

        /// <summary>Joins the group the prefab or the clone gave it.</summary>
        protected override void Awake()
        {
            base.Awake();
            group = m_Group;
        }

        /// <summary>A left click flips isOn.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
