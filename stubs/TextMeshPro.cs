// Stand-in for TextMeshPro (TMPro): the console shows a text when it changes, its rich-text tags
// rendered away.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        private string m_text;
        public Color color = new Color(1f, 1f, 1f);

        public string text
        {
            get => m_text;
            set
            {
                if (value != m_text) Console.WriteLine(gameObject.name + ": " + Regex.Replace(value, "<[^>]*>", "").Replace('\n', ' '));
                m_text = value;
            }
        }
    }
}
