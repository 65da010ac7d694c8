using System.Windows.Forms;

namespace Utils.Dialog
{
    public class AskDate : AskDialog
    {
        private DateTimePicker picker_;

        public AskDate() : this(new DateTimePicker { Format = DateTimePickerFormat.Short })
        {
        }

        private AskDate(DateTimePicker picker) : base("Date", picker, 60)
        {
            picker_ = picker;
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
