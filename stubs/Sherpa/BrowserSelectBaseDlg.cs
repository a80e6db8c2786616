// Stand-in for the browser selection dialog of the Sherpa host framework (not available):
// shows the business tier's browser data in a grid and keeps the rows that the user selects in the params.
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Sherpa.BSTierInterface;

namespace Sherpa.SherpaBSTier
{
	public class BrowserSelectBaseDlg : Form
	{
		protected Panel pnlMain;
		protected Panel pnlTabs;
		protected Panel panelData;
		protected Panel pnlSelected;
		protected Panel pnlOptions;
		protected Panel panelButtons;
		protected Panel pnlMonitor;
		protected UltraGrid ultraGrid1;
		protected Label lblNumSelected;
		protected Button btnSelectAll;
		protected Button btnDeselectAll;
		protected Button btnShowFilters;
		protected Button btnMonitorOK;
		protected Button btnGetAll;

		private BSTier mBSTier;
		private BrowserParam mBrowserParam;

		public BrowserSelectBaseDlg()
		{
			InitializeComponent();
		}

		public BrowserSelectBaseDlg(BSTier bsTier, ISetupParams brParam) : this()
		{
			mBSTier = bsTier;
			mBrowserParam = brParam as BrowserParam;
		}

		/// <summary>The column whose values name the selected rows in the params; null: no manual selection.</summary>
		protected virtual string DefineManualSelectKey()
		{
			return null;
		}

		/// <summary>Shows the business tier's browser data.</summary>
		protected void ApplyBrowserData()
		{
			System.Data.DataSet ds = mBSTier.GetBrowserData();
			ultraGrid1.DataSource = (ds != null && ds.Tables.Count > 0) ? ds.Tables[0] : null;
			lblNumSelected.Text = ultraGrid1.Rows.Count + " Records";
		}

		/// <summary>Dialog to params: the key values of the selected rows (none selected: all rows).</summary>
		protected virtual void InitToBrowserParam()
		{
			int keyColumn = KeyColumn();
			if (keyColumn < 0)
				return;
			mBrowserParam.SampleIDs.Clear();
			BrowserSelectBaseParam baseParam = mBrowserParam as BrowserSelectBaseParam;
			if (baseParam != null)
				baseParam.SelectKey = DefineManualSelectKey();
			for (int row = 0; row < ultraGrid1.Rows.Count; row++)
			{
				if (ultraGrid1.Rows[row].Selected)
					mBrowserParam.SampleIDs.Add(ultraGrid1.Rows[row].Cells[keyColumn].Value);
			}
		}

		/// <summary>Params to dialog: selects the rows that the params name.</summary>
		protected virtual void InitFromBrowserParam()
		{
			int keyColumn = KeyColumn();
			BrowserSelectBaseParam baseParam = mBrowserParam as BrowserSelectBaseParam;
			if (keyColumn < 0 || (baseParam != null && baseParam.SelectKey != DefineManualSelectKey()))
				return;
			for (int row = 0; row < ultraGrid1.Rows.Count; row++)
			{
				ultraGrid1.Rows[row].Selected =
					mBrowserParam.SampleIDs.Contains(ultraGrid1.Rows[row].Cells[keyColumn].Value);
			}
		}

		private int KeyColumn()
		{
			string key = DefineManualSelectKey();
			UltraGridBand band = ultraGrid1.DisplayLayout.Bands[0];
			for (int col = 0; mBrowserParam != null && col < band.Columns.Count; col++)
			{
				if (band.Columns[col].Key == key)
					return col;
			}
			return -1;
		}

		private void SelectAll(bool selected)
		{
			for (int row = 0; row < ultraGrid1.Rows.Count; row++)
				ultraGrid1.Rows[row].Selected = selected;
		}

		private void ultraGrid1_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
		{
			int cnt = 0;
			for (int row = 0; row < ultraGrid1.Rows.Count; row++)
			{
				if (ultraGrid1.Rows[row].Selected)
					cnt++;
			}
			lblNumSelected.Text = cnt > 0 ? cnt + " Selected" : ultraGrid1.Rows.Count + " Records";
			btnGetAll.Text = cnt > 0 ? "Get Selected" : "Get All";
		}

		private void InitializeComponent()
		{
			pnlMain = new Panel();
			pnlTabs = new Panel();
			panelData = new Panel();
			pnlSelected = new Panel();
			pnlOptions = new Panel();
			panelButtons = new Panel();
			pnlMonitor = new Panel();
			ultraGrid1 = new UltraGrid();
			lblNumSelected = new Label();
			btnSelectAll = new Button();
			btnDeselectAll = new Button();
			btnShowFilters = new Button();
			btnMonitorOK = new Button();
			btnGetAll = new Button();

			ultraGrid1.Dock = DockStyle.Fill;
			ultraGrid1.AfterSelectChange += new AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);
			lblNumSelected.SetBounds(16, 8, 160, 24);
			btnSelectAll.SetBounds(548, 8, 104, 24);
			btnSelectAll.Text = "Select All";
			btnSelectAll.Click += delegate { SelectAll(true); };
			btnDeselectAll.SetBounds(660, 8, 104, 24);
			btnDeselectAll.Text = "Deselect All";
			btnDeselectAll.Click += delegate { SelectAll(false); };
			btnShowFilters.Visible = false;    // row filters are not part of this stand-in
			pnlSelected.Dock = DockStyle.Bottom;
			pnlSelected.Height = 40;
			pnlSelected.Controls.AddRange(new Control[] { lblNumSelected, btnSelectAll, btnDeselectAll, btnShowFilters });
			panelData.Dock = DockStyle.Fill;
			panelData.Controls.Add(ultraGrid1);
			panelData.Controls.Add(pnlSelected);
			pnlTabs.Dock = DockStyle.Left;
			pnlTabs.Width = 160;
			pnlMain.Dock = DockStyle.Fill;
			pnlMain.Controls.Add(panelData);
			pnlMain.Controls.Add(pnlTabs);

			pnlOptions.Dock = DockStyle.Bottom;
			pnlOptions.Height = 104;
			btnGetAll.SetBounds(16, 16, 128, 32);
			btnGetAll.Text = "Get All";
			btnGetAll.DialogResult = DialogResult.OK;
			btnGetAll.Click += delegate { InitToBrowserParam(); };
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 64;
			panelButtons.Controls.Add(btnGetAll);
			btnMonitorOK.Text = "OK";
			btnMonitorOK.DialogResult = DialogResult.OK;
			pnlMonitor.Dock = DockStyle.Bottom;
			pnlMonitor.Visible = false;        // the monitor mode is not part of this stand-in
			pnlMonitor.Controls.Add(btnMonitorOK);

			Controls.Add(pnlMain);
			Controls.Add(pnlOptions);
			Controls.Add(panelButtons);
			Controls.Add(pnlMonitor);
			Text = "File Browser - Selecting Samples";
			StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
