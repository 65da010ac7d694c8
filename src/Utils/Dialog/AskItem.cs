/*
 * Shows key/title pairs by title in a modal list and returns the one picked. The first item starts
 * selected, so pressing OK at once returns it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Picks one key/title pair; a double-click picks too.
    /// </summary>
    public class AskItem : AskDialog
    {
        private ListBox list_ = new ListBox { DisplayMember = "Value" };

        public AskItem(List<KeyValuePair<object, string>> values) : base("Choose", 240)
        {
            SetEditor(list_);
            foreach (var value in values)
                list_.Items.Add(value);
            if (list_.Items.Count > 0)
                list_.SelectedIndex = 0;
            list_.DoubleClick += (s, e) =>
            {
                // Setting DialogResult closes the modal form as OK, but only when a row is
                // selected.
                if (list_.SelectedItem != null)
                    DialogResult = DialogResult.OK;
            };
        }

        public KeyValuePair<object, string> PairValue
        {
            // Reading this needs a selected item; with an empty list the cast has nothing to
            // unbox.
            get { return (KeyValuePair<object, string>)list_.SelectedItem; }
        }
    }
}
