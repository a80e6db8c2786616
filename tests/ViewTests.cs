/*
 * Opens the research views through ViewAddInMgr on a DataSet read from paint.csv and drives them
 * as a user would. The tests pick grid cells, edit the comment, and import, enlarge and delete a
 * picture. RecordingSession counts DataChanged calls, so the tests can check that a view reports
 * to the session on deactivation only after something changed. Protected WinForms handlers are
 * invoked by reflection to raise activation, focus loss and double clicks. A timer polls the open
 * forms to answer modal dialogs that would otherwise block. The last test checks that view
 * properties survive SaveView and that wrong or unknown inputs are refused.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DraveZo.Data;
using DraveZo.View;
using Sherpa.View;
using Sherpa.View.Research;
using Sherpa.View.Utilities;
using Topos.SessionTypes;
using Topos.SherpaExceptions;
using Xunit;
using static DraveZo.Tests.TestData;

namespace DraveZo.Tests
{
	/// <summary>The views, got from ViewAddInMgr and initialized on paint data as the host does.</summary>
	public class ViewTests
	{
		/// <summary>
		/// Counts DataChanged calls, so a test can tell whether and how often a view reported an
		/// edit.
		/// </summary>
		class RecordingSession : ISession
		{
			public int Changes;

			public void DataChanged(SherpaView view)
			{
				Changes++;
			}
		}

		static ViewInfo Info(string viewType)
		{
			return new ViewInfo("DraveZoView", "ResearchView", viewType, viewType, null, false);
		}

		static DataSet PaintData()
		{
			// The paint data comes from the file provider directly rather than from a tier,
			// filling an empty DataSet.
			ProviderSellelorFile provider = new ProviderSellelorFile();
			provider.Connection = File("paint.csv");
			DataSet data = new DataSet();
			provider.GetXRFAnalyzerPaint().GetSessionData(data, null);
			return data;
		}

		static SherpaView Open(string viewType, DataSet data, ISession session)
		{
			// A null stream gives a view with no saved properties. InitializeView with
			// ViewDataState.New binds it to the data before Show.
			SherpaView view = new ViewAddInMgr().GetView(null, Info(viewType), session);
			view.InitializeView(data, ViewDataState.New);
			view.Show();
			return view;
		}

		static T Find<T>(Control view, string name) where T : Control
		{
			// Searches nested controls and takes the first match; a missing name throws
			// IndexOutOfRangeException.
			return (T)view.Controls.Find(name, true)[0];
		}

		/// <summary>What the user's action raises: activation, focus leaving, a double click.</summary>
		static void Raise(Control control, string onEvent)
		{
			// Calls the protected On... method directly, which raises the event without focus or a
			// real click. GetMethod returns null when no such non-public instance method exists,
			// and the Invoke then throws.
			control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>Import Picture... with the file typed in its file dialog and Open; returns the message shown, if any.</summary>
		static string ImportPicture(Control view, string path)
		{
			// The button opens modal dialogs that block until closed. A 50 ms timer, whose ticks
			// still run inside the modal loop, answers them: it types the path into the empty
			// combo box of Select Picture and clicks Open. It also closes any Error box and
			// records its title.
			string message = null;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (form.Text == "Select Picture")
					{
						form.Controls.OfType<ComboBox>().Single(c => c.Text == "").Text = path;
						form.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
					}
					else if (form.Text == "Error")
					{
						message = form.Text;
						form.Close();
					}
				}
			};
			timer.Start();
			Find<Button>(view, "btnPicImport").PerformClick();
			// Stopped once PerformClick returns, which is after the dialogs the import opened have
			// closed.
			timer.Stop();
			return message;
		}

		[Fact]
		public void DetailsFollowTheSampleChosenInTheGrid()
		{
			SherpaView view = Open("PaintResearchView", PaintData(), new RecordingSession());
			string[] details = { "lblHuIDData", "lblRoomIDData", "lblSubCodeData", "lblCompData", "lblTestQuadData", "lblTypeData", "lblCompCondData", "lblResultsData" };
			Assert.Equal(new[] { "H-101", "R-1", "A", "Wall", "Q1", "Drywall", "Intact", "Negative" }, details.Select(n => Find<Label>(view, n).Text));
			Assert.True(Find<Button>(view, "btnPicImport").Enabled);

			// The DataGridView inside the view's Grid is found among its child controls, and
			// making one of its cells current moves the selection.
			DataGridView grid = ((ResearchView)view).Grid.Controls.OfType<DataGridView>().Single();
			// A cell in row 3 moves every details label to that sample: H-102, room R-3.
			grid.CurrentCell = grid.Rows[3].Cells[1];
			Assert.Equal(new[] { "H-102", "R-3", "C", "Baseboard", "Q3", "Wood", "Intact", "Negative" }, details.Select(n => Find<Label>(view, n).Text));
			view.Close();
		}

		[Fact]
		public void CommentLandsInTheSampleAndOnlyAChangeReachesTheSession()
		{
			DataSet data = PaintData();
			RecordingSession session = new RecordingSession();
			SherpaView view = Open("PaintResearchView", data, session);
			// Activation and deactivation with no edit must not call DataChanged.
			Raise(view, "OnActivated");
			Raise(view, "OnDeactivate");
			Assert.Equal(0, session.Changes);

			TextBox comment = Find<TextBox>(view, "txtCommentData");
			comment.Text = "Chipped at the edge";
			// The comment is written to the first sample's row when the text box raises Validated.
			Raise(comment, "OnValidated");
			Assert.Equal("Chipped at the edge", data.Tables["Samples"].Rows[0]["Comment"]);
			// The change is reported once, at the next deactivation.
			Raise(view, "OnDeactivate");
			Assert.Equal(1, session.Changes);
			view.Close();
		}

		[Fact]
		public void PictureOfTheSampleOpensLargeAndGoesOnDelete()
		{
			DataSet data = PaintData();
			// The first sample gets a 64×48 PNG in a Picture column, and a Comment column is added
			// next to it.
			data.Tables["Samples"].Columns.Add("Picture", typeof(byte[]));
			data.Tables["Samples"].Columns.Add("Comment", typeof(string));
			MemoryStream png = new MemoryStream();
			new Bitmap(64, 48).Save(png, ImageFormat.Png);
			data.Tables["Samples"].Rows[0]["Picture"] = png.ToArray();
			RecordingSession session = new RecordingSession();
			SherpaView view = Open("PaintResearchView", data, session);
			Control picture = Find<Control>(view, "ultraPictureBox1");
			Assert.True(Find<Button>(view, "btnPicDelete").Enabled);

			Size shown = Size.Empty;
			PictureDlg opened = null;
			// The double click opens PictureDlg modally. The timer finds it, records its bitmap's
			// size and closes it, so Raise returns only after the close.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				PictureDlg dlg = Application.OpenForms.OfType<PictureDlg>().FirstOrDefault();
				if (dlg != null)
				{
					timer.Stop();
					shown = dlg.PictBitmap.Size;
					opened = dlg;
					dlg.Close();
				}
			};
			timer.Start();
			Raise(picture, "OnDoubleClick");
			Assert.Equal(new Size(64, 48), shown);
			// the closed dialog is disposed; the view keeps its picture
			Assert.True(opened.IsDisposed);
			Assert.Equal(new Size(64, 48), ((Bitmap)((PictureBox)picture).Image).Size);

			// Delete clears the sample's picture cell to DBNull.
			Find<Button>(view, "btnPicDelete").PerformClick();
			Assert.Equal(DBNull.Value, data.Tables["Samples"].Rows[0]["Picture"]);

			// a file that is no picture is refused and the sample keeps none; a picture file is imported
			Assert.Equal("Error", ImportPicture(view, File("paint.csv")));
			Assert.Equal(DBNull.Value, data.Tables["Samples"].Rows[0]["Picture"]);
			// A real PNG written to the temp folder: importing it must show no error and store the
			// file's bytes unchanged.
			string pngFile = Path.Combine(Path.GetTempPath(), "sample.png");
			System.IO.File.WriteAllBytes(pngFile, png.ToArray());
			Assert.Null(ImportPicture(view, pngFile));
			Assert.Equal(png.ToArray(), data.Tables["Samples"].Rows[0]["Picture"]);
			Assert.True(Find<Button>(view, "btnPicDelete").Enabled);
			// The delete and the import together reach the session as a single change at
			// deactivation.
			Raise(view, "OnDeactivate");
			Assert.Equal(1, session.Changes);
			view.Close();
		}

		[Fact]
		public void CustResearchViewShowsTheSessionData()
		{
			SherpaView view = Open("PaintCustResearchView", PaintData(), new RecordingSession());

			// The PaintCustResearchView name yields a PaintInspectorResView, whose grid lists the
			// four samples.
			Assert.IsType<PaintInspectorResView>(view);
			Assert.Equal(4, ((ResearchView)view).Grid.Rows.Count);
			view.Close();
		}

		[Fact]
		public void ViewsSavedAndOpenedAgainKeepTheirPropertiesAndAnUnknownTypeIsRefused()
		{
			ViewAddInMgr views = new ViewAddInMgr();
			ISession session = new RecordingSession();
			// The first view is made only so the second gets the number 2 in its caption. SaveView
			// keeps that caption and a new manager restores it.
			views.GetView(null, Info("PaintResearchView"), session);
			SherpaView second = views.GetView(null, Info("PaintResearchView"), session);
			MemoryStream saved = new MemoryStream();
			second.SaveView(saved);
			saved.Position = 0;
			Assert.Equal("PaintResearchView 2", new ViewAddInMgr().GetView(saved, Info("PaintResearchView"), session).Text);

			// Properties written by SaveProp open the inspector view. Saving that view writes a
			// PaintInspectorProp that BinaryFormatter reads back with its name and inspection
			// table, and with XRFSheetsTbl still null.
			PaintInspectorProp prop = new PaintInspectorProp();
			prop.Name = "Inspection";
			prop.InspectionInfoTbl = new DataTable("InspectionInfo");
			prop.InspectionInfoTbl.Columns.Add("Inspector");
			prop.InspectionInfoTbl.Rows.Add("J. Doe");
			saved = new MemoryStream();
			prop.SaveProp(saved);
			saved.Position = 0;
			SherpaView inspector = views.GetView(saved, Info("PaintCustResearchView"), session);
			saved = new MemoryStream();
			inspector.SaveView(saved);
			saved.Position = 0;
			PaintInspectorProp reopened = (PaintInspectorProp)new BinaryFormatter().Deserialize(saved);
			Assert.Equal("Inspection", reopened.Name);
			Assert.Equal("J. Doe", reopened.InspectionInfoTbl.Rows[0]["Inspector"]);
			Assert.Null(reopened.XRFSheetsTbl);

			// A view type not offered by this add-in throws AddInException.
			Assert.Throws<AddInException>(() => views.GetView(null, Info("GPSChartView"), session));

			// the listed views are the ones GetView makes
			ViewInfo[] listed = views.GetViewList("XRFAnalyzerPaint");
			Assert.Equal(new[] { "PaintResearchView", "PaintCustResearchView" }, listed.Select(v => v.ViewTypeName));
			// Every listed view must be made without throwing and must not be null.
			Assert.All(listed, v => Assert.NotNull(views.GetView(null, v, session)));

			// saved query params given as view properties are refused before they are created
			saved = new MemoryStream();
			new SampleSelectParam().Save(saved);
			saved.Position = 0;
			// The inner SerializationException shows the refusal happens while the stream is read.
			ViewException e = Assert.Throws<ViewException>(() => views.GetView(saved, Info("PaintResearchView"), session));
			Assert.IsType<SerializationException>(e.InnerException);
		}
	}
}
