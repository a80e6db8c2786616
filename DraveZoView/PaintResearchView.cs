/*
 * Shows a detail panel under the research grid for the current row of the "Samples" table, where
 * the user can attach a picture (stored as raw bytes in the row) and edit a comment.
 * InitializeView makes sure the Picture and Comment columns exist, caches the column indexes and
 * binds to the table's currency manager. After that, every change of current row calls
 * RefreshForm, which fills the labels and decodes the picture. Importing, deleting and editing the
 * comment all write straight into mCurrentRow and raise mPictureViewChanged, and Deactivate
 * reports that change through SessionDataChanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;

using Topos;
using Topos.SessionTypes;
using Sherpa.View.Utilities;
using Sherpa.View;
using Sherpa.View.Research;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

namespace DraveZo.View
{
	public class PaintResearchView : ResearchView
	{
		/// <summary>
		/// Column positions in the parent table, looked up by name in InitializeView; IndexOf
		/// returns -1 when a column is missing.
		/// </summary>
		private int				mHuIDIdx;
		private int				mRoomIDIdx;
		private int				mSubCodeIdx;
		private int				mCompIdx;
		private int				mTestQuadIdx;
		private int				mTypeIdx;
		private int				mCommentIdx;
		private int				mPictIdx;
		private int				mCompCondIdx;
		private int				mResultsIdx;
		/// <summary>
		/// The row shown in the panel, set by RefreshForm; the picture and comment handlers write
		/// into it.
		/// </summary>
		private DataRow			mCurrentRow;
		/// <summary>
		/// Raised by any picture or comment edit, cleared when the view is activated, and read when
		/// it is deactivated.
		/// </summary>
		private bool			mPictureViewChanged;

		private System.Windows.Forms.Panel panelDisplay;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Button btnPicImport;
		private System.Windows.Forms.Button btnPicDelete;
		private System.Windows.Forms.Label lblHuID;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Label lblComponent;
		private System.Windows.Forms.Label lblRoomID;
		private System.Windows.Forms.Label lblRoomIDData;
		private System.Windows.Forms.Label lblTypeData;
		private System.Windows.Forms.Label lblCompData;
		private System.Windows.Forms.Label lblSubCodeData;
		private System.Windows.Forms.Label lblHuIDData;
		private System.Windows.Forms.Label lblTestQuadData;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
		private System.Windows.Forms.Label lblComment;
		private System.Windows.Forms.TextBox txtCommentData;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblCompCondData;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblResultsData;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Names the table used both for the column lookup and for the currency-manager binding.
		/// </summary>
		private string			mParentTable = "Samples";

		public PaintResearchView()
		{
			InitializeComponent();
		}

		public PaintResearchView(SherpaViewProp prop, ISession iSess)
			: base(prop, iSess)
		{
			InitializeComponent();

			mPictureViewChanged = false;
			this.SuspendLayout();
			// Moves the designer-built panel out of the form and into the base class's PanelMain.
			this.Controls.Remove(panelDisplay);
			this.PanelMain.Controls.Add(panelDisplay);
			this.ResumeLayout();
			this.DesignerViewEnabled = false;
			// Lets Grid_PropertyChanged notice when the grid's DataSource is replaced.
			this.Grid.PropertyChanged += new PropertyChangedEventHandler(Grid_PropertyChanged);
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		private void AutoBind()
		{
			CurrencyManager	cm;
			
			// Subscribing and then calling RefreshForm once fills the panel for the row that is
			// already current, not just for later moves.
			cm = (CurrencyManager)BindingContext[SessData, mParentTable];
			cm.CurrentChanged += new EventHandler(CurrentChanged);
			RefreshForm(cm);
		}
		private void CurrentChanged(object sender, EventArgs e)
		{
			RefreshForm((CurrencyManager)sender);
		}
		private void EnablePicture(bool enable)
		{
			btnPicDelete.Enabled = enable;
			ultraPictureBox1.Enabled = enable;
		}
		private void RefreshForm(CurrencyManager bmb)
		{
			DataRowView	rv;
			DataRow		dr;

			rv = (DataRowView)bmb.Current;
			dr = rv.Row;
			mCurrentRow = dr;
			btnPicImport.Enabled = true;
			lblHuIDData.Text = dr[mHuIDIdx].ToString();
			lblRoomIDData.Text = dr[mRoomIDIdx].ToString();
			lblSubCodeData.Text = dr[mSubCodeIdx].ToString();
			lblCompData.Text = dr[mCompIdx].ToString();
			lblTestQuadData.Text = dr[mTestQuadIdx].ToString();
			lblTypeData.Text = dr[mTypeIdx].ToString();
			lblCompCondData.Text = dr[mCompCondIdx].ToString();
			lblResultsData.Text = dr[mResultsIdx].ToString();
			txtCommentData.Text = dr[mCommentIdx].ToString();

			// Disposes the previous bitmap before replacing it, so each row change does not leave
			// an image undisposed.
			if (ultraPictureBox1.Image != null)
			{
				ultraPictureBox1.Image.Dispose();
				ultraPictureBox1.Image = null;
			}
			// A DBNull cell means the row has no picture, so the delete button and picture box are
			// disabled.
			if (dr[mPictIdx] != System.DBNull.Value)
			{
				Byte[]		data;
				MemoryStream ms;

				data = (Byte[])dr[mPictIdx];
				// The stream is left open because a Bitmap built from a stream uses that stream
				// for as long as the Bitmap lives.
				ms = new MemoryStream(data);
				ultraPictureBox1.Image = new Bitmap(ms);
				EnablePicture(true);
			}
			else
				EnablePicture(false);
		}
		private void Grid_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.ChangeInfo.PropId.ToString() == "DataSource")
			{
				// When anything clears the grid's source, it is pointed back at SessData.
				if (Grid.DataSource == null)
					Grid.DataSource = SessData;
			}
		}

		public override void InitializeView(DataSet dataSet, ViewDataState dataInit)
		{
			base.InitializeView(dataSet, dataInit);

			// Columns and binding are set up only for these two states; in any other state the
			// cached indexes are left untouched.
			if (dataInit == ViewDataState.New || dataInit == ViewDataState.TemplateReopen)
			{
				DataTable dt = dataSet.Tables[mParentTable];

				// Only Picture is tested, so Picture and Comment are expected to be both present
				// or both absent; adding a Comment column that already exists would throw.
				if (!dt.Columns.Contains("Picture"))
				{
					dt.Columns.Add("Picture", typeof(Byte[]));
					dt.Columns.Add("Comment", typeof(String));
				}

				mHuIDIdx = dt.Columns.IndexOf("HU ID#");
				mRoomIDIdx = dt.Columns.IndexOf("Room ID#");
				mSubCodeIdx = dt.Columns.IndexOf("Sub Code");
				mCompIdx = dt.Columns.IndexOf("Component");
				mTestQuadIdx = dt.Columns.IndexOf("Test Quad");
				mTypeIdx = dt.Columns.IndexOf("Type");

				// Measurement values added to store picture and comments
				mCommentIdx = dt.Columns.IndexOf("Comment");
				mPictIdx = dt.Columns.IndexOf("Picture");

				mCompCondIdx = dt.Columns.IndexOf("Comp Cond");
				mResultsIdx = dt.Columns.IndexOf("Results");

				// AutoBind has to run after the indexes are set, because RefreshForm reads them
				// straight away.
				AutoBind();
				SetRowSelected(0);
			}
		}
		public override bool SaveView(Stream stream)
		{
			return base.SaveView(stream);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelDisplay = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblResultsData = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCompCondData = new System.Windows.Forms.Label();
			this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.lblHuID = new System.Windows.Forms.Label();
			this.lblComment = new System.Windows.Forms.Label();
			this.txtCommentData = new System.Windows.Forms.TextBox();
			this.btnPicImport = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.btnPicDelete = new System.Windows.Forms.Button();
			this.lblType = new System.Windows.Forms.Label();
			this.lblComponent = new System.Windows.Forms.Label();
			this.lblHuIDData = new System.Windows.Forms.Label();
			this.lblRoomID = new System.Windows.Forms.Label();
			this.lblRoomIDData = new System.Windows.Forms.Label();
			this.lblTypeData = new System.Windows.Forms.Label();
			this.lblCompData = new System.Windows.Forms.Label();
			this.lblSubCodeData = new System.Windows.Forms.Label();
			this.lblTestQuadData = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panelDisplay.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelDisplay
			// 
			this.panelDisplay.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelDisplay.Controls.Add(this.label4);
			this.panelDisplay.Controls.Add(this.label2);
			this.panelDisplay.Controls.Add(this.label3);
			this.panelDisplay.Controls.Add(this.lblResultsData);
			this.panelDisplay.Controls.Add(this.label1);
			this.panelDisplay.Controls.Add(this.lblCompCondData);
			this.panelDisplay.Controls.Add(this.ultraPictureBox1);
			this.panelDisplay.Controls.Add(this.lblHuID);
			this.panelDisplay.Controls.Add(this.lblComment);
			this.panelDisplay.Controls.Add(this.txtCommentData);
			this.panelDisplay.Controls.Add(this.btnPicImport);
			this.panelDisplay.Controls.Add(this.splitter1);
			this.panelDisplay.Controls.Add(this.btnPicDelete);
			this.panelDisplay.Controls.Add(this.lblType);
			this.panelDisplay.Controls.Add(this.lblComponent);
			this.panelDisplay.Controls.Add(this.lblHuIDData);
			this.panelDisplay.Controls.Add(this.lblRoomID);
			this.panelDisplay.Controls.Add(this.lblRoomIDData);
			this.panelDisplay.Controls.Add(this.lblTypeData);
			this.panelDisplay.Controls.Add(this.lblCompData);
			this.panelDisplay.Controls.Add(this.lblSubCodeData);
			this.panelDisplay.Controls.Add(this.lblTestQuadData);
			this.panelDisplay.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelDisplay.Location = new System.Drawing.Point(0, 374);
			this.panelDisplay.Name = "panelDisplay";
			this.panelDisplay.Size = new System.Drawing.Size(920, 240);
			this.panelDisplay.TabIndex = 0;
			// 
			// ultraPictureBox1
			// 
			this.ultraPictureBox1.BackColor = System.Drawing.SystemColors.Window;
			this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
			this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
			this.ultraPictureBox1.Location = new System.Drawing.Point(144, 24);
			this.ultraPictureBox1.Name = "ultraPictureBox1";
			this.ultraPictureBox1.Size = new System.Drawing.Size(240, 180);
			this.ultraPictureBox1.TabIndex = 6;
			this.ultraPictureBox1.DoubleClick += new System.EventHandler(this.ultraPictureBox1_DoubleClick);
			// 
			// lblHuID
			// 
			this.lblHuID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHuID.Location = new System.Drawing.Point(608, 24);
			this.lblHuID.Name = "lblHuID";
			this.lblHuID.Size = new System.Drawing.Size(56, 24);
			this.lblHuID.TabIndex = 5;
			this.lblHuID.Text = "HU ID#  :";
			this.lblHuID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblComment
			// 
			this.lblComment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblComment.Location = new System.Drawing.Point(392, 144);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(88, 24);
			this.lblComment.TabIndex = 4;
			this.lblComment.Text = "Comment :";
			this.lblComment.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtCommentData
			// 
			this.txtCommentData.AcceptsReturn = true;
			this.txtCommentData.Location = new System.Drawing.Point(488, 152);
			this.txtCommentData.Multiline = true;
			this.txtCommentData.Name = "txtCommentData";
			this.txtCommentData.Size = new System.Drawing.Size(424, 48);
			this.txtCommentData.TabIndex = 3;
			this.txtCommentData.Text = "";
			this.txtCommentData.Validated += new System.EventHandler(this.txtCommentData_Validated);
			// 
			// btnPicImport
			// 
			this.btnPicImport.BackColor = System.Drawing.SystemColors.Control;
			this.btnPicImport.Enabled = false;
			this.btnPicImport.Location = new System.Drawing.Point(16, 24);
			this.btnPicImport.Name = "btnPicImport";
			this.btnPicImport.Size = new System.Drawing.Size(112, 32);
			this.btnPicImport.TabIndex = 2;
			this.btnPicImport.Text = "Import Picture...";
			this.btnPicImport.Click += new System.EventHandler(this.btnPicImport_Click);
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(920, 8);
			this.splitter1.TabIndex = 0;
			this.splitter1.TabStop = false;
			// 
			// btnPicDelete
			// 
			this.btnPicDelete.BackColor = System.Drawing.SystemColors.Control;
			this.btnPicDelete.Location = new System.Drawing.Point(16, 72);
			this.btnPicDelete.Name = "btnPicDelete";
			this.btnPicDelete.Size = new System.Drawing.Size(112, 32);
			this.btnPicDelete.TabIndex = 2;
			this.btnPicDelete.Text = "Delete Picture";
			this.btnPicDelete.Click += new System.EventHandler(this.btnPicDelete_Click);
			// 
			// lblType
			// 
			this.lblType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblType.Location = new System.Drawing.Point(392, 24);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(88, 24);
			this.lblType.TabIndex = 5;
			this.lblType.Text = "Type :";
			this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblComponent
			// 
			this.lblComponent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblComponent.Location = new System.Drawing.Point(392, 64);
			this.lblComponent.Name = "lblComponent";
			this.lblComponent.Size = new System.Drawing.Size(88, 24);
			this.lblComponent.TabIndex = 5;
			this.lblComponent.Text = "Component :";
			this.lblComponent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblHuIDData
			// 
			this.lblHuIDData.ForeColor = System.Drawing.Color.Navy;
			this.lblHuIDData.Location = new System.Drawing.Point(672, 24);
			this.lblHuIDData.Name = "lblHuIDData";
			this.lblHuIDData.Size = new System.Drawing.Size(64, 24);
			this.lblHuIDData.TabIndex = 5;
			this.lblHuIDData.Text = "label1";
			this.lblHuIDData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblRoomID
			// 
			this.lblRoomID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRoomID.Location = new System.Drawing.Point(752, 24);
			this.lblRoomID.Name = "lblRoomID";
			this.lblRoomID.Size = new System.Drawing.Size(64, 24);
			this.lblRoomID.TabIndex = 5;
			this.lblRoomID.Text = "Room ID :";
			this.lblRoomID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRoomIDData
			// 
			this.lblRoomIDData.ForeColor = System.Drawing.Color.Navy;
			this.lblRoomIDData.Location = new System.Drawing.Point(832, 24);
			this.lblRoomIDData.Name = "lblRoomIDData";
			this.lblRoomIDData.Size = new System.Drawing.Size(64, 24);
			this.lblRoomIDData.TabIndex = 5;
			this.lblRoomIDData.Text = "label1";
			this.lblRoomIDData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTypeData
			// 
			this.lblTypeData.ForeColor = System.Drawing.Color.Navy;
			this.lblTypeData.Location = new System.Drawing.Point(488, 24);
			this.lblTypeData.Name = "lblTypeData";
			this.lblTypeData.Size = new System.Drawing.Size(112, 24);
			this.lblTypeData.TabIndex = 5;
			this.lblTypeData.Text = "Type";
			this.lblTypeData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCompData
			// 
			this.lblCompData.ForeColor = System.Drawing.Color.Navy;
			this.lblCompData.Location = new System.Drawing.Point(488, 64);
			this.lblCompData.Name = "lblCompData";
			this.lblCompData.Size = new System.Drawing.Size(104, 24);
			this.lblCompData.TabIndex = 5;
			this.lblCompData.Text = "Component";
			this.lblCompData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSubCodeData
			// 
			this.lblSubCodeData.ForeColor = System.Drawing.Color.Navy;
			this.lblSubCodeData.Location = new System.Drawing.Point(672, 64);
			this.lblSubCodeData.Name = "lblSubCodeData";
			this.lblSubCodeData.Size = new System.Drawing.Size(72, 24);
			this.lblSubCodeData.TabIndex = 5;
			this.lblSubCodeData.Text = "Sub Code";
			this.lblSubCodeData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTestQuadData
			// 
			this.lblTestQuadData.ForeColor = System.Drawing.Color.Navy;
			this.lblTestQuadData.Location = new System.Drawing.Point(832, 64);
			this.lblTestQuadData.Name = "lblTestQuadData";
			this.lblTestQuadData.Size = new System.Drawing.Size(72, 24);
			this.lblTestQuadData.TabIndex = 5;
			this.lblTestQuadData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(392, 104);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 24);
			this.label1.TabIndex = 8;
			this.label1.Text = "Comp Cond :";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblCompCondData
			// 
			this.lblCompCondData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCompCondData.ForeColor = System.Drawing.Color.Navy;
			this.lblCompCondData.Location = new System.Drawing.Point(488, 104);
			this.lblCompCondData.Name = "lblCompCondData";
			this.lblCompCondData.Size = new System.Drawing.Size(120, 24);
			this.lblCompCondData.TabIndex = 7;
			this.lblCompCondData.Text = "Comp Cond";
			this.lblCompCondData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(608, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 24);
			this.label3.TabIndex = 10;
			this.label3.Text = "Results :";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblResultsData
			// 
			this.lblResultsData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblResultsData.ForeColor = System.Drawing.Color.Navy;
			this.lblResultsData.Location = new System.Drawing.Point(672, 104);
			this.lblResultsData.Name = "lblResultsData";
			this.lblResultsData.Size = new System.Drawing.Size(192, 24);
			this.lblResultsData.TabIndex = 9;
			this.lblResultsData.Text = "Results";
			this.lblResultsData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(592, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 24);
			this.label2.TabIndex = 11;
			this.label2.Text = "Sub Code  :";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(744, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 24);
			this.label4.TabIndex = 12;
			this.label4.Text = "Test Quad  :";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// PaintResearchView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(920, 614);
			this.Controls.Add(this.panelDisplay);
			this.Name = "PaintResearchView";
			this.Activated += new System.EventHandler(this.PaintResearchView_Activated);
			this.Deactivate += new System.EventHandler(this.PaintResearchView_Deactivate);
			this.Controls.SetChildIndex(this.panelDisplay, 0);
			this.panelDisplay.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reads the whole chosen file into a byte array, decodes it to prove it is an image, then
		/// keeps those exact bytes in the row.
		/// </summary>
		private void btnPicImport_Click(object sender, System.EventArgs e)
		{
			string filters = "All Files (*.*)|*.*" +
							 "|Bitmaps (*.bmp)|*.bmp" +
							 "|Gifs (*.gif)|*.gif" +
							 "|JPEGs (*.jpg)|*.jpg" +
							 "|PNGs (*.png)|*.png" +
							 "|MetaFiles (*.wmf)|*.wmf";
							

			FileStream fs = null;

			openFileDialog1.Reset();
			openFileDialog1.InitialDirectory = "C:\\";
			openFileDialog1.Filter = filters;
			openFileDialog1.FilterIndex = 1;
			openFileDialog1.RestoreDirectory = false;
			openFileDialog1.Multiselect = false;
			openFileDialog1.Title = "Select Picture";
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// Lets the form repaint where the dialog was before the file is read.
					System.Windows.Forms.Application.DoEvents();

					fs = new FileStream (openFileDialog1.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

					byte[] img = new byte[fs.Length];
					fs.Read(img,0,System.Convert.ToInt32(fs.Length));

					Bitmap bmp;
					// The decoded image is copied into a new Bitmap so the decoding stream can be
					// dropped; a non-image file throws here, before the row is written.
					using (Image image = Image.FromStream(new MemoryStream(img)))
						bmp = new Bitmap (image);
					ultraPictureBox1.Image = bmp;
					mCurrentRow[mPictIdx] = img;
					EnablePicture(true);
					mPictureViewChanged = true;
				}
				catch
				{
					string message = "Failed to load the picture. You may not have selected a valid picture file (bmp,gif,jpg,wmf,png) or the file may be corrupt.";
					MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					EnablePicture(false);
				}
				finally 
				{ 
					// Runs on both the success and the failure path, so the file handle is always
					// released.
					if (fs != null)
						fs.Close();
				}
			}
		}
		private void btnPicDelete_Click(object sender, System.EventArgs e)
		{
			// Does nothing when no picture is shown, so the change flag is not raised.
			if (ultraPictureBox1.Image != null)
			{
				ultraPictureBox1.Image.Dispose();
				ultraPictureBox1.Image = null;
				mCurrentRow[mPictIdx] = System.DBNull.Value;
				EnablePicture(false);
				mPictureViewChanged = true;
			}

		}
		private void ultraPictureBox1_DoubleClick(object sender, System.EventArgs e)
		{
			PictureDlg		dlg;

			dlg = new PictureDlg();
			// Hands the displayed bitmap to a modal PictureDlg, which is disposed once it closes.
			dlg.PictBitmap = (Bitmap)ultraPictureBox1.Image;
			dlg.ShowDialog();
			dlg.Dispose();
		}
		private void txtCommentData_Validated(object sender, System.EventArgs e)
		{
			// Only a real change is written; an empty box against a DBNull comment compares ""
			// with "", so it counts as unchanged.
			if (mCurrentRow[mCommentIdx].ToString() != txtCommentData.Text)
			{
				mCurrentRow[mCommentIdx] = txtCommentData.Text;
				mPictureViewChanged = true;
			}
		}
		private void PaintResearchView_Deactivate(object sender, System.EventArgs e)
		{
			if (mPictureViewChanged == true)
			{
				// Shows a wait cursor while the session is told about the edits.
				Cursor.Current = Cursors.WaitCursor;
				SessionDataChanged();
				Cursor.Current = Cursors.Default;
			}
		}

		private void PaintResearchView_Activated(object sender, System.EventArgs e)
		{
			// Clearing the flag here means only edits made since the last activation are reported
			// on deactivation.
			mPictureViewChanged = false;
		}
	}
}
