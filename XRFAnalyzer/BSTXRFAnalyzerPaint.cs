using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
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
	/// Concrete Implementation for Business tier class
	/// Responsible for requesting paint analyzer information 
	/// from the analyzer result file.
	/// </summary>
	public class BSTXRFAnalyzerPaint : BSTier
	{
    private ProviderSellelorFile mTxtFileProvider;
    private IGetData mIGetDataAnalyzer;
    private ISetupParams mISetupParams;
    private DataSet mBRDataSet;
	
    public BSTXRFAnalyzerPaint()
    {
      // Requery and append are both turned off for this tier, unlike BSTXRFAnalyzer.
      mRequeryEnable = false;
      mAppendEnable = false;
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
    /// Show the sample selection dialog using the parameters
    /// held in mISetupParams.
    /// </summary>
    protected override IBSTierSetup InvokeBSTierSetup()
    {
      // The dialog gets this tier and the current parameters, so it works on the same
      // SampleSelectParam instance that DeleteRows later reads.
      SampleSelectDlg sampleSelectDlg = new SampleSelectDlg(this, mISetupParams);
      return sampleSelectDlg;
    }

    /// <summary>
    /// Each implementer of the IBSTier interface must instantiate an
    /// object which implements the ISetupParams interface.
    /// </summary>
    protected override ISetupParams EstablishSetupParams()
    {
      mISetupParams = new SampleSelectParam();
      return mISetupParams;
    }

    /// <summary>
    /// Restore the setup parameters from the specified stream.
    /// </summary>
    protected override Sherpa.BSTierInterface.ISetupParams
                                                    EstablishSetupParams(Stream stream)
    {
      mISetupParams = null;
      SampleSelectParam sampleSelectParam = null;
      try
      {
        BinaryFormatter formatter = new BinaryFormatter();
        // The binder is set before Deserialize, so every type named in the stream is resolved
        // through SampleSelectParamBinder.
        formatter.Binder = new SampleSelectParamBinder();
        sampleSelectParam = (SampleSelectParam)formatter.Deserialize(stream);
        // A null result is reported as a read failure instead of being returned as empty
        // parameters.
        if (sampleSelectParam != null)
        {
          mISetupParams = sampleSelectParam;
        }
        else
        {
          throw new BSTierException("Failed reading Query Parameters");
        }
      }
      catch (System.Runtime.Serialization.SerializationException ex)
      {
        throw new BSTierException("Failed reading Query Parameters", ex);
      }
      catch (System.Reflection.TargetInvocationException ex)
      {
        throw new BSTierException("Failed reading Query Parameters", ex);
      }
      catch (System.SystemException ex)
      {
        throw new BSTierException("Failed reading Query Parameters", ex);
      }
      return mISetupParams;
    }

    /// <summary>
    /// Keeps only Samples rows whose SplID appears in SampleIDs, walking both lists in step, so
    /// both must be in the same order. For example, IDs [2, 5] against rows 1, 2, 3, 5 deletes rows
    /// 1 and 3.
    /// </summary>
    private void DeleteRows(DataSet dataSet)
    {
      SampleSelectParam sampleSelectPar = (SampleSelectParam)mISetupParams;       
  
      // An empty selection leaves every row in place.
      if (sampleSelectPar.SampleIDs.Count > 0)
      {
        int sampleCount = 0; 
        int numSelectedSamples = sampleSelectPar.SampleIDs.Count;
        DataTable samplesTable = dataSet.Tables["Samples"];

        // When the selection count equals the row count, all rows are treated as selected and
        // nothing is deleted.
        if (numSelectedSamples != samplesTable.Rows.Count) //delete unselected Rows
        { 
          int ix = samplesTable.Columns.IndexOf("SplID");
          DataRow row;
          for (int i = 0; i < samplesTable.Rows.Count; )
          {
            row = samplesTable.Rows[i];
            // Once the last ID has matched, sampleCount stops advancing. Every later row whose
            // SplID differs from that ID is then deleted.
            if ( (int)(sampleSelectPar.SampleIDs[sampleCount]) == 
              (int)(row[ix]) ) // desired row found
            {
              i++;  
              if (sampleCount + 1 < numSelectedSamples)
                sampleCount++;  
            }
            else // delete unselected row and continue
            {
              // i is not advanced here. The loop expects Delete to remove the row from Rows, which
              // holds for rows that have not yet been accepted.
              row.Delete();     
            }
          }
        }
      }
    }

    /// <summary>
    /// Retrieve session data from Tables in DataSet referenced by mBRDataSet.
    /// </summary>
    protected override DataSet GetData()
    {
      // Depends on GetBrowserData having filled mBRDataSet. Without both tables, mBRDataSet is
      // returned as it is, possibly null.
      if (mBRDataSet != null && mBRDataSet.Tables.Contains("Samples") &&
                                mBRDataSet.Tables.Contains("ElementLines"))   // Paint Analyzer
      { 
        DataColumn col;
        DataRow[] dRows;
	      int reqNum = 0;
        try
        {    
          // The relation must exist before the loop below fetches child rows through it.
          AddRelation(mBRDataSet, "Samples", "SplID", "ElementLines", 
                                  "SplID", "SamplesElementLines", false);
          // Rows are deleted first, so the Pb columns are filled only for the samples that were
          // kept.
          DeleteRows(mBRDataSet);

          DataTable table = mBRDataSet.Tables["Samples"];
          // PbConc and PbError are always added together, so checking one stands for both.
          if ( ! table.Columns.Contains("PbConc"))
          {
            col = new DataColumn("PbConc", typeof(string));
            table.Columns.Add(col);
            col = new DataColumn("PbError", typeof(string));
            table.Columns.Add(col);
          }

          DataTable eTable = mBRDataSet.Tables["ElementLines"];
          DataRelation rel = mBRDataSet.Relations["SamplesElementLines"];
          int ixConc = table.Columns.IndexOf("PbConc");
          int ixError = table.Columns.IndexOf("PbError");
          int eixConc = eTable.Columns.IndexOf("Concentration");
          int eixError = eTable.Columns.IndexOf("Error");
          for (int i = reqNum; i < table.Rows.Count; i++)
          {
            dRows = table.Rows[i].GetChildRows(rel);
            // Only the first child element line is copied. A sample with no ElementLines rows
            // throws IndexOutOfRangeException, which the DataTierException handler does not catch.
            table.Rows[i][ixConc] = dRows[0][eixConc];
            table.Rows[i][ixError] = dRows[0][eixError];
          }
        }
        catch (DataTierException ex)
        {
          throw new BSTierException("Failed getting Session Data", ex);
        }  
      }

      
      if (mAcquisitionType == BSTier.AcquisitionType.Import)
      { // add Inspection to mBRDataSet 
        if (mDataSet != null && mDataSet.Tables.Contains("InspectionInfo"))
        {
          DataTable inspTable = mDataSet.Tables["InspectionInfo"];
          // A DataTable can belong to only one DataSet, so it must be removed from mDataSet before
          // being added here, or Add throws ArgumentException.
          mDataSet.Tables.Remove("InspectionInfo");
          mBRDataSet.Tables.Add(inspTable);
        }
      }
      
      return mBRDataSet;
     
    }

    /// <summary>
    /// Retrieve all available data from the analyzer file and return
    /// result in a new DataSet.
    /// </summary>
    public override DataSet GetBrowserData()
    {  
      // Only Query and Import are accepted, and each call replaces mBRDataSet with a new DataSet.
      if (mAcquisitionType == BSTier.AcquisitionType.Query || 
                                        mAcquisitionType == BSTier.AcquisitionType.Import)
        mBRDataSet = new DataSet();
      else
        throw new BSTierException(
              "Invalid or unsupported Data acquisition request for current Session");

      try
      {
        // The paint analyzer is fetched on every call, so mTxtFileProvider must be set first.
        mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzerPaint();
        mIGetDataAnalyzer.GetSessionData(mBRDataSet, mISetupParams);
      }
      catch (DataTierException ex)
      {
        throw new BSTierException("Failed getting Session Data", ex);
      }
      return mBRDataSet;
    }

    /// <summary>
    /// Establish the DataProvider used by this BSTier.
    /// </summary>
    public override void EstablishProvider(DBConnection dbCon)
    {
      mTxtFileProvider = new ProviderSellelorFile();
      if (mTxtFileProvider == null)
      {
        throw new BSTierException("Failed to get a valid file provider");
      }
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
