// Stand-in for Unity's UnityEngine.UI.InputField: its text, shown in its text component, raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                // The value is stored as given; Unity's setter also trims it to the character
                // limit and validates it by content type.
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
