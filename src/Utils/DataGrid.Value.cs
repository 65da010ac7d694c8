/*
 * Edits one cell of a bound row through a dialog chosen by the column's kind and writes the result
 * back. EditCell first fills the column's value lists through LoadValues, then picks a fixed value
 * list, a titled value list, text, date or converted text input, in that order of precedence. A
 * chosen value is set on the item and stored to the database as a single-column update unless the
 * item is the pending new item. The row is then redrawn through FillLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMapper;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Data;

namespace Utils
{
    public partial class DataGrid<T> : IDataGrid
        where T : new()
    {
        private void LoadValues(DataGridColumn column)
        {
	        // Loaded lists are cached on the column and loaded only while still null, so each
	        // loader runs once per column unless the list is reset.
	        if (column.LoadValues != null)
	            if( column.Values == null ) column.Values = column.LoadValues();

	        if (column.LoadValuesWithTitle != null)
        	    if( column.ValuesWithTitle == null ) column.ValuesWithTitle = column.LoadValuesWithTitle();

            // This condition governs the whole if/else below: a plain bool, or a bool? marked
            // not-null, gets {true, false}; a bool? that allows null gets {null, true, false}.
            // Other types without a loader keep Values null.
            if( column.Values == null )

                if (column.Property.Property.PropertyType == typeof(bool) ||
                    column.Property.Property.PropertyType == typeof(bool?) && column.IsNotNull)
                    column.Values = new object[] { true, false };

                //if bool is nullable and IsNotNull == false, then we must add null value
                else if (column.Property.Property.PropertyType == typeof(bool?))
                    column.Values = new object[] { null, true, false };
        }

        private bool ProcessSwitchValues(object[] values, ref object value)
        {
            // A value not in the list gives -1, so the next index is 0 and the first value is
            // chosen. Example with {null, true, false}: true is at 1, so (1 + 1) % 3 = 2 picks
            // false, and false wraps to null. The method returns true in every case.
            var idx = Array.IndexOf(values, value);
            idx = (idx + 1) % values.Length;
            value = values[idx];
            return true;
        }

        private bool ProcessComboBoxValues(List<KeyValuePair<object, string>> values, ref object value)
        {
            var askDlg = new Utils.Dialog.AskItem(values);
            // Cancelling leaves value untouched and returns false, which makes EditCell stop
            // without saving.
            if (askDlg.ShowDialog() == DialogResult.OK)
            {
                value = askDlg.PairValue.Key;
                return true;
            }

            return false;
        }

        private bool ProcessMultiSelectValues(List<KeyValuePair<object, string>> values, ref object value, string delimeter)
        {
            var original = (value as string); 

            var dict = values.ToDictionary(x => x.Key, x => x.Value);
            // The stored string is split into keys, dropping empty pieces, and each key's title is
            // looked up. Example with delimiter ";": "a;;c" gives keys "a" and "c", and a key with
            // no match keeps itself as its title.
            var source = (original ?? "").Split(new string[] {delimeter}, StringSplitOptions.RemoveEmptyEntries)
                .Select( 
                    x => new KeyValuePair<object, string>(x, dict.ContainsKey(x) ? dict[x] : x)
                    );

            var askDlg = new Utils.Dialog.AskItemList(values);
            if (source.Any())
                askDlg.AddValues(source.Cast<object>().ToArray());
            if (askDlg.ShowDialog() == DialogResult.OK)
            {                
                // The chosen keys are joined back with the delimiter; each key is cast to string,
                // so list keys must be strings.
                value = string.Join( delimeter, 
                    askDlg.Values
                        .Select(x => (KeyValuePair < object, string>)x)
                        .Select( x => (string) x.Key));
                return true;
            }

            return false;
        }


        private bool ProcessValuesWithTitle(DataGridColumn column, ref object value)
        {
            // Switching cycles through the keys only. An editor type with no branch, or
            // MultiSelect on a non-string property, returns false and the edit is dropped.
            if (column.ValuesEditorType == DataGridValuesEditorType.SwitchByClick)
                return ProcessSwitchValues(column.ValuesWithTitle.Select( x => x.Key).ToArray(), ref value);
            else if (column.ValuesEditorType == DataGridValuesEditorType.ComboboxDialog)
                return ProcessComboBoxValues(column.ValuesWithTitle.ToList(), ref value);
            else if (column.ValuesEditorType == DataGridValuesEditorType.MultiSelect && column.Property.Property.PropertyType == typeof(string))
                return ProcessMultiSelectValues(column.ValuesWithTitle.ToList(), ref value, column.MultiSelectDelimeter);

            return false;
        }

        private bool ProcessValues(DataGridColumn column, ref object value)
        {
            if (column.ValuesEditorType == DataGridValuesEditorType.SwitchByClick)
                return ProcessSwitchValues(column.Values, ref value);
            else if (column.ValuesEditorType == DataGridValuesEditorType.ComboboxDialog)
                return ProcessComboBoxValues(column.Values.Select( v => new KeyValuePair<object, string>( v , ValueToString(column, v))).ToList(), ref value);
            else if (column.ValuesEditorType == DataGridValuesEditorType.MultiSelect && column.Property.Property.PropertyType == typeof(string))
                return ProcessMultiSelectValues(column.Values.Select(v => new KeyValuePair<object, string>(v, ValueToString(column, v))).ToList(), ref value, column.MultiSelectDelimeter);

            return false;
        }

        public void EditCell(object item, int colIndex)
        {
            var column = Columns[colIndex];
            // Identity, generated and defaulted columns are read-only here: the call returns
            // without opening any dialog.
            if (column.Property.IsIdentity || column.Property.IsGenerated)
                return;

            //can't edit is set default
            if (column.SetDefaultValue != null)
                return;

            var value = column.Property.Property.GetValue(item, null);
            // Kept so that a failed database update can put the property back.
            var originalValue = value;

            var colPropType = column.Property.Property.PropertyType;
            var underlyingType = Nullable.GetUnderlyingType(colPropType);
            var notNull = column.IsNotNull;

            LoadValues(column);

            // Precedence: a non-empty Values list wins over ValuesWithTitle, and both win over
            // editing by property type.
            if (column.Values != null && column.Values.Any())
            {
                if (!ProcessValues(column, ref value))
                    return;
            }
            else if (column.ValuesWithTitle != null && column.ValuesWithTitle.Any())
            {
                if (!ProcessValuesWithTitle(column, ref value))
                    return;
            }
            else if(colPropType == typeof(string))
            {
                // When a dialog in this or the next two branches is cancelled, value keeps its
                // current content and the steps after the branches still run with it.
                var askDlg = new Utils.Dialog.AskText();

                // if defined oneway encryption, we should not allow to show raw value
                if (column.OneWayEncrypt != null)
                {
                    // With one-way encryption the dialog opens empty and the entry is stored as
                    // its SHA-256 encoding; blank input stores an empty string.
                    if (askDlg.ShowDialog() == DialogResult.OK)
                        value = (askDlg.Value.Trim().Length == 0) ? "" : Utils.Service.Crypto.Sha256Encode(askDlg.Value);
                }
                else
                {
                    askDlg.Value = value as string;
                    if( string.IsNullOrEmpty( column.Mask) == false)
                        askDlg.Mask = column.Mask;
                    if (askDlg.ShowDialog() == DialogResult.OK)
                        value = askDlg.Value.Trim();
                }

                // This check runs after the dialog, so cancelling on a not-null column whose value
                // is empty also shows the message and stops.
                if ( column.IsNotNull && string.IsNullOrEmpty(value as string))
                {
                    MessageBox.Show("Value can not be empty");
                    return;
                }
            }
            else if (colPropType == typeof(DateTime) || underlyingType == typeof(DateTime))
            {
                var askDlg = new Utils.Dialog.AskDate();
                // The empty choice is offered only for a DateTime? column that allows null.
                if (underlyingType != null && !column.IsNotNull)
                    askDlg.UseEmpty = true;

                if (askDlg.ShowDialog() == DialogResult.OK)
                {
                    value = askDlg.Date == null ? (DateTime?)null : askDlg.Date.Date;
                }
            }
            else
            {
                var askDlg = new Utils.Dialog.AskText();

                askDlg.Value = string.Format("{0}", value);
                if( column.Mask != null ) askDlg.Mask = column.Mask;

                if (askDlg.ShowDialog() == DialogResult.OK)
                {
                    // A nullable column that allows null takes empty text as null; text that is
                    // not a number is shown and the edit ends.
                    try
                    {
                        // Example for an int? column that allows null: blank text gives null, "12"
                        // gives 12 through ChangeType to int, and "abc" throws and its message is
                        // shown.
                        value = (underlyingType != null && !notNull && askDlg.Value.Trim().Length == 0) ? null : Convert.ChangeType(askDlg.Value, underlyingType ?? colPropType);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message);
                        return;
                    }
                }
            }

            // The property is set first, so for the pending new item the edit stays in memory
            // until SaveNewItem; any other row is written at once.
            column.Property.Property.SetValue(item, value, null);
            // Only this one column is sent to the database; if the update fails, the property gets
            // originalValue back before the row is redrawn.
            if (item != NewItem)
            {
                try
                {
                    if (GetConnection == null)
                        DBMapper.Service.Saver.Update((T)item, column.Property);
                    else
                        DBMapper.Service.SaverWC.UpdateInTransaction((T)item, GetConnection(), column.Property);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                    column.Property.Property.SetValue(item, originalValue, null);
                }
            }

            FillLine((T)item);
        }

    }
}
