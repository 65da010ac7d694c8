/*
 * Shows an IDataGrid in a modal form and returns the row the user picks, if any. Open builds the
 * form, Init subscribes to the grid source's events and adds an optional filter panel, and
 * ShowDialog then blocks until the form closes. The source raises OnInit to build the columns,
 * OnCellBound to fill cells and NewItemModeChanged to swap the toolbar buttons. The form sends
 * user actions back as Bind, EditCell, Delete, CreateNewItem, SaveNewItem and CancelNewItem. Init
 * must run before the form loads, because the Load handler calls data_.Bind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Utils {
	public partial class DataGridDialog : Form {

		/// <summary>
		/// A null width keeps the form maximized, a positive width sets that pixel width, and zero
		/// sizes the form to its columns in DataGridDialog_Load.
		/// </summary>
		private int? width_;
		private IDataGrid data_;

		public static T SelectSingle<T>(DataGrid<T> data, bool canAddNewItem=true, int? width= null) where T : new() {
			return (T)Open(data, DataGridDialogSelectMode.Single, canAddNewItem, width);
		}
		public static object Open(IDataGrid data, DataGridDialogSelectMode mode = DataGridDialogSelectMode.None, bool canAddNewItem = true, int? width = null) {
			DataGridDialog d = new DataGridDialog(mode, canAddNewItem, width);
			d.Init(data);
			d.Text = data.Title;
			d.ShowDialog();
			// SelectedItem stays null unless a left double-click picked a row in Single mode.
			return d.SelectedItem;
		}

		public object SelectedItem { get; set; }

		private DataGridDialogSelectMode mode_ = DataGridDialogSelectMode.None;
		private bool canAddNewItem_ = true;
		private DataGridDialog(DataGridDialogSelectMode mode, bool canAddNewItem, int? width = null) {
			InitializeComponent();
			width_ = width;
			mode_ = mode;
			canAddNewItem_ = canAddNewItem;
			// Any width, zero included, leaves the form in Normal state so the sizing done at load
			// takes effect.
			if (width_.HasValue) WindowState = FormWindowState.Normal;
			else WindowState= FormWindowState.Maximized;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public bool CanAddNewItem {
			get { return canAddNewItem_; }
		}

		public bool CanEditItem {
			get { return mode_ == DataGridDialogSelectMode.None; }
		}

		/// <summary>
		/// The filter panel goes in row 1, column 0, and the Find button goes beside it in column
		/// 1. The button and the panel's OnFilter event both rebind the data.
		/// </summary>
		private void createFilterPanel() {
			if (data_.GetFilterPanel != null) {
				Panel p = data_.GetFilterPanel.Create();
				p.Dock = DockStyle.Fill;
				layout.Controls.Add(p, 0, 1);
				Button b = new Button();
				b.Text = "Find";
				b.Dock = DockStyle.Fill;
				b.AutoSize = true;
				layout.Controls.Add(b, 1, 1);
				b.Click += (object s, EventArgs e) => data_.Bind();
				data_.GetFilterPanel.OnFilter += delegate () { data_.Bind(); };
				p.Focus();
			}
		}

		public void Init(IDataGrid data) {
			data_ = data;
			createFilterPanel();
			tsNewItemPanel.Visible = CanAddNewItem;
			data_.NewItemModeChanged += new DataGridEvent(data__NewItemModeChanged);
			data_.OnCellBound += new DataGridCellBound(data__OnCellBound);
			data_.OnInit += new DataGridInit(data__OnInit);
			// Init is called last, so OnInit and later events reach handlers that are already
			// subscribed.
			data_.ItemIndex = new DataGridViewItemIndex(grid);
			data_.Init();
		}

		/// <summary>
		/// Adds one text column for each DataGridColumn, named after its property, with the column
		/// object kept in Tag. A required column gets a star before its header, so the caption
		/// "Name" becomes "*Name".
		/// </summary>
		void data__OnInit(List<DataGridColumn> columns) {
			grid.AutoGenerateColumns = false;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToOrderColumns = false;
			grid.ReadOnly = true;
			grid.AutoSize = true;
			foreach (DataGridColumn c in columns) {
				DataGridViewTextBoxColumn dc = new DataGridViewTextBoxColumn();
				dc.Name = c.Property.Property.Name;
				dc.HeaderText = (c.IsNotNull ? "*" :  "") + c.Caption;
				dc.Tag = c;
				grid.Columns.Add(dc);
			}
			grid.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(grid_CellMouseDoubleClick);
			grid.CellMouseClick += new DataGridViewCellMouseEventHandler(grid_CellMouseClick);
		}

		/// <summary>
		/// A right click on a data row opens a Delete and Edit menu at the cell's top-left corner.
		/// It does nothing for the unsaved new item, or when the mode is not None.
		/// </summary>
		void grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
			int row = e.RowIndex;
			int col = e.ColumnIndex;

			if (row >= 0 && e.Button == MouseButtons.Right) {
				object item = data_.GetItem(row);
				if (data_.IsNewItemMode && item == data_.NewItem)
					return;
				
				else if (CanEditItem) {
					ContextMenu cm = new ContextMenu();

					MenuItem mi = cm.MenuItems.Add("Delete");
					mi.Click += new EventHandler(DeleteItem);
					// Delete keeps only the row index in Tag, while Edit keeps the row and column
					// for EditCell.
					mi.Tag = row;

					mi = cm.MenuItems.Add("Edit");

					mi.Click += new EventHandler(EditItem);
					mi.Tag = new int[] { row, col };

					Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
					cm.Show(grid, new Point(r.X, r.Y));
				}
			}
		}

		private void DeleteItem(object sender, EventArgs e) {
			string msg = string.Empty;
			int row = (int)(sender as MenuItem).Tag;
			object d = data_.GetItem(row);
			// Delete returns false and fills msg with the reason, which is shown to the user.
			if (!data_.Delete(d, ref msg)) {
				MessageBox.Show(msg);
			}
		}

		private void EditItem(object sender, EventArgs e) {
			int[] rowcol = (int[])(sender as MenuItem).Tag;
			object d = data_.GetItem(rowcol[0]);

			data_.EditCell(d, rowcol[1]);

		}

		/// <summary>
		/// A left double-click edits the cell when editing is allowed or the row is the pending new
		/// item. Otherwise, in Single mode, it takes the row as the result and closes; other modes
		/// do nothing.
		/// </summary>
		void grid_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e) {
			int row = e.RowIndex;
			int col = e.ColumnIndex;

			if (col>=0 && row >= 0 && e.Button == MouseButtons.Left) {
				if (CanEditItem || (data_.IsNewItemMode && data_.GetItem(row) == data_.NewItem)) {
					object d = data_.GetItem(row);
					data_.EditCell(d, col);
				}
				else if (mode_ == DataGridDialogSelectMode.Single) {
					SelectedItem = data_.GetItem(row);
					Close();
				}
			}
		}

		void data__OnCellBound(object item, int columnIndex, object value, string displayedValue) {
			// The row is found from the item through GetIndex rather than from a row number, and
			// only the display text is written.
			grid[columnIndex, data_.GetIndex(item)].Value = displayedValue;
		}

		/// <summary>
		/// While a new item is pending, Save and Cancel take the place of Add.
		/// </summary>
		void data__NewItemModeChanged() {
			tbCancelItem.Visible = data_.IsNewItemMode;
			tbSaveItem.Visible = data_.IsNewItemMode;
			tbNewItem.Visible = !data_.IsNewItemMode;
		}

	
		/// <summary>
		/// The data is bound before sizing. For a positive width, a 1000-pixel-high working area
		/// gives a height of 750 and a top of 125. For a zero width, a row header of 40 and two
		/// 100-pixel columns give 40+100+105+105 = 350.
		/// </summary>
		private void DataGridDialog_Load(object sender, EventArgs e) {
			data_.Bind();
			if (width_.HasValue && width_.Value>0) {
				Height = Screen.PrimaryScreen.WorkingArea.Height * 3 / 4;
				Width = width_.Value;
				Left = (Screen.PrimaryScreen.WorkingArea.Width - width_.Value) / 2;
				Top = Screen.PrimaryScreen.WorkingArea.Height / 8;
			} else if(width_.HasValue && width_.Value ==0) {
				int width = grid.RowHeadersWidth+100;
				foreach(DataGridViewColumn c in grid.Columns)
					width += c.Width+5;
				
				Width = width;
				Height = Screen.PrimaryScreen.WorkingArea.Height * 3 / 4;
				Left = (Screen.PrimaryScreen.WorkingArea.Width - width) / 2;
				Top = Screen.PrimaryScreen.WorkingArea.Height / 8;
			}
		}

		private void tbNewItem_Click(object sender, EventArgs e) {
			data_.CreateNewItem();
		}

		private void tbSaveItem_Click(object sender, EventArgs e) {
			string msg = string.Empty;
			if (!data_.SaveNewItem(ref msg))
				MessageBox.Show(msg);
		}

		private void tbCancelItem_Click(object sender, EventArgs e) {
			data_.CancelNewItem();
		}
	}
}
