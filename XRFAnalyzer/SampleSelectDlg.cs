/*
 * Modal dialog that loads browser data from a BSTier into a grid and turns the user's row choices
 * into the SampleIDs list of a SampleSelectParam. The constructor loads the data at once through
 * btnApply_Click. From then on, selection events keep the buttons, the count label and mIsGetAll
 * in step with the selected rows. When Get All is clicked, InitBrowserParam reads the key column
 * of the chosen rows, or of every row when none are selected, and the dialog closes with OK.
 * Virtual hooks let derived dialogs pick the key column, the table shown, delete mode and extra
 * parameter setup.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;

using Topos.Utility;

using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;

namespace DraveZo.Data
{
	/// <summary>
	/// Afield Select Dialog provides for user input of parameters to select sample in a database. 
	/// </summary>
	public class SampleSelectDlg : System.Windows.Forms.Form, Sherpa.SherpaBSTier.IBSTierSetup
	{
		/// <summary>
		/// Source of the grid data, read by GetBrowserData.
		/// </summary>
		private Sherpa.SherpaBSTier.BSTier      mBSTier;
		/// <summary>
		/// Cast from ISetupParams in the constructor, so any other parameter type throws there; its
		/// SampleIDs list receives the collected key values.
		/// </summary>
		private SampleSelectParam             mSelParam;
		
		/// <summary>
		/// Dataset from the last load; it is null after a failed read, and GetTable depends on it.
		/// </summary>
		private System.Data.DataSet		    mDs;

		// initialization handler for seleteDataGrid
		private bool mSelectInitialize = false;

		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Panel panelData;
		private System.Windows.Forms.Button btnCancel;
		private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnDeselectAll;
		protected System.Windows.Forms.Button btnGetAll;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Label lblNumSelected;

		/// <summary>
		/// Key of the band 0 column whose values are collected; null turns off manual selection and
		/// ID collection altogether.
		/// </summary>
		private string mManualSelectKey = null;
		/// <summary>
		/// True while no row is selected, which makes InitializeManualSelections take every row
		/// instead of only the selected ones.
		/// </summary>
		private bool mIsGetAll = true;

		#region Constructors & Destructor
		/// <summary>
		/// Default constructor.  This constructor is only used in the form designer, and should not be used for any other purposes.  
		/// </summary>
		public SampleSelectDlg()
		{
		}

		/// <summary>
		/// Constructor assigns bsTier to the mBSTier member. 
		/// </summary>
		/// <param name="bsTier">An initialized <see cref="BSTier"/> object.</param>
		/// <param name="selParam">Browsing parameters of type <see cref="ISetupParams"/> object.</param>
		public SampleSelectDlg (BSTier bsTier, ISetupParams selParam)
		{
		
			mBSTier = bsTier;
			mSelParam = (SampleSelectParam)selParam;
            		
			// Controls must exist before the button visibility settings below can be applied.
			InitializeComponent();
			if (IsDeleteBrowser())
			{
				btnCancel.Visible = false;
				btnGetAll.Visible = false;
				btnSelectAll.Visible = true;
				btnDeselectAll.Visible = true;
				btnDone.Visible = true;
				Text = "File Manager - Deleting Samples";
			}

			// These stay disabled until ultraGrid1_InitializeLayout sees rows after the data
			// binds.
			this.btnGetAll.Enabled = false;
			this.btnSelectAll.Enabled = false;
			this.btnDeselectAll.Enabled = false;

			// This virtual call runs a derived override before the derived constructor body, so an
			// override must not rely on fields that body sets.
			mManualSelectKey = DefineManualSelectKey();
			if (mManualSelectKey == null)
			{
				btnSelectAll.Visible = false;
				btnDeselectAll.Visible = false;
			}

			ultraGrid1.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
			this.lblNumSelected.Visible = false;
			// Loads the grid here, so the data is already shown when Execute opens the dialog.
			btnApply_Click(this, null);
		}
		
		/// <summary> Clean up any resources being used </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if(ultraGrid1 != null)
				{
					ultraGrid1.Dispose();
					ultraGrid1 = null;
				}
			}
			base.Dispose( disposing );
		}

		#endregion // Constructors & Destructor

		public DataSet DataSetRef
		{
			get { return mDs; }
		}

		public BSTier BSTierRef
		{
			get	{ return mBSTier; }
		}
		
		public UltraGrid GridRef
		{
			get	{ return ultraGrid1; }
		}

		public int GridRowCount
		{
			get	{ return ultraGrid1.Rows.Count; }
		}

		/// <summary>
		/// When a derived dialog returns false, Get All leaves SampleIDs empty if no IDs were
		/// collected from the grid.
		/// </summary>
		protected virtual bool AllowGetAllSampleIDList
		{
			get	{ return true; }
		}

		/// <summary>
		/// A count of zero switches the label to the record count, so deselecting all of 12 rows
		/// shows "12 Records".
		/// </summary>
		private void UpdateNumSelected(int numsel)
		{
			if (numsel == 0)
			{
				UpdateNumRecords(numsel);
				return;
			}
			this.lblNumSelected.Text = string.Format("{0} Selected", numsel.ToString());
			this.lblNumSelected.Visible = true;
		}

		/// <summary>
		/// Zero means "count the grid now"; an empty grid still ends up showing "0 Records".
		/// </summary>
		private void UpdateNumRecords(int numrec)
		{
			if (numrec == 0)
			{
				numrec = this.ultraGrid1.Rows.Count;
			}
			this.lblNumSelected.Text = string.Format("{0} Records", numrec.ToString());
			this.lblNumSelected.Visible = true;
		}

		/// <summary>
		/// Returning null here hides Select All and Deselect All and skips every SampleID
		/// collection step.
		/// </summary>
		protected virtual string DefineManualSelectKey()
		{
			return "SplID";
		}

		protected virtual bool IsDeleteBrowser()
		{
			// defaults to NO
			return false;
		}

		protected virtual bool DeleteSelectedRecords()
		{
			// defaults to NO
			return false;
		}

		/// <summary>
		/// Applies the format to every column, in every band, whose DataType is DateTime; other
		/// columns are left as they are.
		/// </summary>
		protected void SetDateTimeFormat(string dtFormat)
		{
			//Apply the time format to all date and time Columns.
			for (int bindex = 0; bindex < this.ultraGrid1.DisplayLayout.Bands.Count; bindex++)
			{
				for (int col = 0; col < this.ultraGrid1.DisplayLayout.Bands[bindex].Columns.Count; col++)
				{
                    if (ultraGrid1.DisplayLayout.Bands[bindex].Columns[col].DataType == System.Type.GetType("System.DateTime"))
                    {
						this.ultraGrid1.DisplayLayout.Bands[bindex].Columns[col].Format = dtFormat;
                    }
				}
			}
		}

		/// <summary>
		/// Call the BSTier to get the Sample Select Data.
		/// </summary>
		protected virtual DataSet GetBrowserData()
		{
			// Both catch paths show a message and fall through to return null, which
			// btnApply_Click treats as "no data".
			DataSet	dataSet = null;

			try
			{
				dataSet = mBSTier.GetBrowserData();
			}
			catch(Topos.ToposExceptions.BSTierException exc)
			{
                ExceptionMessageBox.Show("Failure reading the file to retrieve the Browser Data", exc);
			}
            catch (Exception e)
            {
                string msg = "Failure reading the file to retrieve the Browser Data";
                string supplement = "Possible inappropriate file format or incorrect file type";
                ExceptionMessageBox.Show(msg, supplement, e);
            }
			return dataSet;
		}

		protected void SetDateTimeFormat(int band, int column, string dtFormat)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[column].Format = dtFormat;
		}
		
		protected void SetDateTimeFormat(int band, string columnName, string dtFormat)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[columnName].Format = dtFormat;
		}

		protected void SetColumnWidth(int band, string columnName, int width)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[columnName].Width = width;
		}

		protected void SetColumnWidth(int band, int column, int width)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[column].Width = width;
		}

		protected void HideColumn(int band, string columnName)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[columnName].Hidden = true;
		}
		protected void HideColumn(int band, int columnIndex)
		{
			this.ultraGrid1.DisplayLayout.Bands[band].Columns[columnIndex].Hidden = true;
		}
		/// <summary>
		/// Set the activation type of the grid band columns.
		/// </summary>
		private void InitCellActivation(Activation activationType) 
		{
			// Get Grid Bands.
			for(int  bindex=0; bindex < this.ultraGrid1.DisplayLayout.Bands.Count; bindex++ )
			{
				// Get Grid Columns.
				for(int col=0;col < this.ultraGrid1.DisplayLayout.Bands[bindex].Columns.Count;col++)
				{
					// Used with Activation.Disabled after loading, so no cell of any band can be
					// activated for editing.
					this.ultraGrid1.DisplayLayout.Bands[bindex].Columns[col].CellActivation = activationType;
				}
			}
		}

		private void InitBrowserParam()
		{
			// The derived hook runs first so that its setup is in place before the selected IDs
			// are collected.
			InitDerivedBrowserParam();
			this.InitializeManualSelections();
		}

		private void InitSelectionParam()
		{
			InitDerivedSelectionParam();
		}

		/// <summary>
		/// Looks up the index of the key column in band 0 and then copies that cell from each
		/// qualifying row. The row loop sits inside the try, so a failed cell lookup ends in a
		/// message box rather than an exception.
		/// </summary>
		private void InitializeManualSelections()
		{
			if (mManualSelectKey == null)
				return;

			int keyColumn = -1;
			UltraGridBand	band = this.ultraGrid1.DisplayLayout.Bands[0];
			for (int col = 0; col < this.ultraGrid1.DisplayLayout.Bands[0].Columns.Count; col++)
			{
				if (band.Columns[col].Key == mManualSelectKey)
				{
					keyColumn = col;
					break;
				}
			}

			// Use the SampleIDs array in the mSelParam object  
            mSelParam.SampleIDs.Clear();

			try
			{
				for (int row = 0; row < this.ultraGrid1.Rows.Count; row++)
				{
					// With 5 rows and 2 of them selected, 2 IDs are added; with none selected,
					// mIsGetAll is true and all 5 are added.
					if (this.ultraGrid1.Rows[row].Selected || mIsGetAll)
					{
						mSelParam.SampleIDs.Add(this.ultraGrid1.Rows[row].Cells[keyColumn].Value);
					}
				}

				// sorting if only one selected can cause an exception to be thrown
				if (mSelParam.SampleIDs.Count > 1)
				{
					this.mSelParam.SampleIDs.Sort();
				}
			}
			catch
			{
				MessageBox.Show("A Failure occurred finding the manual selections");
			}

		}

		/// <summary>
		/// Fallback collector that takes the key value of every row whatever the selection, and
		/// does not sort the result.
		/// </summary>
		private void InitializeGetAllSampleIDs()
		{
			if (mManualSelectKey == null)
				return;

			int keyColumn = -1;
			UltraGridBand	band = this.ultraGrid1.DisplayLayout.Bands[0];
			for (int col = 0; col < this.ultraGrid1.DisplayLayout.Bands[0].Columns.Count; col++)
			{
				if (band.Columns[col].Key == mManualSelectKey)
				{
					keyColumn = col;
					break;
				}
			}
			try
			{	
				mSelParam.SampleIDs.Clear();
				
				// Place all the SampleIDs in the list
				for (int row = 0; row < this.ultraGrid1.Rows.Count; row++)
				{
					mSelParam.SampleIDs.Add(this.ultraGrid1.Rows[row].Cells[keyColumn].Value);
				}
			}
			catch
			{
				MessageBox.Show("A Failure occurred building query Id list");
			}
		}

		public bool GridRowSelected(int rowIndex)
		{
			return ultraGrid1.Rows[rowIndex].Selected;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SampleSelectDlg));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.btnDone = new System.Windows.Forms.Button();
            this.btnGetAll = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDeselectAll = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.panelData = new System.Windows.Forms.Panel();
            this.lblNumSelected = new System.Windows.Forms.Label();
            this.ultraGrid1 = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.panelButtons.SuspendLayout();
            this.panelData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnDone);
            this.panelButtons.Controls.Add(this.btnGetAll);
            this.panelButtons.Controls.Add(this.btnCancel);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 598);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(1016, 64);
            this.panelButtons.TabIndex = 0;
            // 
            // btnDone
            // 
            this.btnDone.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDone.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnDone.Location = new System.Drawing.Point(848, 24);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(144, 32);
            this.btnDone.TabIndex = 7;
            this.btnDone.Text = "Done";
            this.btnDone.Visible = false;
            // 
            // btnGetAll
            // 
            this.btnGetAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnGetAll.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnGetAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGetAll.Location = new System.Drawing.Point(128, 16);
            this.btnGetAll.Name = "btnGetAll";
            this.btnGetAll.Size = new System.Drawing.Size(128, 32);
            this.btnGetAll.TabIndex = 5;
            this.btnGetAll.Tag = "1";
            this.btnGetAll.Text = "Get All";
            this.btnGetAll.Click += new System.EventHandler(this.btnGetAll_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnCancel.Location = new System.Drawing.Point(16, 16);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 32);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDeselectAll
            // 
            this.btnDeselectAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnDeselectAll.BackColor = System.Drawing.SystemColors.Control;
            this.btnDeselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnDeselectAll.Location = new System.Drawing.Point(896, 560);
            this.btnDeselectAll.Name = "btnDeselectAll";
            this.btnDeselectAll.Size = new System.Drawing.Size(104, 24);
            this.btnDeselectAll.TabIndex = 4;
            this.btnDeselectAll.Text = "Deselect All";
            this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnSelectAll.BackColor = System.Drawing.SystemColors.Control;
            this.btnSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnSelectAll.Location = new System.Drawing.Point(784, 560);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(104, 24);
            this.btnSelectAll.TabIndex = 3;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // panelData
            // 
            this.panelData.BackColor = System.Drawing.Color.White;
            this.panelData.Controls.Add(this.lblNumSelected);
            this.panelData.Controls.Add(this.ultraGrid1);
            this.panelData.Controls.Add(this.btnSelectAll);
            this.panelData.Controls.Add(this.btnDeselectAll);
            this.panelData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelData.Location = new System.Drawing.Point(0, 0);
            this.panelData.Name = "panelData";
            this.panelData.Size = new System.Drawing.Size(1016, 598);
            this.panelData.TabIndex = 3;
            // 
            // lblNumSelected
            // 
            this.lblNumSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblNumSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lblNumSelected.Location = new System.Drawing.Point(24, 560);
            this.lblNumSelected.Name = "lblNumSelected";
            this.lblNumSelected.Size = new System.Drawing.Size(160, 24);
            this.lblNumSelected.TabIndex = 5;
            this.lblNumSelected.Text = "0 Selected";
            this.lblNumSelected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGrid1.Cursor = System.Windows.Forms.Cursors.Default;
            this.ultraGrid1.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Inset;
            this.ultraGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ultraGrid1.Location = new System.Drawing.Point(0, 0);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(1016, 544);
            this.ultraGrid1.TabIndex = 0;
            this.ultraGrid1.Text = "Choose Search Parameters and Click [Search]";
            this.ultraGrid1.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
            this.ultraGrid1.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGrid1_AfterSelectChange);
            // 
            // SampleSelectDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1016, 662);
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.panelButtons);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "SampleSelectDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "File Browser - Selecting Samples";
            this.panelButtons.ResumeLayout(false);
            this.panelData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion // Windows Form Designer generated code


		#region Event Handlers
		/// <summary>
		/// Collects the selections before closing, since the parameters are read after the dialog
		/// returns.
		/// </summary>
		private void btnSelected_Click(object sender, System.EventArgs e)
		{
			InitBrowserParam();
			Close();
			return;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Refreshes the parameters, fetches the dataset and binds the table chosen by SelectTable.
		/// It then formats the date columns and updates the prompt, the count label and cell
		/// activation. A null dataset resets the grid to an empty table.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			// Set the Browser Params.
			InitBrowserParam();


			// Get Data from BSTier.
			mDs = GetBrowserData();
			
			// If failure or no data found, then reset and exit.
			if(null !=  mDs)
			{
				// Apply the data to the Grid.
                this.ultraGrid1.DataSource = SelectTable(mDs);

				// Format the time.
				SetDateTimeFormat(Utils.DateTimeFormatString);

				// An empty result still binds, but selection setup and cell locking are skipped
				// and only "No Samples Found" is shown.
				if (this.ultraGrid1.Rows.Count > 0)
				{
					if (IsDeleteBrowser())
					{
						this.ultraGrid1.Text = "Select One or More of the Displayed Samples to Delete";
					}
					else
					{
						this.ultraGrid1.Text = "Click [Get All] or Select One or More of the Displayed Samples to Accept";
					}
					this.UpdateNumRecords(this.ultraGrid1.Rows.Count);
					InitSelectionParam();
					InitCellActivation(Activation.Disabled);
				}
				else
				{
					this.ultraGrid1.Text = "No Samples Found";
					this.UpdateNumRecords(0);
					btnGetAll.Text = "Get All";
				}
			}
			else // No data found.
			{
				// Binds an empty table rather than null so the grid shows no rows or columns from
				// an earlier load.
				this.ultraGrid1.DataSource = new DataTable();	// Provide for empty grid data.
				this.ultraGrid1.Refresh();
				this.ultraGrid1.Text = "Choose Search Parameters and Click [Search]";
			}
		}


		
		private void ultraGrid1_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// Fires on binding, so Get All and Select All are only enabled once the grid has rows.
			this.btnGetAll.Enabled = (this.ultraGrid1.Rows.Count) > 0;
            this.btnSelectAll.Enabled = (this.ultraGrid1.Rows.Count) > 0;

			// button is always disabled when layout changes.
			this.btnDeselectAll.Enabled = false;
		}

		private void ultraGrid1_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
		{
			// Skipped while Select All or Deselect All loop over the rows; those handlers set the
			// buttons and label themselves afterwards.
			if (mSelectInitialize == false)
			{
				// Check number of rows selected.
				int cnt = 0;
				for (int rowIndex = 0; rowIndex < this.ultraGrid1.Rows.Count; rowIndex++)
				{
					if (this.ultraGrid1.Rows[rowIndex].Selected == true)
					{
						cnt++ ;
					}
				}
				// With 10 rows and 3 selected, both select buttons are enabled, Get All reads "Get
				// Selected", mIsGetAll becomes false and the label shows "3 Selected".
				this.btnSelectAll.Enabled = (cnt < this.ultraGrid1.Rows.Count) ? true : false;
				this.btnDeselectAll.Enabled = (cnt > 0) ? true : false;
				if (mManualSelectKey != null)
				{
					btnGetAll.Text = (cnt > 0) ? "Get Selected" : "Get All";
					mIsGetAll = (cnt > 0) ? false : true;
				}
				this.UpdateNumSelected(cnt);
			}
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			// Setting the flag stops AfterSelectChange from recounting the rows on every single
			// row change during the loop.
			mSelectInitialize = true;
			for (int rowIndex = 0; rowIndex < this.ultraGrid1.Rows.Count; rowIndex++)
			{
				this.ultraGrid1.Rows[rowIndex].Selected = true;
			}
			mSelectInitialize = false;

			this.btnSelectAll.Enabled = false;
			this.btnDeselectAll.Enabled = true;
			this.btnGetAll.Text = "Get Selected";
			this.UpdateNumSelected(this.ultraGrid1.Rows.Count);
			mIsGetAll = false;
		}

		private void btnDeselectAll_Click(object sender, System.EventArgs e)
		{
			mSelectInitialize = true;
			for (int rowIndex = 0; rowIndex < this.ultraGrid1.Rows.Count; rowIndex++)
			{
				this.ultraGrid1.Rows[rowIndex].Selected = false;
			}
			mSelectInitialize = false;

			this.btnSelectAll.Enabled = true;
			this.btnDeselectAll.Enabled = false;
			this.btnGetAll.Text = "Get All";
			mIsGetAll = true;
			this.UpdateNumRecords(this.ultraGrid1.Rows.Count);
		}

		/// <summary>
		/// The button's DialogResult is OK, so GetStatus reports true after this closes the dialog.
		/// The full-list fallback runs only when collecting found no IDs.
		/// </summary>
		private void btnGetAll_Click(object sender, System.EventArgs e)
		{
			InitBrowserParam();
			if (AllowGetAllSampleIDList && mSelParam.SampleIDs.Count == 0)
				this.InitializeGetAllSampleIDs();
			Close();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Both select buttons are disabled only when a derived override reports that records
			// were deleted.
			if (DeleteSelectedRecords())
			{
				this.btnSelectAll.Enabled = false;
				this.btnDeselectAll.Enabled = false;
			}
		}

		protected virtual void InitDerivedBrowserParam()
		{
		}
		protected virtual void InitDerivedSelectionParam()
		{
		}

        /// <summary>
        /// The first table is the default; a dataset with no tables gives null, which leaves the
        /// grid without rows.
        /// </summary>
        protected virtual DataTable SelectTable(DataSet dataSet)
        {
            if (dataSet.Tables.Count > 0)
            {
                return dataSet.Tables[0];
            }
            return null;
        }

        /// <summary>
        /// Return the table in the dataset by its name.  This is useful for 
        /// DataSet Objects which contain more than one table.
        /// </summary>
        /// <param name="tableName">The table name to be used to retrieve the table</param>
		protected DataTable GetTable(string tableName)
		{
			// Reads mDs, so it is only valid after a load has succeeded; before that mDs is null.
			return mDs.Tables[tableName];
		}

		#endregion // Methods
		/// <summary>
		/// This method must be implemented to satisfy the
		/// Sherpa.SherpaBSTier.IBSTierSetup interface.
		/// This method shows the SampleSelectDlg as a model 
		/// dialog.
		/// </summary>
		public virtual void Execute()
		{
			// ShowDialog blocks until a button closes the form, and DialogResult is then ready for
			// GetStatus.
			this.ShowDialog();
		}
		/// <summary>
		/// This method must be implemented to satisfy the
		/// Sherpa.SherpaBSTier.IBSTierSetup interface.
		/// This method determines the return value of the 
		/// SampleSelectDlg whether the user selected the 
		/// OK or Cancel button.
		/// </summary>
		/// <seealso cref="Sherpa.SherpaBSTier.IBSTierSetup.GetStatus"/>
		/// <returns>Returns true if the user selected OK; 
		/// otherwise false.</returns>
		public virtual bool GetStatus()
		{
			// Only an OK result counts, and Get All and Done are the buttons that set it; Cancel
			// or closing the window gives false.
			bool result = false;
			if(DialogResult.OK == this.DialogResult)
			{
				result = true;
			}
			return result;
		}


	}	// End of Class

}	// End of Namespace
