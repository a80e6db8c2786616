// Stand-in for Infragistics.Win.UltraWinGrid (the Infragistics grid is not available):
// an UltraGrid that hands the showing, sorting and selecting of rows to a WinForms DataGridView.
// It shows one band: the bound table (a DataSet shows its first table).
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	/// <summary>
	/// Imitates the Infragistics grid over a WinForms DataGridView. UltraGrid binds the data source
	/// and keeps column settings by data column name, applying them again to each column the view
	/// adds after a rebinding. The layout, band, column, row and cell objects are made fresh on
	/// each access and only wrap the grid or its view. The override settings are only stored and
	/// nothing reads them, unlike Infragistics, where they set header sorting, row selection and
	/// row filtering.
	/// </summary>
	public enum HeaderClickAction { Default, SortSingle }
	public enum CellClickAction { Default, RowSelect }
	public enum RowFilterAction { Default, AppearancesOnly }
	public enum Activation { AllowEdit, NoEdit, Disabled }

	public class InitializeLayoutEventArgs : EventArgs { }
	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
	public class AfterSelectChangeEventArgs : EventArgs { }
	public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);

	public class UltraGrid : Control, ISupportInitialize
	{
		private DataGridView mView = new RowSelectView();
		private Label mCaption = new Label();
		private object mDataSource;
		private System.Collections.Generic.Dictionary<string, DataGridViewColumn> mColumnSettings =
			new System.Collections.Generic.Dictionary<string, DataGridViewColumn>();
		private UltraGridLayout mLayout;
		private RowsCollection mRows;

		public event InitializeLayoutEventHandler InitializeLayout;
		public event AfterSelectChangeEventHandler AfterSelectChange;
		public event PropertyChangedEventHandler PropertyChanged;

		public UltraGrid()
		{
			mCaption.Dock = DockStyle.Top;
			mCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			mView.Dock = DockStyle.Fill;
			mView.ReadOnly = true;
			mView.AllowUserToAddRows = false;
			mView.AllowUserToDeleteRows = false;
			mView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mView.SelectionChanged += delegate
			{
				if (AfterSelectChange != null)
					AfterSelectChange(this, new AfterSelectChangeEventArgs());
			};
			// Column settings made through the layout outlive the columns of a rebinding.
			mView.ColumnAdded += delegate(object sender, DataGridViewColumnEventArgs e)
			{
				DataGridViewColumn settings;
				if (mColumnSettings.TryGetValue(e.Column.DataPropertyName, out settings))
					ApplySettings(settings, e.Column);
			};
			Controls.Add(mView);
			Controls.Add(mCaption);
			mLayout = new UltraGridLayout(this);
			mRows = new RowsCollection(mView);
		}

		/// <summary>The settings kept for a column (a template not shown), applied to the shown one too.</summary>
		internal void SetColumn(string key, Action<DataGridViewColumn> set)
		{
			DataGridViewColumn settings;
			if (!mColumnSettings.TryGetValue(key, out settings))
				mColumnSettings[key] = settings = new DataGridViewTextBoxColumn();
			set(settings);
			foreach (DataGridViewColumn col in mView.Columns)
				if (col.DataPropertyName == key)
					ApplySettings(settings, col);
		}

		private static void ApplySettings(DataGridViewColumn settings, DataGridViewColumn col)
		{
			col.DefaultCellStyle.Format = settings.DefaultCellStyle.Format;
			col.Width = settings.Width;
			col.Visible = settings.Visible;
		}

		internal DataGridView View
		{
			get { return mView; }
		}

		public UltraGridLayout DisplayLayout
		{
			get { return mLayout; }
		}

		public RowsCollection Rows
		{
			get { return mRows; }
		}

		public override string Text
		{
			get { return mCaption.Text; }
			set { mCaption.Text = value; }
		}

		/// <summary>The table that band 0 shows: a DataSet's first table, a DataTable or a DataView's table.</summary>
		internal DataTable BoundTable
		{
			get
			{
				DataSet ds = mDataSource as DataSet;
				if (ds != null)
					return ds.Tables.Count > 0 ? ds.Tables[0] : null;
				DataView dv = mDataSource as DataView;
				return dv != null ? dv.Table : mDataSource as DataTable;
			}
		}

		public object DataSource
		{
			get { return mDataSource; }
			set
			{
				mDataSource = value;
				DataTable table = BoundTable;
				mView.DataSource = value;
				mView.DataMember = (value is DataSet && table != null) ? table.TableName : "";
				mView.ClearSelection();
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(new PropChangeInfo("DataSource")));
				if (InitializeLayout != null)
					InitializeLayout(this, new InitializeLayoutEventArgs());
			}
		}

		public void BeginInit() { }

		public void EndInit() { }
	}

	/// <summary>
	/// A DataGridView on which Ctrl+click adds a row to the selection or takes it out (Mono's loses the
	/// selection), and which selects no row when it binds (an UltraGrid selects none until the user does).
	/// </summary>
	class RowSelectView : DataGridView
	{
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);    // binds again, and selects the current row
			ClearSelection();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo hit = HitTest(e.X, e.Y);
			if ((ModifierKeys & Keys.Control) != 0 && hit.RowIndex >= 0)
				Rows[hit.RowIndex].Selected = !Rows[hit.RowIndex].Selected;
			else
				base.OnMouseDown(e);
		}
	}

	public class UltraGridLayout
	{
		private UltraGrid mGrid;
		private UltraGridOverride mOverride;

		internal UltraGridLayout(UltraGrid grid)
		{
			mGrid = grid;
			mOverride = new UltraGridOverride();
		}

		public UIElementBorderStyle BorderStyle
		{
			get { return mGrid.View.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Inset; }
			set { mGrid.View.BorderStyle = value == UIElementBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
		}

		public UltraGridOverride Override
		{
			get { return mOverride; }
		}

		public BandsCollection Bands
		{
			get { return new BandsCollection(mGrid); }
		}
	}

	public class UltraGridOverride
	{
		public HeaderClickAction HeaderClickAction { get; set; }
		public CellClickAction CellClickAction { get; set; }
		public DefaultableBoolean AllowRowFiltering { get; set; }
		public RowFilterAction RowFilterAction { get; set; }
	}

	public class BandsCollection
	{
		private UltraGrid mGrid;

		internal BandsCollection(UltraGrid grid)
		{
			mGrid = grid;
		}

		public int Count
		{
			// There is always one band here, unlike Infragistics, where a DataSet with relations
			// shows a child band for each relation.
			get { return 1; }
		}

		public UltraGridBand this[int index]
		{
			get
			{
				if (index != 0)
					throw new ArgumentOutOfRangeException("index");
				return new UltraGridBand(mGrid);
			}
		}
	}

	public class UltraGridBand
	{
		private UltraGrid mGrid;

		internal UltraGridBand(UltraGrid grid)
		{
			mGrid = grid;
		}

		public ColumnsCollection Columns
		{
			get { return new ColumnsCollection(mGrid); }
		}
	}

	public class ColumnsCollection
	{
		private UltraGrid mGrid;
		private DataColumnCollection mColumns;

		internal ColumnsCollection(UltraGrid grid)
		{
			mGrid = grid;
			DataTable table = grid.BoundTable;
			mColumns = table != null ? table.Columns : null;
		}

		public int Count
		{
			get { return mColumns != null ? mColumns.Count : 0; }
		}

		public UltraGridColumn this[int index]
		{
			get { return new UltraGridColumn(mGrid, mColumns[index]); }
		}

		public UltraGridColumn this[string key]
		{
			get
			{
				if (mColumns == null || !mColumns.Contains(key))
					throw new ArgumentException("No column " + key);
				return new UltraGridColumn(mGrid, mColumns[key]);
			}
		}
	}

	public class UltraGridColumn
	{
		private UltraGrid mGrid;
		private DataColumn mColumn;

		internal UltraGridColumn(UltraGrid grid, DataColumn column)
		{
			mGrid = grid;
			mColumn = column;
		}

		public string Key
		{
			get { return mColumn.ColumnName; }
		}

		public Type DataType
		{
			get { return mColumn.DataType; }
		}

		public string Format
		{
			set { mGrid.SetColumn(Key, delegate(DataGridViewColumn col) { col.DefaultCellStyle.Format = value; }); }
		}

		public int Width
		{
			set { mGrid.SetColumn(Key, delegate(DataGridViewColumn col) { col.Width = value; }); }
		}

		public bool Hidden
		{
			set { mGrid.SetColumn(Key, delegate(DataGridViewColumn col) { col.Visible = !value; }); }
		}

		/// <summary>The grid's cells are read-only whatever the activation.</summary>
		public Activation CellActivation { get; set; }
	}

	public class RowsCollection
	{
		private DataGridView mView;

		internal RowsCollection(DataGridView view)
		{
			mView = view;
		}

		public int Count
		{
			get { return mView.Rows.Count; }
		}

		public UltraGridRow this[int index]
		{
			get { return new UltraGridRow(mView.Rows[index]); }
		}
	}

	public class UltraGridRow
	{
		private DataGridViewRow mRow;

		internal UltraGridRow(DataGridViewRow row)
		{
			mRow = row;
		}

		public bool Selected
		{
			get { return mRow.Selected; }
			set { mRow.Selected = value; }
		}

		public CellsCollection Cells
		{
			get { return new CellsCollection((DataRowView)mRow.DataBoundItem); }
		}
	}

	public class CellsCollection
	{
		private DataRowView mRowView;

		internal CellsCollection(DataRowView rowView)
		{
			mRowView = rowView;
		}

		public UltraGridCell this[int index]
		{
			get { return new UltraGridCell(mRowView[index]); }
		}
	}

	public class UltraGridCell
	{
		private object mValue;

		internal UltraGridCell(object value)
		{
			mValue = value;
		}

		/// <summary>
		/// The value is read from the row when the cell is made, and it has no setter, unlike
		/// Infragistics, where a cell's Value reads and writes the bound row.
		/// </summary>
		public object Value
		{
			get { return mValue; }
		}
	}
}
