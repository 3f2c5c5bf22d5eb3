// Stand-in for TMPro.TMP_Dropdown (TextMeshPro package), written for this project's callers: a list
// of options and the chosen index. Setting value clamps it to the options, shows the chosen option's
// text in captionText and fires onValueChanged when it changes (SetValueWithoutNotify does not); with
// no options the value is left as it is. ClearOptions empties the list and sets the value to 0.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private TMP_Text m_CaptionText;

        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set => m_CaptionText = value;
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>
        /// In this stub only the caption text is refreshed, unlike TextMeshPro's dropdown, which
        /// also sets its caption image to the chosen option's sprite.
        /// </summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            m_Options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string option in newOptions)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }
    }
}
