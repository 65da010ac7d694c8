using System;
using System.Collections.Generic;
using DBMapper;

namespace Utils
{
    /// <summary>
    /// How DataGrid shows and edits one mapped column.
    /// </summary>
    public class DataGridColumn
    {
        public DataGridColumn(ColumnMapping property)
        {
            Property = property;
        }

        public ColumnMapping Property { get; private set; }
        public string Caption { get; set; }
        public bool IsNotNull { get; set; }
        public string Format { get; set; }
        /// <summary>
        /// Gets the value and Format, returns the cell text.
        /// </summary>
        public Func<object, string, string> ToStringConverter { get; set; }
        public string Mask { get; set; }
        /// <summary>
        /// Gives the value of a new item; such a column can't be edited.
        /// </summary>
        public Func<object> SetDefaultValue { get; set; }
        public object[] Values { get; set; }
        public Func<object[]> LoadValues { get; set; }
        public KeyValuePair<object, string>[] ValuesWithTitle { get; set; }
        public Func<KeyValuePair<object, string>[]> LoadValuesWithTitle { get; set; }
        public DataGridValuesEditorType ValuesEditorType { get; set; }
        public string MultiSelectDelimeter { get; set; } = ",";
        /// <summary>
        /// Any non-null value stores the SHA-256 of the text typed instead of the text.
        /// </summary>
        public object OneWayEncrypt { get; set; }
    }
}
