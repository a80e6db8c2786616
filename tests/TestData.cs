/*
 * Helpers that locate data files in a data folder beside the test assembly and read a table's
 * column names or a row's values as strings; parallel test runs are turned off for the assembly.
 */
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraveZo.Tests
{
	static class TestData
	{
		public static string File(string name)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(TestData).Assembly.Location), "data", name);
		}

		public static string[] Columns(DataTable table)
		{
			return table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
		}

		public static string[] Values(DataRow row, params string[] columns)
		{
			return columns.Select(c => row[c].ToString()).ToArray();
		}
	}
}
