/*
 * Sample-browser selection dialog built on BrowserSelectBaseDlg that adds a Running Average option
 * group to the base layout and tells the base which column keys manual selection. The
 * parameterized constructor narrows the generic setup parameters to SampleBrowserParam and loads
 * them into the controls, and the Load handler applies browser data and loads them again once the
 * form appears.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

using Sherpa.BSTierInterface;
using Sherpa.SherpaBSTier;
using Topos.Utility;


namespace DraveZo.Data
{
    public class BrowserSelectionDlg : BrowserSelectBaseDlg
    {
        /// <summary>
        /// Null when the parameters passed in are not a SampleBrowserParam, because the constructor
        /// uses an as cast; Load then skips its setup.
        /// </summary>
        private SampleBrowserParam mSmplBrowserParam;
        private System.Windows.Forms.GroupBox grpRunningAvg;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numAvgSmpls;
        private System.Windows.Forms.CheckBox chkRunningAvg;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Parameterless form used without a session, so mSmplBrowserParam stays null.
        /// </summary>
        public BrowserSelectionDlg()
            {
                InitializeComponent();

            }

        public BrowserSelectionDlg(BSTier bsTier, Sherpa.BSTierInterface.ISetupParams brParam) 
            : base (bsTier, brParam)
        {
            InitializeComponent();

            // Convert the generic one (brParam) to our content with the type defined
            // in the SampleBrowserParam

            mSmplBrowserParam = brParam as SampleBrowserParam;
            InitFromBrowserParam();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Column key the base dialog uses for manual row selection.
        /// </summary>
        protected override string DefineManualSelectKey()
        {
            return "LinePos";
        }

        protected override void InitToBrowserParam()
        {
            base.InitToBrowserParam();
        }

        protected override void InitFromBrowserParam()
        {
            base.InitFromBrowserParam();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Resizes the inherited panels and grid and places the Running Average group in
        /// pnlOptions; the sample count starts at 2 and cannot go lower.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpRunningAvg = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numAvgSmpls = new System.Windows.Forms.NumericUpDown();
            this.chkRunningAvg = new System.Windows.Forms.CheckBox();
            this.panelData.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.pnlSelected.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlMonitor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.grpRunningAvg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAvgSmpls)).BeginInit();
            this.SuspendLayout();
            // 
            // panelData
            // 
            this.panelData.Name = "panelData";
            this.panelData.Size = new System.Drawing.Size(796, 502);
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.grpRunningAvg);
            this.pnlOptions.Location = new System.Drawing.Point(0, 502);
            this.pnlOptions.Name = "pnlOptions";
            this.pnlOptions.Size = new System.Drawing.Size(956, 104);
            // 
            // panelButtons
            // 
            this.panelButtons.Location = new System.Drawing.Point(0, 606);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(956, 64);
            // 
            // pnlSelected
            // 
            this.pnlSelected.Location = new System.Drawing.Point(0, 462);
            this.pnlSelected.Name = "pnlSelected";
            this.pnlSelected.Size = new System.Drawing.Size(796, 40);
            // 
            // pnlMain
            // 
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(956, 502);
            this.pnlTabs.DockPadding.Bottom = 10;
            this.pnlTabs.DockPadding.Left = 4;
            this.pnlTabs.DockPadding.Right = 4;
            this.pnlTabs.DockPadding.Top = 4;
            this.pnlTabs.Name = "pnlTabs";
            this.pnlTabs.Size = new System.Drawing.Size(160, 502);
            // 
            // pnlMonitor
            // 
            this.pnlMonitor.Name = "pnlMonitor";
            this.pnlMonitor.Size = new System.Drawing.Size(956, 64);
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Inset;
            this.ultraGrid1.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGrid1.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.ultraGrid1.DisplayLayout.Override.RowFilterAction = Infragistics.Win.UltraWinGrid.RowFilterAction.AppearancesOnly;
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new System.Drawing.Size(796, 462);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(548, 8);
            this.btnSelectAll.Name = "btnSelectAll";
            // 
            // btnDeselectAll
            // 
            this.btnDeselectAll.Location = new System.Drawing.Point(660, 8);
            this.btnDeselectAll.Name = "btnDeselectAll";
            // 
            // lblNumSelected
            // 
            this.lblNumSelected.Name = "lblNumSelected";
            // 
            // btnShowFilters
            // 
            this.btnShowFilters.Name = "btnShowFilters";
            // 
            // btnMonitorOK
            // 
            this.btnMonitorOK.Location = new System.Drawing.Point(876, 16);
            this.btnMonitorOK.Name = "btnMonitorOK";
            // 
            // btnGetAll
            // 
            this.btnGetAll.Name = "btnGetAll";
            // 
            // grpRunningAvg
            // 
            this.grpRunningAvg.Controls.Add(this.label1);
            this.grpRunningAvg.Controls.Add(this.numAvgSmpls);
            this.grpRunningAvg.Controls.Add(this.chkRunningAvg);
            this.grpRunningAvg.Location = new System.Drawing.Point(24, 16);
            this.grpRunningAvg.Name = "grpRunningAvg";
            this.grpRunningAvg.Size = new System.Drawing.Size(288, 64);
            this.grpRunningAvg.TabIndex = 1;
            this.grpRunningAvg.TabStop = false;
            this.grpRunningAvg.Text = "Running Average";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(152, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "Samples to Average";
            // 
            // numAvgSmpls
            // 
            this.numAvgSmpls.Location = new System.Drawing.Point(104, 24);
            this.numAvgSmpls.Minimum = new System.Decimal(new int[] {
                                                                        2,
                                                                        0,
                                                                        0,
                                                                        0});
            this.numAvgSmpls.Name = "numAvgSmpls";
            this.numAvgSmpls.Size = new System.Drawing.Size(40, 20);
            this.numAvgSmpls.TabIndex = 2;
            this.numAvgSmpls.Value = new System.Decimal(new int[] {
                                                                      2,
                                                                      0,
                                                                      0,
                                                                      0});
            this.numAvgSmpls.ValueChanged += new System.EventHandler(this.numAvgSmpls_ValueChanged);
            // 
            // chkRunningAvg
            // 
            this.chkRunningAvg.Location = new System.Drawing.Point(16, 24);
            this.chkRunningAvg.Name = "chkRunningAvg";
            this.chkRunningAvg.Size = new System.Drawing.Size(64, 24);
            this.chkRunningAvg.TabIndex = 0;
            this.chkRunningAvg.Text = "Enable";
            this.chkRunningAvg.CheckedChanged += new System.EventHandler(this.chkRunningAvg_CheckedChanged);
            // 
            // BrowserSelectionDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(956, 670);
            this.Name = "BrowserSelectionDlg";
            this.Load += new System.EventHandler(this.BrowserSelectionDlg_Load);
            this.panelData.ResumeLayout(false);
            this.pnlOptions.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.pnlSelected.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMonitor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.grpRunningAvg.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numAvgSmpls)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void BrowserSelectionDlg_Load(object sender, System.EventArgs e)
        {
            // Applies browser data first, then repeats the constructor's InitFromBrowserParam now
            // that the form has loaded.
            if (mSmplBrowserParam != null)
            {
                ApplyBrowserData();
                InitFromBrowserParam();
            }
        }



        private void numAvgSmpls_ValueChanged(object sender, System.EventArgs e)
        {
        }

        private void chkRunningAvg_CheckedChanged(object sender, System.EventArgs e)
        {
        }






    }
}
