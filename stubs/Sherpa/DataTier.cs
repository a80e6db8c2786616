// Stand-in for the Topos data tier of the Sherpa/Topos host framework (not available):
// exceptions, connections, providers and the text file reader that the analyzer parsers are built on.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Sherpa.DataTierInterface;

namespace Topos.ToposExceptions
{
	/// <summary>Base of the host's exceptions: a message and a supplement that says more.</summary>
	public class ToposException : ApplicationException
	{
		private string mSupplement;

		public ToposException(string message, string supplement, Exception inner) : base(message, inner)
		{
			mSupplement = supplement;
		}

		public string Supplement
		{
			get { return mSupplement; }
		}
	}

	public class BSTierException : ToposException
	{
		public BSTierException(string message) : base(message, null, null) { }
		public BSTierException(string message, Exception inner) : base(message, null, inner) { }
	}
}

namespace Topos.TPDataTier
{
	using Topos.ToposExceptions;

	public class DataTierException : ToposException
	{
		public DataTierException(string message) : base(message, null, null) { }
		public DataTierException(string message, Exception inner) : base(message, null, inner) { }
		public DataTierException(string message, string supplement, Exception inner) : base(message, supplement, inner) { }
	}

	public class DataTierEndOfFile : DataTierException
	{
		public DataTierEndOfFile(string message) : base(message) { }
	}

	public class DataTierEndOfLine : DataTierException
	{
		public DataTierEndOfLine(string message) : base(message) { }
	}

	public class Provider
	{
		public string Connection { get; set; }
	}

	public class ProviderFileTxt : Provider
	{
		/// <summary>When true, error messages do not name the file.</summary>
		public bool IsCriticalEncryption { get; set; }
	}

	/// <summary>Reads a text file line by line and splits the current line into tokens.</summary>
	public class FileTxt
	{
		private StreamReader mReader;
		private string mLine;
		private string[] mTokens;
		private int mTokenIdx;
		private bool mEndOfFile;

		public FileTxt(string connection)
		{
			Connection = connection;
		}

		public string Connection { get; set; }

		public bool RestrictConnectionErrorMsg { get; set; }

		public bool IsEndOfFile
		{
			get { return mEndOfFile; }
		}

		/// <summary>True as soon as no token of the current line is left.</summary>
		public bool IsEndOfLine
		{
			get { return mTokens == null || mTokenIdx >= mTokens.Length; }
		}

		public void Open()
		{
			Close();
			try
			{
				mReader = new StreamReader(Connection);
			}
			catch (Exception e)
			{
				throw new DataTierException(RestrictConnectionErrorMsg ? "Failed to open the data file"
					: "Failed to open the data file " + Connection, e);
			}
			mEndOfFile = false;
			mLine = null;
			mTokens = null;
		}

		public void Close()
		{
			if (mReader != null)
			{
				mReader.Close();
				mReader = null;
			}
		}

		/// <summary>The next line; null at the end of the file, and an error when read past it.</summary>
		public string GetLine()
		{
			if (mReader == null)
				throw new DataTierException("The data file is not open");
			if (mEndOfFile)
				throw new DataTierEndOfFile("Read past the end of the data file");
			mLine = mReader.ReadLine();
			mTokens = null;
			mEndOfFile = mLine == null;
			return mLine;
		}

		public void Tokenize(string pattern)
		{
			if (mLine == null)
				throw new DataTierEndOfLine("No line to split into tokens");
			mTokens = Regex.Split(mLine, pattern);
			mTokenIdx = 0;
		}

		public string GetToken()
		{
			return IsEndOfLine ? null : mTokens[mTokenIdx++];
		}

		public void SkipToken(int count)
		{
			if (mTokens != null)
				mTokenIdx = Math.Min(mTokenIdx + count, mTokens.Length);
		}
	}

	public class GenPurposeTxtFile : FileTxt, IGenPurpose
	{
		public GenPurposeTxtFile(string connection) : base(connection) { }

		public void TestConnection()
		{
			Open();
			Close();
		}
	}
}

namespace Topos.TPDBConnection
{
	public abstract class DBConnection { }

	public class DBConFile : DBConnection
	{
		public string Path { get; set; }
		public string Filename { get; set; }
		public string FileExtension { get; set; }
	}

	public interface IUserConOverride { }
}

namespace Topos.DatabaseTypes
{
	public enum ProviderType { File }

	public class DBField
	{
		private int mOrdinal;

		public DBField(int ordinal, string name)
		{
			mOrdinal = ordinal;
		}

		public int GetOrdinal
		{
			get { return mOrdinal; }
		}
	}
}

namespace Topos.Utility
{
	using Topos.ToposExceptions;

	public class Utils
	{
		public static string DateTimeFormatString
		{
			get { return "yyyy-MM-dd HH:mm:ss"; }
		}

		public static string FormatDouble(double val, int numdecs)
		{
			return val.ToString("F" + numdecs);
		}

		public static bool IsNumeric(string text)
		{
			double val;
			return double.TryParse(text, out val);
		}
	}

	/// <summary>Shows an error: the message, its supplement and the text of each exception in the chain.</summary>
	public class ExceptionMessageBox
	{
		public static void Show(string message, Exception exc)
		{
			Show(message, null, exc);
		}

		public static void Show(string message, string supplement, Exception exc)
		{
			string text = message;
			if (supplement != null)
				text += "\n" + supplement;
			for (Exception e = exc; e != null; e = e.InnerException)
			{
				text += "\n\n" + e.Message;
				ToposException te = e as ToposException;
				if (te != null && te.Supplement != null)
					text += "\n" + te.Supplement;
			}
			MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
