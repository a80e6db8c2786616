/*
 * Drives each XRF analyzer data type through its business tier the way the host does. AddInManager
 * makes a tier from a data type name, Establish binds it to a CSV in the data folder, and Acquire
 * or the BeginAcquire/EndAcquire pair returns a DataSet. Select plays the user in the
 * sample-selection dialog: it shows the dialog, picks rows and clicks the button, and only then
 * calls EndAcquire. The tests check row ids, computed statistics, relations between tables and
 * which acquisition types throw. They also check that saved setup streams restore a selection, or
 * are refused when another params type wrote them.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DraveZo.Data;
using Sherpa.BSTierInterface;
using Sherpa.SherpaBSTier;
using Topos.TPDBConnection;
using Topos.ToposExceptions;
using Xunit;
using static DraveZo.Tests.TestData;
using Acq = Sherpa.SherpaBSTier.BSTier.AcquisitionType;

namespace DraveZo.Tests
{
	/// <summary>The data types through their business tiers, established and acquired as the host does.</summary>
	public class TierTests
	{
		/// <summary>
		/// DBConFile takes folder and file name separately, so the full data path is split again.
		/// The file need not exist, which TestConnectionReportsAMissingFile relies on.
		/// </summary>
		static DBConFile Connection(string name)
		{
			DBConFile con = new DBConFile();
			con.Path = Path.GetDirectoryName(File(name));
			con.Filename = name;
			return con;
		}

		/// <summary>
		/// Establish runs before the tier is returned, so every caller gets a tier ready to
		/// acquire. A non-null setupParams stream is saved session state;
		/// SampleSelectionIsSavedWithTheSessionAndRestored expects this call to throw when another
		/// params type wrote that stream.
		/// </summary>
		static BSTier Tier(string dataType, string name, Stream setupParams = null)
		{
			BSTier tier = new AddInManager().GetBSTier(new BSTierInfo(dataType));
			tier.Establish(Connection(name), setupParams);
			return tier;
		}

		/// <summary>The tier's SampleSelectDlg as the user sees it: shown, the given rows selected, then Get All / Get Selected.</summary>
		static DataSet Select(BSTier tier, Acq type, DataSet sessionData, params int[] rows)
		{
			// BeginAcquire returns the dialog rather than data, and the cast throws for a tier
			// whose dialog is another type.
			SampleSelectDlg dlg = (SampleSelectDlg)tier.BeginAcquire(type, sessionData);
			dlg.Show();
			foreach (int row in rows)
				dlg.GridRef.Rows[row].Selected = true;
			Button getAll = (Button)dlg.Controls.Find("btnGetAll", true)[0];
			// The caption also checks the selection: with no rows passed it must read Get All, and
			// with any row selected it must read Get Selected.
			Assert.Equal(rows.Length > 0 ? "Get Selected" : "Get All", getAll.Text);
			getAll.PerformClick();
			// EndAcquire takes the same dialog and turns the clicked choice into the returned
			// DataSet.
			return tier.EndAcquire(dlg);
		}

		/// <summary>
		/// Reads one column from every row, in row order and as strings, so ids compare with string
		/// arrays whatever the column's type.
		/// </summary>
		static string[] Ids(DataTable table, string column)
		{
			return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
		}

		/// <summary>
		/// Builds a session that already holds a one-row InspectionInfo table, for the tests that
		/// check whether Import and NewSession carry it into the acquired data.
		/// </summary>
		static DataSet WithInspectionInfo()
		{
			DataSet session = new DataSet();
			session.Tables.Add("InspectionInfo").Columns.Add("Inspector");
			session.Tables["InspectionInfo"].Rows.Add("J. Doe");
			return session;
		}

		[Fact]
		public void EveryListedDataTypeMakesItsTier()
		{
			// The names must come in exactly this order. The second assert pairs each name, by
			// position, with the tier class GetBSTier makes, and an unlisted name gives null
			// rather than an exception.
			AddInManager addIns = new AddInManager();
			ArrayList types = addIns.GetDataTypeList();

			Assert.Equal(new[] { "XRFAnalyzer", "XRFAnalyzerPaint", "XRFAnalyzerRep", "XRFAnalyzerSampleSelect", "XRFAnalyzerFlat", "XRFAnalyzerPaintFlat" }, types.Cast<string>());
			Assert.Equal(new[] { typeof(BSTXRFAnalyzer), typeof(BSTXRFAnalyzerPaint), typeof(BSTXRFAnalyzerRep), typeof(BSTXRFAnalyzerSpl), typeof(BSTXRFAnalyzerFlat), typeof(BSTXRFAnalyzerPaintFlat) },
				types.Cast<string>().Select(t => addIns.GetBSTier(new BSTierInfo(t)).GetType()));
			Assert.Null(addIns.GetBSTier(new BSTierInfo("XRFAnalyzerUnknown")));
		}

		/// <summary>BSTXRFAnalyzer with the file chosen in SelectFiles' dialog.</summary>
		class ChosenFileTier : BSTXRFAnalyzer
		{
			/// <summary>
			/// Replaces the setup dialog: instead of asking the user, it puts results.csv alone in
			/// the file list and returns null as the setup.
			/// </summary>
			protected override IBSTierSetup InvokeBSTierSetup()
			{
				mFileParams.FileListClear();
				mFileParams.FileListAdd(File("results.csv"));
				return null;
			}
		}

		[Fact]
		public void ResultFileQueriedThenExportedAppendsToTheSession()
		{
			// Built directly rather than through AddInManager, so that the overridden setup runs
			// in place of the file dialog.
			BSTier tier = new ChosenFileTier();
			tier.Establish(Connection("results.csv"), null);

			// Query builds a new DataSet from the file: three samples, the first of them with
			// three element lines through SamplesElementLines.
			DataSet data = tier.Acquire(Acq.Query, null);
			Assert.Equal(3, data.Tables["Samples"].Rows.Count);
			Assert.Equal(3, data.Tables["Samples"].Rows[0].GetChildRows("SamplesElementLines").Length);

			// Export must append to the DataSet passed in and return that same object. The file's
			// three samples follow the first three, giving SplIDs 1 to 6, and the sixth has Pb, Cd
			// and Hg lines.
			DataSet exported = tier.Acquire(Acq.Export, data);
			Assert.Same(data, exported);
			Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Ids(data.Tables["Samples"], "SplID"));
			Assert.Equal(new[] { "Pb", "Cd", "Hg" }, data.Tables["Samples"].Rows[5].GetChildRows("SamplesElementLines").Select(r => r["Element"].ToString()));
			// Requery is not supported by this tier and surfaces as BSTierException.
			Assert.Throws<BSTierException>(() => tier.Acquire(Acq.Requery, data));
		}

		[Fact]
		public void PaintSamplesChosenInTheDialogGetTheirLeadAndImportKeepsTheInspection()
		{
			DataSet session = WithInspectionInfo();
			// Grid rows 1 and 3 are zero-based, so they are the second and fourth samples, and the
			// ids kept are 2 and 4.
			DataSet data = Select(Tier("XRFAnalyzerPaint", "paint.csv"), Acq.Import, session, 1, 3);

			DataTable samples = data.Tables["Samples"];
			Assert.Equal(new[] { "2", "4" }, Ids(samples, "SplID"));
			// PbConc is compared as the text it holds, asterisk included.
			Assert.Equal(new[] { "*2.4", "0.4" }, Values(samples.Rows[0], "PbConc", "PbError"));
			Assert.Equal("J. Doe", data.Tables["InspectionInfo"].Rows[0]["Inspector"]);
			// The InspectionInfo table ends up only in the result; the session passed in no longer
			// contains it.
			Assert.False(session.Tables.Contains("InspectionInfo"));
		}

		[Fact]
		public void GetAllInTheDialogKeepsEverySample()
		{
			// With no rows passed, Select presses Get All and all four samples come back. A Query
			// with no session gives no InspectionInfo table.
			DataSet data = Select(Tier("XRFAnalyzerPaint", "paint.csv"), Acq.Query, null);

			Assert.Equal(new[] { "1", "2", "3", "4" }, Ids(data.Tables["Samples"], "SplID"));
			Assert.False(data.Tables.Contains("InspectionInfo"));
		}

		[Fact]
		public void RepeatSamplesChosenInTheDialogKeepOnlyTheirLinesRepeatsAndStatistics()
		{
			// Selecting row 0 keeps sample 1 only. Its two element lines stay, with their six
			// repeats, three per line, whose EleIDs alternate 1 and 2; everything for other
			// samples is dropped.
			DataSet data = Select(Tier("XRFAnalyzerSampleSelect", "repeats.csv"), Acq.Query, null, 0);

			Assert.Equal(new[] { "1" }, Ids(data.Tables["Samples"], "SplID"));
			Assert.Equal(new[] { "1", "1" }, Ids(data.Tables["ElementLines"], "SplID"));
			Assert.Equal(new[] { "1", "2", "1", "2", "1", "2" }, Ids(data.Tables["ResultRepeats"], "EleID"));
			// Cd of Coin-1 is 2.0, <LOD, 4.0: the statistics of 2 and 4
			Assert.Equal(new[] { "Cd", "3.00", "2.00", "1.41", "47.14" }, Values(data.Tables["ElementLines"].Rows[1], "Element", "Average", "Variance", "StdDev", "RSD"));
		}

		[Fact]
		public void RepeatsFileGivesRelatedTablesWithStatisticsOverTheNumericRepeats()
		{
			BSTier tier = Tier("XRFAnalyzerRep", "repeats.csv");
			// On an existing file, TestConnection must return without throwing before the
			// acquisition.
			tier.TestConnection();
			DataSet data = tier.Acquire(Acq.Initial, null);

			// Initial builds three tables and two relations in this order: SamplesElementLines
			// joins samples to their lines, and ElemRep joins lines to their repeats.
			Assert.Equal(new[] { "Samples", "ElementLines", "ResultRepeats" }, data.Tables.Cast<DataTable>().Select(t => t.TableName));
			Assert.Equal(new[] { "SamplesElementLines", "ElemRep" }, data.Relations.Cast<DataRelation>().Select(r => r.RelationName));
			DataTable lines = data.Tables["ElementLines"];
			// Variance is the sample variance, divided by n−1. For Cd's 2 and 4 the mean is 3 and
			// ((−1)²+1²)/1 = 2, so StdDev is √2 ≈ 1.41 and RSD is 1.41/3×100 ≈ 47.14. The first
			// line works the same way: RSD = 2/12×100 = 16.67.
			Assert.Equal(new[] { "12.00", "4.00", "2.00", "16.67" }, Values(lines.Rows[0], "Average", "Variance", "StdDev", "RSD"));
			// Cd of Coin-1 is 2.0, <LOD, 4.0: the statistics of 2 and 4
			Assert.Equal(new[] { "3.00", "2.00", "1.41", "47.14" }, Values(lines.Rows[1], "Average", "Variance", "StdDev", "RSD"));
			// The Cd line keeps all three repeats as children, even the <LOD one that the
			// statistics leave out.
			Assert.Equal(new[] { "1", "2", "3" }, lines.Rows[1].GetChildRows("ElemRep").Select(r => r["RepNumber"].ToString()));
		}

		[Fact]
		public void RepeatsAppendedAddToTheSessionAndGetTheirOwnStatistics()
		{
			BSTier tier = Tier("XRFAnalyzerRep", "repeats.csv");
			DataSet data = tier.Acquire(Acq.Initial, null);
			// Append adds to the DataSet passed in. The file's two samples come again as samples 3
			// and 4, each with its own two lines.
			tier.Acquire(Acq.Append, data);

			Assert.Equal(4, data.Tables["Samples"].Rows.Count);
			Assert.Equal(new[] { "1", "1", "2", "2", "3", "3", "4", "4" }, Ids(data.Tables["ElementLines"], "SplID"));
			// Row 5 is the second line of sample 3, the appended Cd of Coin-1, so its statistics
			// are again 3.00 and 47.14.
			Assert.Equal(new[] { "3.00", "47.14" }, Values(data.Tables["ElementLines"].Rows[5], "Average", "RSD"));
			// Refresh is refused by this tier with BSTierException.
			Assert.Throws<BSTierException>(() => tier.Acquire(Acq.Refresh, null));
		}

		[Fact]
		public void FlatFileGivesItsTable()
		{
			// The flat tier puts the file's rows in one table named XRF Analyzer, with SAMPLE
			// among its columns.
			DataSet data = Tier("XRFAnalyzerFlat", "flat.csv").Acquire(Acq.Query, null);

			Assert.Equal(new[] { "Ring-1", "Ring-2", "Ring-3" }, Ids(data.Tables["XRF Analyzer"], "SAMPLE"));
		}

		[Fact]
		public void PaintFlatSamplesChosenInTheDialogAreKeptAndNewSessionKeepsTheInspection()
		{
			DataSet session = WithInspectionInfo();
			// NewSession keeps the inspection table just as Import does. Rows 0 and 2 give H-201
			// and H-202 from the HU ID# column.
			DataSet data = Select(Tier("XRFAnalyzerPaintFlat", "paintflat.csv"), Acq.NewSession, session, 0, 2);

			Assert.Equal(new[] { "H-201", "H-202" }, Ids(data.Tables["Samples"], "HU ID#"));
			Assert.Equal("J. Doe", data.Tables["InspectionInfo"].Rows[0]["Inspector"]);
		}

		[Fact]
		public void TestConnectionReportsAMissingFile()
		{
			// Establish succeeds on a file that does not exist; only TestConnection reports it,
			// and its message names the file.
			BSTier tier = Tier("XRFAnalyzerFlat", "missing.csv");

			BSTierException e = Assert.Throws<BSTierException>(() => tier.TestConnection());
			Assert.Contains("missing.csv", e.Message);
		}

		[Fact]
		public void SampleSelectionIsSavedWithTheSessionAndRestored()
		{
			BSTier tier = Tier("XRFAnalyzerPaint", "paint.csv");
			// Choosing rows 0 and 2 stores their sample ids, 1 and 3, in the tier's dependent
			// session object.
			Select(tier, Acq.Query, null, 0, 2);
			MemoryStream saved = new MemoryStream();
			((ISetupParams)tier.GetDepSessionObject()).Save(saved);
			// Rewound so the next Establish reads the saved params from the start.
			saved.Position = 0;

			// A new tier established with the stream restores the ids as boxed ints, hence the
			// object array.
			SampleSelectParam restored = (SampleSelectParam)Tier("XRFAnalyzerPaint", "paint.csv", saved).GetDepSessionObject();
			Assert.Equal(new object[] { 1, 3 }, restored.SampleIDs.ToArray());

			// a session saved by another data type: its params are refused before they are created
			saved = new MemoryStream();
			// A FileParams stream is written where a selection's params are expected. Each of the
			// three data types must refuse it with a SerializationException inside
			// BSTierException.
			new FileParams().Save(saved);
			foreach (string dataType in new[] { "XRFAnalyzerPaint", "XRFAnalyzerSampleSelect", "XRFAnalyzerPaintFlat" })
			{
				// Rewound for every data type, because each attempt reads the stream.
				saved.Position = 0;
				BSTierException e = Assert.Throws<BSTierException>(() => Tier(dataType, "paint.csv", saved));
				Assert.IsType<SerializationException>(e.InnerException);
			}
		}

		[Fact]
		public void FileAndBrowserParamsComeBackFromTheirSavedStream()
		{
			FileParams fileParams = new FileParams();
			fileParams.SampleIDs.Add(7);
			SampleBrowserParam browserParam = new SampleBrowserParam();
			browserParam.SampleIDs.Add(9);
			browserParam.SelectKey = "LinePos";

			foreach (BrowserSelectBaseParam saved in new BrowserSelectBaseParam[] { fileParams, browserParam })
			{
				MemoryStream stream = new MemoryStream();
				saved.Save(stream);
				stream.Position = 0;
				// Deserialize is called directly, so Save must write only the BinaryFormatter
				// graph of the object. The type, the ids and SelectKey must all come back,
				// including FileParams' default SelectKey.
				BrowserSelectBaseParam restored = (BrowserSelectBaseParam)new BinaryFormatter().Deserialize(stream);
				Assert.Equal(saved.GetType(), restored.GetType());
				Assert.Equal(saved.SampleIDs.ToArray(), restored.SampleIDs.ToArray());
				Assert.Equal(saved.SelectKey, restored.SelectKey);
			}
		}

		[Theory]
		[InlineData("XRFAnalyzerFlat", "paint.csv")]
		[InlineData("XRFAnalyzerFlat", "empty.csv")]
		[InlineData("XRFAnalyzerRep", "empty.csv")]
		public void WrongOrEmptyFileEndsInAParsingError(string dataType, string name)
		{
			// paint.csv is not a flat file and empty.csv has no data. Both must fail in Acquire,
			// not in Establish, with an inner message naming a parsing error.
			BSTier tier = Tier(dataType, name);

			BSTierException e = Assert.Throws<BSTierException>(() => tier.Acquire(Acq.Initial, null));
			Assert.Equal("File parsing error", e.InnerException.Message);
		}

		[Fact]
		public void BrowserSelectionDialogOpensOnTheTiersBrowserDataWithRunningAverageOptions()
		{
			BSTier tier = Tier("XRFAnalyzerPaint", "paint.csv");
			tier.BeginAcquire(Acq.Query, null);    // a query, as when the tier's own dialog opens
			// Opened only after BeginAcquire has run the query, so the grid it fills from the tier
			// shows paint.csv's four samples.
			BrowserSelectionDlg dlg = new BrowserSelectionDlg(tier, new SampleBrowserParam());
			dlg.Show();

			Assert.Equal(4, ((Infragistics.Win.UltraWinGrid.UltraGrid)dlg.Controls.Find("ultraGrid1", true)[0]).Rows.Count);
			Assert.Equal("Running Average", dlg.Controls.Find("grpRunningAvg", true)[0].Text);
			dlg.Close();
		}
	}
}
