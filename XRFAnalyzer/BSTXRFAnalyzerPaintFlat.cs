using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Topos.TPDataTier; 
using Sherpa.SherpaBSTier;			// BSTier Class Base
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.ToposExceptions;
using Topos.TPDBConnection;
using Topos.SessionTypes;
using Topos.DatabaseTypes;

namespace DraveZo.Data
{
	/// <summary>
	/// Provides Business services for Sellelor XRF Analyzer Save Paint Rdgs.
	/// </summary>
	public class BSTXRFAnalyzerPaintFlat : BSTier
	{
		// members
		private ProviderSellelorFile mTxtFileProvider;	// Specialized File Data Provider
		private IGetData mIGetDataAnalyzer;			// Specialized Data Interface
		private ISetupParams mISetupParams;
		
		private DataSet mBRDataSet;

		/// <summary>
		///Constructor
		/// </summary>
		public BSTXRFAnalyzerPaintFlat() : base()
		{
			mRequeryEnable = false;
			mAppendEnable = false;
		}
		
		// Properties
		protected override Provider ProviderRef 
		{
			get 
			{
				return mTxtFileProvider;
			}
		}
		
		protected override void EstablishDataTiers()
		{
			// Optionally Override the existent dataTiers
		}
		
		protected override void EstablishDepSessionObjects()
		{
		}
		
		
		protected override IBSTierSetup InvokeBSTierSetup()
		{
			SampleSelectDlg sSelDlg = 
				new SampleSelectDlg(this, mISetupParams);

			return sSelDlg;
		}
	

		protected override ISetupParams EstablishSetupParams()
		{
			mISetupParams = new SampleSelectParam();
			return mISetupParams;
		}

		protected override ISetupParams EstablishSetupParams(
			Stream stream)
		{
			mISetupParams = null;
			SampleSelectParam setupParams = null;

			try
			{
				IFormatter formatter = new BinaryFormatter();
				// The binder is set before Deserialize, so every type named in the stream is
				// resolved through SampleSelectParamBinder.
				formatter.Binder = new SampleSelectParamBinder();
				setupParams = 
					(SampleSelectParam)formatter.Deserialize(stream);
				// A null result is reported as a read failure instead of being returned as empty
				// parameters.
				if (setupParams != null)
				{
					mISetupParams = setupParams; 
				}
				else
				{
					throw new BSTierException(
						"Failed reading Query Parameters");
				}
			}
			catch (SerializationException err) 
			{
				throw new BSTierException(
					"Failed reading Query Parameters", err);
			}
			catch (TargetInvocationException err)
			{
				throw new BSTierException(
					"Failed reading Query Parameters", err);
			}
			catch (SystemException err )
			{
				throw new BSTierException(
					"Failed reading Query Parameters", err); 
			}

			return mISetupParams;
		}

	/// <summary>
	/// Same filtering as in BSTXRFAnalyzerPaint. SampleIDs and the Samples rows must share one
	/// order, and once the last ID has matched, every later non-matching row is deleted.
	/// </summary>
	private void DeleteRows(DataSet dataSet)
	{
		// Delete Rows from Sessions when they are in the SelectedSample 
		SampleSelectParam setupParams = 
			(SampleSelectParam)mISetupParams;

		if (setupParams.SampleIDs.Count > 0)
		{				
			int cnt = 0;
			int indx;
			int list_cnt = setupParams.SampleIDs.Count;
			DataTable myTbl = dataSet.Tables["Samples"];
			if (list_cnt != myTbl.Rows.Count)
			{
				//only delete rows if the number of selected items is different from the total number of items
				indx = myTbl.Columns.IndexOf("SplID");
		
				DataRow myDataRow;
				int i = 0;

				while (i < myTbl.Rows.Count)
				{
					myDataRow = myTbl.Rows[i];
					// Both SampleIDs entries and SplID values must be boxed ints for these casts.
					if ((int)setupParams.SampleIDs[cnt] == ((int)myDataRow[indx]))
					{
						i++;
						if (cnt + 1 < list_cnt)
						{
							cnt++;
						}
					}
					else
					{
						// i stays put because the deleted row is expected to leave Rows. This
						// holds for rows not yet accepted.
						myDataRow.Delete();
					}
				}
			}
		}
	}
		
		protected override DataSet GetData()
		{
			// Requires GetBrowserData to have filled mBRDataSet and mISetupParams to be a
			// SampleSelectParam, or this throws.
			DeleteRows(mBRDataSet);

			// copy the inspection info table into the browser dataset
			// NOTE if this is removed then Peakload will not find the 
			// correct root path for the data file to load. 
			if (mAcquisitionType == BSTier.AcquisitionType.NewSession
				&&  mDataSet != null 
				&& mDataSet.Tables.Contains(
				"InspectionInfo"))
			{
				DataTable tblInspectionInfo = mDataSet.Tables["InspectionInfo"];
				
				// Removal must come first because a DataTable can belong to only one DataSet; Add
				// would throw ArgumentException otherwise.
				mDataSet.Tables.Remove("InspectionInfo");

				mBRDataSet.Tables.Add(tblInspectionInfo);
			}

			return mBRDataSet;
		}

		// Business Service: Get Data from Source
		public override DataSet GetBrowserData()
		{		
			// Browsing and NewSession are accepted here, where BSTXRFAnalyzerPaint accepts Query
			// and Import. Each call replaces mBRDataSet.
			if (mAcquisitionType == BSTier.AcquisitionType.Browsing 
				|| mAcquisitionType == BSTier.AcquisitionType.NewSession)
			{
				mBRDataSet = new DataSet();
			}
			else
			{
				throw new BSTierException(
					"Invalid or unsupported Data acquisition request for current Session");
			}

			try 
			{ 
				mIGetDataAnalyzer = 
					mTxtFileProvider.GetXRFAnalyzerPaintFlat();

				mIGetDataAnalyzer.GetSessionData(
					mBRDataSet,
					mISetupParams );
			}
			catch ( DataTierException pFailed)
			{ 
				throw new BSTierException(
					"Failed getting Session Data", pFailed);
			}
		
			return mBRDataSet;
		}
		
		public override void EstablishProvider(
			DBConnection dbCon)
		{
			// Set Provider from Provider Builder				
			mTxtFileProvider = new ProviderSellelorFile();
			if (mTxtFileProvider 
				== null) 
			{
				throw new BSTierException(
					"Failed to get a valid file provider");
			}
		}

		// Needed to also specify file provider also 
		public override ProviderType[] GetProviderList()
		{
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
