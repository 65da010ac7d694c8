using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Ticks several key/title pairs.
    /// </summary>
    public class AskItemList : AskDialog
    {
        private CheckedListBox list_ = new CheckedListBox { DisplayMember = "Value", CheckOnClick = true };

        public AskItemList(List<KeyValuePair<object, string>> values) : base("Choose", 240)
        {
            SetEditor(list_);
            foreach (var value in values)
                list_.Items.Add(value);
        }

        /// <summary>
        /// Ticks the pairs with these keys, adding those the list lacks.
        /// </summary>
        public void AddValues(object[] pairs)
        {
            foreach (KeyValuePair<object, string> pair in pairs)
            {
                var index = list_.Items.Cast<KeyValuePair<object, string>>().ToList().FindIndex(x => Equals(x.Key, pair.Key));
                if (index < 0)
                    index = list_.Items.Add(pair);
                list_.SetItemChecked(index, true);
            }
        }

        /// <summary>
        /// The ticked pairs, in list order.
        /// </summary>
        public object[] Values
        {
            get { return list_.CheckedItems.Cast<object>().ToArray(); }
        }
    }
}
