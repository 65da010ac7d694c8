using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils
{
    public delegate void DataGridInit(List<DataGridColumn> columns);
    public delegate void DataGridEvent();
    public delegate void DataGridCellBound(object item, int columnIndex, object value, string displayedValue);
    public delegate void FilterPanelEvent();

    public enum DataGridDialogSelectMode { None, Single }

    /// <summary>
    /// SwitchByClick comes first, so it is the default and a bool column toggles on a click.
    /// </summary>
    public enum DataGridValuesEditorType { SwitchByClick, ComboboxDialog, MultiSelect }

    /// <summary>
    /// What DataGridDialog needs of a grid, whatever its item type.
    /// </summary>
    public interface IDataGrid
    {
        event DataGridEvent NewItemModeChanged;
        event DataGridCellBound OnCellBound;
        event DataGridInit OnInit;

        string Title { get; }
        IFilterPanel GetFilterPanel { get; }
        IDataGridItemIndex ItemIndex { get; set; }
        bool IsNewItemMode { get; }
        object NewItem { get; }

        void Init();
        void Bind();
        object GetItem(int rowIndex);
        int GetIndex(object item);
        bool Delete(object item, ref string error);
        void EditCell(object item, int colIndex);
        void CreateNewItem();
        bool SaveNewItem(ref string error);
        void CancelNewItem();
    }

    /// <summary>
    /// Keeps which row of the view shows which item.
    /// </summary>
    public interface IDataGridItemIndex
    {
        void Insert(object item);
        void Add(object item);
        void Clear();
        int GetIndex(object item);
        object GetItem(int rowIndex);
        void Delete(object item);
    }

    public interface IFilterPanel
    {
        Panel Create();
        event FilterPanelEvent OnFilter;
    }
}
