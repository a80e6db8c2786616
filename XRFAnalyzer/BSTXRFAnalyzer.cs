using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Data;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Sherpa.SherpaBSTier;
using Topos.DatabaseTypes;
using Topos.TPDataTier;
using Topos.ToposExceptions;
using Topos.TPDBConnection;

namespace DraveZo.Data
{
  /// <summary>
  /// Compares integers in descending order.
  /// </summary>
  public class DescendingSort : IComparer
  {
    /// <summary>
    /// Reverses the arguments so larger integers sort first; for example, Compare(3, 7) is
    /// positive, so 7 comes before 3. Both arguments must be boxed ints, or the casts throw
    /// InvalidCastException.
    /// </summary>
    int IComparer.Compare(Object x, Object y)
    {
      return((int) y).CompareTo((int) x);
    }
  }
	/// <summary>
	/// Concrete Implementation for Business tier class
	/// Responsible for requesting information from the selected 
	/// analyzer result files.
	/// </summary>
	public class BSTXRFAnalyzer : BSTier
	{
    private ProviderSellelorFile mTxtFileProvider;
    private IGetData mIGetDataAnalyzer;
    private ISetupParams mISetupParams;
    private DBConFile mDbConFile;	

    protected FileParams mFileParams;

    public BSTXRFAnalyzer()
    {
      mRequeryEnable = true;
      mAppendEnable = true;
      // Import SellelorXL Inspection into Session builder views.
      mIsNewAddInViews = false;               // flag used for "Import" data.
      mAddInViewAssem = "DraveZoView";      // Native view interface.
    }
    protected override Provider ProviderRef
    {
      get { return mTxtFileProvider; }
    }

    /// <summary>
    /// Each supported database must instantiate the DAO previously
    /// provided by DAOFactory.
    /// </summary>
    protected override void EstablishDataTiers()
    {
    }

    protected override void EstablishDepSessionObjects()
    {
        // by default no dep session objects
    }

    /// <summary>
    /// Custom user connection - always accepted for file access.
    /// </summary>
    public override bool EstablishUserOverride( IUserConOverride iUserConOverride, 
                                                     DBConnection dbCon )
    {
      return true;
    }
    /// <summary>
    /// Let the user select the analyzer file(s) to process.
    /// Returns null if no file provider is established.
    /// </summary>
    protected override IBSTierSetup InvokeBSTierSetup()
    {
      if (mTxtFileProvider != null)
      {
        // The provider's current file name is passed to the selection dialog along with
        // mFileParams, which receives the chosen files.
        string filename = mTxtFileProvider.GetFilename;                   
        SelectFiles selFiles = new SelectFiles();
        if (selFiles.GetFiles(mFileParams, filename))
        { // user selected file(s) to process.
          return selFiles;
        }
        else
        { 
          return selFiles;
        }
      }
      return null;
    }

    /// <summary>
    /// Each implementer of the IBSTier interface must instantiate an
    /// object which implements the ISetupParams interface.
    /// </summary>
    protected override ISetupParams EstablishSetupParams()
    {
      // mFileParams and mISetupParams refer to the same object. The file list chosen in setup is
      // therefore what GetData iterates and what GetDepSessionObject hands back for saving.
      mFileParams = new FileParams();
      mISetupParams = mFileParams;
      return mFileParams;
    }

    /// <summary>
    /// Setup parameters are not restored from a stream.
    /// </summary>
    protected override ISetupParams EstablishSetupParams(Stream stream)
    {
      // The stream is not read. mISetupParams becomes null, while mFileParams keeps whatever it
      // held before.
      mISetupParams = null;
      return mISetupParams;
    }

    /// <summary>
    /// Retrieve session data from the selected files.
    /// </summary>
    protected override DataSet GetData()
    {
      DataSet dataSet;
      // Query and Import start from an empty DataSet. Export and ExportOnly read into the
      // session's existing mDataSet and fail when there is none.
      if (mAcquisitionType == BSTier.AcquisitionType.Query || 
                                        mAcquisitionType == BSTier.AcquisitionType.Import)
      {
        dataSet = new DataSet();
        mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzer();
      }
      else if (mAcquisitionType == BSTier.AcquisitionType.Export || 
                                                mAcquisitionType == BSTier.AcquisitionType.ExportOnly)
      {
        if (mDataSet != null)
        {
          dataSet = mDataSet;
          mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzer();
        }
        else
        {
          throw new BSTierException(
            "Invalid or unsupported Data acquisition request for current Session");        
        }
      }
      else
      {
        throw new BSTierException(
          "Invalid or unsupported Data acquisition request for current Session");        
      }
        
      try
      {
        // Every selected file is read into the same DataSet in turn. The cast requires the
        // analyzer from GetXRFAnalyzer to be an XRFAnalyzerFile. An empty file list returns the
        // DataSet as it was at the start.
        foreach (string filename in mFileParams.GetFileList)
        {
          ((XRFAnalyzerFile)mIGetDataAnalyzer).SetFilename = filename; 
          mIGetDataAnalyzer.GetSessionData(dataSet, mISetupParams);
        }
        // The relation is added once, after all files are read, and only when both tables exist.
        if (dataSet.Tables.Contains("Samples")
          && dataSet.Tables.Contains("ElementLines"))
        {
            AddRelation(dataSet, "Samples", "SplID", "ElementLines", "SplID", "SamplesElementLines", false);
        }
      }
      catch (DataTierException ex)
      {
        // Only DataTierException is wrapped; any other exception propagates unchanged.
        throw new BSTierException("Failed getting Session Data", ex);
      }  
      
      return dataSet;
    }

    /// <summary>
    /// Establish the DataProvider used by this BSTier.
    /// </summary>
    public override void EstablishProvider(DBConnection dbCon)
    {
      // The as-cast yields null instead of throwing when dbCon is not a DBConFile.
      mDbConFile = dbCon as DBConFile;
      mTxtFileProvider = new ProviderSellelorFile();
      if (mTxtFileProvider == null)
      {
        throw new BSTierException("Failed to get a valid file provider");
      }
    }

    /// <summary>
    /// Browser data is not provided by this BSTier.
    /// </summary>
    public override DataSet GetBrowserData()
    {  // not using browser
      return null;
    }

    /// <summary>
    /// Returns a list of Providers supported by this business tier.
    /// Used by common User Connection dialog to provide filter
    /// for database method selection.
    /// </summary>
    public override ProviderType[] GetProviderList()
    { // only file provider supported.
      ProviderType[] providers = new ProviderType[1];
      providers[0] = ProviderType.File;
      return providers;
    }

    /// <summary>
    /// Returns true if this BST has Addin Connection Handler
    /// can be used to override the establishment of provider
    /// e.q. initiate connection start debugger
    /// </summary>
    public override bool HasAddinConnectionHandler()
    {
      return false;
    }

    /// <summary>
    /// Test the connection of the provider used by this BSTier.
    /// </summary>
    public override void TestConnection()
    {
      IGenPurpose genPurp = mTxtFileProvider.GetGenPurpose();
      try
      {
        genPurp.TestConnection();
      }
      catch (DataTierException ex)
      {
        throw new BSTierException(ex.Message);
      }       
    }

    /// <summary>
    /// Return the specified Object to be saved with the current Session (Doc)
    /// or null.  The object must be serializable.
    /// </summary>
    public override object GetDepSessionObject()
    {
      return mISetupParams;
    }
    
   }    
}
