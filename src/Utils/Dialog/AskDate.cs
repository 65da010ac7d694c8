using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskDate : AskDialog
    {
        private DateTimePicker picker_ = new DateTimePicker { Format = DateTimePickerFormat.Short };

        public AskDate() : base("Date", 60)
        {
            SetEditor(picker_);
        }

        /// <summary>
        /// When set, the picker has a check box, and unchecked means no date.
        /// </summary>
        public bool UseEmpty
        {
            get { return picker_.ShowCheckBox; }
            set { picker_.ShowCheckBox = value; }
        }

        /// <summary>
        /// The picked date, or null when no date was chosen.
        /// </summary>
        public DTime Date
        {
            get { return UseEmpty && !picker_.Checked ? null : new DTime(picker_.Value); }
        }
    }
}
