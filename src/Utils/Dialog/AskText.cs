/*
 * Prompts for one line of text in a MaskedTextBox; Value reads and writes the text and Mask
 * restricts input.
 */
using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskText : AskDialog
    {
        private MaskedTextBox text_ = new MaskedTextBox();

        public AskText() : base("Value", 60)
        {
            SetEditor(text_);
        }

        public string Value
        {
            get { return text_.Text; }
            set { text_.Text = value; }
        }

        /// <summary>
        /// When set, input goes through this mask.
        /// </summary>
        public string Mask
        {
            get { return text_.Mask; }
            set { text_.Mask = value; }
        }
    }
}
