/*
 * Creates the file-based readers for analyzer data, each bound to the current Connection value,
 * which also serves as the filename. Every factory method returns null when Connection is null.
 * Otherwise it builds a new reader and copies the base class's IsCriticalEncryption flag into the
 * reader's RestrictConnectionErrorMsg before handing it back.
 */
using System;

using Topos.DatabaseTypes;

using Sherpa.DataTierInterface;
using Topos.TPDataTier;

namespace DraveZo.Data
{
	/// <summary>
	/// Provides the file based data access objects for analyzer files.
	/// </summary>
	public class ProviderSellelorFile : ProviderFileTxt
	{
		/// <summary>
		/// Holds the reader from the most recent GetXRFAnalyzer* call; each of those calls replaces
		/// it.
		/// </summary>
		private IGetData _iGetData;

		public ProviderSellelorFile() : base()
		{
		}

		/// <summary>
		/// Returns Connection unchanged, so it is null whenever the factories below return null.
		/// </summary>
		public String GetFilename
		{ 
			get { return Connection;}
		}

		public IGetData GetXRFAnalyzer()
		{
			// A null Connection yields a null reader, so callers must check the result before
			// using it.
			if (Connection != null)
			{
				_iGetData = new XRFAnalyzerFile(Connection);
				_iGetData.RestrictConnectionErrorMsg = base.IsCriticalEncryption;
				return _iGetData;
			}
			return null;
		}

		public IGetData GetXRFAnalyzerPaint()
		{
			if (Connection != null)
			{
				_iGetData = new XRFAnalyzerPaintFile(Connection);
				_iGetData.RestrictConnectionErrorMsg = base.IsCriticalEncryption;
				return _iGetData;
			}
			return null;
		}

		public IGetData GetXRFAnalyzerRep()
		{
			if (Connection != null)
			{
				_iGetData = new XRFAnalyzerRepeatsFile(Connection);
				_iGetData.RestrictConnectionErrorMsg = base.IsCriticalEncryption;
				return _iGetData;
			}
			return null;
		}
		
		public IGetData GetXRFAnalyzerFlat()
		{

			if (Connection != null)
			{
				_iGetData = new XRFAnalyzerFlatFile(Connection);
				_iGetData.RestrictConnectionErrorMsg = base.IsCriticalEncryption;
				return _iGetData;
			}
			return null;

		}
		
		public IGetData GetXRFAnalyzerPaintFlat()
		{

			if (Connection != null)
			{
				_iGetData = new XRFAnalyzerPaintFlatFile(Connection);
				_iGetData.RestrictConnectionErrorMsg = base.IsCriticalEncryption;
				return _iGetData;
			}
			return null;

		}

		public IGenPurpose GetGenPurpose()
		{
			if (Connection != null)
			{
				// Unlike the reader factories, this object is not kept in _iGetData.
				IGenPurpose genPurpose =  new GenPurposeTxtFile(Connection);
				genPurpose.RestrictConnectionErrorMsg = base.IsCriticalEncryption;

				return genPurpose;
			}
			return null;
		}
	}
}
