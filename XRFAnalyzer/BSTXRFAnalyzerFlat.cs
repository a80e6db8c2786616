using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;

using Sherpa.SherpaBSTier;			// BSTier Class Base
using Sherpa.DataTierInterface;		// Datatier Interface
using Sherpa.BSTierInterface;
using Topos.TPDataTier;				// Common Datatier 
using Topos.ToposExceptions; 
using Topos.TPDBConnection;
using Topos.SessionTypes; 
using Topos.DatabaseTypes;

namespace DraveZo.Data
{
	/// <summary>
	/// Provides Business services for Sellelor XRF Analyzer reading file.
	/// </summary>
	public class BSTXRFAnalyzerFlat : BSTier
	{
		// members
		private ProviderSellelorFile mTxtFileProvider;	 // Specialized File Data Provider
		private IGetData mIGetDataAnalyzer;			// Specialized Data Interface
		private ISetupParams mISetupParams;

		/// <summary>
		///Constructor
		/// </summary>
		public BSTXRFAnalyzerFlat() : base()
		{

		}


		// Properties
		protected override Provider ProviderRef 
		{
			get 
			{
				return mTxtFileProvider;
			}
		}

		/// <summary>
		/// Needs mTxtFileProvider, so EstablishProvider must already have run; otherwise this
		/// throws NullReferenceException.
		/// </summary>
		protected override void EstablishDataTiers()
		{
			// Optionally Override the existent dataTiers with specialized dataTiers
			mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzerFlat();
		}

		protected override void EstablishDepSessionObjects()
		{
			// Optionally establish dependent session objects.
		}

		/// <summary>
		/// This tier has no setup parameters. GetSessionData therefore receives null, and
		/// GetDepSessionObject returns null.
		/// </summary>
		protected override ISetupParams EstablishSetupParams()
		{
			// Optionally Override the existent params
			mISetupParams = null;
			return mISetupParams;
		}

		protected override ISetupParams EstablishSetupParams(
			Stream stream )
		{
			// Used for establish setup params 
			// after deserialzation of object
			mISetupParams = null;

			return mISetupParams;
		}

		protected override DataSet GetData()
		{			
			// A fresh DataSet is built on every call and the acquisition type is not checked, so
			// earlier session data is never extended.
			DataSet dataSet = new DataSet();

			try 
			{ 
				mIGetDataAnalyzer.GetSessionData(
					dataSet,
					mISetupParams );
			}
			catch ( DataTierException pFailed)
			{ 
				// Callers of the business tier see only BSTierException; the data tier error is
				// kept as the inner exception.
				throw new BSTierException(
					"Failed getting Session Data", pFailed);
			}
			
			return dataSet;
		}

		public override void EstablishProvider(
			DBConnection dbCon)
		{
			// Set Provider from Provider Builder				
			mTxtFileProvider = new ProviderSellelorFile();
			
			if (mTxtFileProvider == null) 
			{
				throw new BSTierException(
					"Failed to get a valid file provider");
			}
		
			return;
		}

		public override DataSet GetBrowserData()
		{
			return null;
		}
		
		public override ProviderType[] GetProviderList()
		{
			// Override this method if their user chooses the Provider 
			//instead of a fixed specific Datasource
			ProviderType[] providers = new ProviderType[1];
			providers[0] = ProviderType.File;
			return providers;
		}

		public override bool HasAddinConnectionHandler()
		{
			return false;
		}
		
		public override void TestConnection()
		{			
			IGenPurpose dataT = 
				mTxtFileProvider.GetGenPurpose();
		
			try
			{
				dataT.TestConnection();
				return;
			}
			catch (DataTierException dteErr) 
			{
				// Wrap Exception 'cause BS tier can only throw a BSTierException 
				throw new BSTierException(dteErr.Message);
			}						
		}	
		
		public override object GetDepSessionObject() 
		{
			return mISetupParams;
		}
	}
}
