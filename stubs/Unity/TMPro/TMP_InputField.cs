// Stand-in for TMPro.TMP_InputField (TextMeshPro package), written for this project's callers.
// Setting text fires onValueChanged when it changes (SetTextWithoutNotify does not); text longer than
// characterLimit (when above 0) is cut. Selecting the field focuses it; losing the selection, or
// DeactivateInputField while focused, fires onEndEdit. The host types by setting text and fires
// onSubmit / onEndEdit itself for Enter. ForceLabelUpdate shows the text (masked for Password and
// Pin) in textComponent and shows the placeholder only while the text is empty. Characters are not
// validated against the content type.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        private int caret;

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public UnityEvent<string> onSubmit = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set => m_ContentType = value;
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = value;
                SetText(m_Text, true);
            }
        }

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        public int caretPosition
        {
            get => Mathf.Clamp(caret, 0, m_Text.Length);
            set => caret = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public bool isFocused { get; private set; }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            caret = Mathf.Clamp(caret, 0, m_Text.Length);
            ForceLabelUpdate();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ForceLabelUpdate()
        {
            if (m_TextComponent != null)
            {
                bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = m_Text.Length == 0;
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                isFocused = true;
                caret = m_Text.Length;
            }
        }

        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public void OnSelect(BaseEventData eventData)
        {
            ActivateInputField();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
        }
    }
}
