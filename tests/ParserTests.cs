/*
 * Runs the file provider's analyzer parsers on small CSV files and checks the tables they fill.
 * Each test points a fresh provider at one file, asks it for one analyzer, and calls
 * GetSessionData on an empty DataSet with null setup params, so each test expects the parser to
 * work without them. The assertions then pin table names, column order, row counts and chosen cell
 * values.
 */
using System.Data;
using DraveZo.Data;
using Topos.TPDataTier;
using System.Linq;
using Xunit;
using static DraveZo.Tests.TestData;

namespace DraveZo.Tests
{
	public class ParserTests
	{
		static ProviderSellelorFile Provider(string name)
		{
			// Connection is set directly rather than through BSTier.Establish, so the tests need
			// no DBConFile and no setup params.
			ProviderSellelorFile provider = new ProviderSellelorFile();
			provider.Connection = File(name);
			return provider;
		}

		[Fact]
		public void ResultFileGivesSamplesAndElementLinesWithStarredAndMissingConcentrations()
		{
			DataSet ds = new DataSet();
			Provider("results.csv").GetXRFAnalyzer().GetSessionData(ds, null);

			DataTable samples = ds.Tables["Samples"];
			Assert.Equal(new[] { "SplID", "Reading No", "Time", "SAMPLE", "Duration", "Flags" }, Columns(samples));
			Assert.Equal(3, samples.Rows.Count);
			Assert.Equal(new[] { "2", "Toy-B", "P" }, Values(samples.Rows[1], "SplID", "SAMPLE", "Flags"));
			DataTable lines = ds.Tables["ElementLines"];
			Assert.Equal(9, lines.Rows.Count);
			// A starred concentration keeps the star in Concentration but not in ConcValue: "*3.4"
			// gives 3.4. Rows 1 and 2 both carry SplID 1, so one sample owns several element
			// lines.
			Assert.Equal(new[] { "Cd", "*3.4", "3.4", "0.8", "1" }, Values(lines.Rows[1], "Element", "Concentration", "ConcValue", "Error", "SplID"));
			// A "<LOD" result keeps its text in Concentration, leaves ConcValue empty, and still
			// has its Error.
			Assert.Equal(new[] { "Hg", "<LOD", "", "0.9", "1" }, Values(lines.Rows[2], "Element", "Concentration", "ConcValue", "Error", "SplID"));
			Assert.Equal(new[] { "Hg", "2.2", "2.2", "0.5", "3" }, Values(lines.Rows[8], "Element", "Concentration", "ConcValue", "Error", "SplID"));
		}

		[Fact]
		public void PaintFileSkipsThePreambleAndReadsEachSampleWithItsLead()
		{
			DataSet ds = new DataSet();
			Provider("paint.csv").GetXRFAnalyzerPaint().GetSessionData(ds, null);

			DataTable samples = ds.Tables["Samples"];
			Assert.Equal(4, samples.Rows.Count);
			Assert.Equal(new[] { "SplID", "Index", "Time", "HU ID#", "Room ID#", "Sub Code", "Component", "Test Quad", "Type", "Comp Cond", "Results", "Action Level" }, Columns(samples));
			Assert.Equal(new[] { "H-102", "Baseboard", "Negative", "1.0" }, Values(samples.Rows[3], "HU ID#", "Component", "Results", "Action Level"));
			DataTable lines = ds.Tables["ElementLines"];
			Assert.Equal(4, lines.Rows.Count);
			// Four samples and four lines, with SplID 2 on row 1 and 4 on row 3: each paint sample
			// here has one Pb line, and SplIDs count from 1.
			Assert.Equal(new[] { "Pb", "*2.4", "2.4", "0.4", "2" }, Values(lines.Rows[1], "Element", "Concentration", "ConcValue", "Error", "SplID"));
			Assert.Equal(new[] { "Pb", "0.2", "0.2", "0.1", "4" }, Values(lines.Rows[3], "Element", "Concentration", "ConcValue", "Error", "SplID"));
		}

		[Fact]
		public void RepeatsFileGroupsConsecutiveReadingsOfASampleAsRepeats()
		{
			DataSet ds = new DataSet();
			Provider("repeats.csv").GetXRFAnalyzerRep().GetSessionData(ds, null);

			Assert.Equal(new[] { "Coin-1", "Coin-2" }, new[] { ds.Tables["Samples"].Rows[0]["SAMPLE"].ToString(), ds.Tables["Samples"].Rows[1]["SAMPLE"].ToString() });
			Assert.Equal(2, ds.Tables["Samples"].Rows.Count);
			DataTable lines = ds.Tables["ElementLines"];
			Assert.Equal(new[] { "Pb", "1", "Cd", "1", "Pb", "2", "Cd", "2" }, new[] {
				lines.Rows[0]["Element"], lines.Rows[0]["SplID"], lines.Rows[1]["Element"], lines.Rows[1]["SplID"],
				lines.Rows[2]["Element"], lines.Rows[2]["SplID"], lines.Rows[3]["Element"], lines.Rows[3]["SplID"] }.Select(v => v.ToString()));
			DataTable repeats = ds.Tables["ResultRepeats"];
			Assert.Equal(10, repeats.Rows.Count);
			Assert.Equal(new[] { "<LOD", "<LOD", "0.2", "2" }, Values(repeats.Rows[3], "Concentration", "ConcValue", "Error", "EleID"));
			Assert.Equal(new[] { "*5.0", "5.0", "0.4", "3" }, Values(repeats.Rows[6], "Concentration", "ConcValue", "Error", "EleID"));
			Assert.Equal(new[] { "3.0", "3.0", "0.1", "4" }, Values(repeats.Rows[9], "Concentration", "ConcValue", "Error", "EleID"));
		}

		[Fact]
		public void FlatFileGivesOneRowPerLineUnderTheHeaderNames()
		{
			DataSet ds = new DataSet();
			Provider("flat.csv").GetXRFAnalyzerFlat().GetSessionData(ds, null);

			DataTable table = ds.Tables["XRF Analyzer"];
			// The flat layout gives a single table named after the analyzer, with each element's
			// value and error as separate columns.
			Assert.Equal(new[] { "Reading No", "Time", "SAMPLE", "Duration", "Pb", "Pb Err", "Cd", "Cd Err" }, Columns(table));
			Assert.Equal(3, table.Rows.Count);
			Assert.Equal(new[] { "3", "Ring-3", "0.4" }, Values(table.Rows[2], "Reading No", "SAMPLE", "Cd Err"));
		}

		[Fact]
		public void PaintFlatFileGivesNumberedSamples()
		{
			DataSet ds = new DataSet();
			Provider("paintflat.csv").GetXRFAnalyzerPaintFlat().GetSessionData(ds, null);

			DataTable samples = ds.Tables["Samples"];
			// Fourteen columns, two more than the paint file's twelve, and one of them is Pb Err.
			Assert.Equal(14, samples.Columns.Count);
			Assert.Equal(3, samples.Rows.Count);
			Assert.Equal(new[] { "3", "H-202", "Radiator", "0.2" }, Values(samples.Rows[2], "SplID", "HU ID#", "Component", "Pb Err"));
		}
	}
}
