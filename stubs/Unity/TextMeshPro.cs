// Stand-in for the TextMeshPro text components (namespace TMPro): they hold the text that is set
// and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
