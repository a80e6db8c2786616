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
using Topos.Utility;

namespace DraveZo.Data
{
	/// <summary>
	/// Concrete Implementation for Business tier class
	/// Responsible for requesting sample repeat information 
	/// from the analyzer result file.
	/// </summary>
  public class BSTXRFAnalyzerSpl : BSTier
	{
    /// <summary>
    /// Set by EstablishProvider; every data and connection call below goes through it.
    /// </summary>
    private ProviderSellelorFile mTxtFileProvider;
    private IGetData mIGetDataAnalyzer;
    private ISetupParams mISetupParams;
	
    public BSTXRFAnalyzerSpl()
    {
      mRequeryEnable = true;
      mAppendEnable = false;
    }
    private string formatVal(double val, int numdecs)
    {
      // An exact zero shows as "0" rather than with decimals, for example "0" instead of "0.00".
      if (val == 0.0)
        return "0";
      else
        return Utils.FormatDouble(val, numdecs);
    }
    protected override Provider ProviderRef
    {
      get { return mTxtFileProvider; }
    }
    private void AddRelation(DataSet dataSet)
    {
      DataTable childTable = null;
      DataColumn dataColParent, dataColChild;
      if (dataSet.Tables.Contains("Samples") && 
                                dataSet.Tables.Contains("ElementLines"))
      {
        childTable = dataSet.Tables["ElementLines"];
        AddRelation(dataSet, "Samples", "SplID", "ElementLines", "SplID", 
                                              "SamplesElementLines", false);
        dataColParent = (dataSet.Tables["Samples"]).Columns["SplID"];
        dataColChild = childTable.Columns["SplID"];
        ForeignKeyConstraint fk = 
                    new ForeignKeyConstraint(dataColParent, dataColChild);
        childTable.Constraints.Add(fk);
      }
      if (dataSet.Tables.Contains("ResultRepeats"))
      {
        // This block relies on childTable having been set above, which happens only when Samples
        // and ElementLines are both present.
        AddRelation(dataSet, "ElementLines", "EleID", "ResultRepeats", "EleID", 
                                                      "ElemRep", false);

        dataColParent = childTable.Columns["EleID"];
        dataColChild = dataSet.Tables["ResultRepeats"].Columns["EleID"];
        ForeignKeyConstraint fk = 
                         new ForeignKeyConstraint(dataColParent, dataColChild);
        dataSet.Tables["ResultRepeats"].Constraints.Add(fk);
      }
    }
    private void DeleteRows(DataSet dataSet)
    {
      SampleSelectParam sampleSelectPar = 
                                     (SampleSelectParam)mISetupParams;       
  
      // An empty selection list keeps every row.
      if (sampleSelectPar.SampleIDs.Count > 0)
      {
        int sampleCount = 0; 
        int numSelectedSamples = sampleSelectPar.SampleIDs.Count;
        DataTable samplesTable = dataSet.Tables["Samples"];

        // Equal counts are taken to mean every row is selected, so nothing is removed.
        if (numSelectedSamples != samplesTable.Rows.Count) //delete unselected Rows
        { 
          int ix = samplesTable.Columns.IndexOf("SplID");
          DataRow row;
          // Walks the table and SampleIDs in step, which relies on both being in ascending SplID
          // order; the dialog sorts SampleIDs for this. i advances only on a match, because the
          // loop expects a deleted row to leave the collection. Once the last selected ID has
          // matched, sampleCount stays on it, so every later row is deleted. Example: IDs {2,5}
          // with rows 1,2,3,5,7 keep only rows 2 and 5.
          for (int i = 0; i < samplesTable.Rows.Count; )
          {
            row = samplesTable.Rows[i];
            if ( (int)(sampleSelectPar.SampleIDs[sampleCount]) == 
              (int)(row[ix]) ) // desired row found
            {
              i++;  
              if (sampleCount + 1 < numSelectedSamples)
                sampleCount++;  
            }
            else // delete unselected row and continue
            {
              row.Delete();     
            }
          }
        }
      }
    }
    private void AddData(DataSet dataSet)
    {
      DataTable childTable = null;
      DataRelation childRel = null;
      DataColumn childCol;
      DataRow[] childRow;
      int reqNum = 0;
      int rowCnt = 0;

      if (dataSet.Tables.Contains("Samples") && 
              dataSet.Tables.Contains("ElementLines") &&
              dataSet.Relations.Contains("ElemRep"))
      {
        childTable =  dataSet.Tables["ElementLines"];
        childRel = dataSet.Relations["ElemRep"];
        if (childTable != null && childRel != null)
        {
          // The four columns are always added together, so checking Average alone tells whether an
          // earlier call already added them.
          if (!childTable.Columns.Contains("Average"))
          {
            childCol = new DataColumn("Average", typeof(string));
            childTable.Columns.Add(childCol);
            childCol = new DataColumn("Variance", typeof(string));
            childTable.Columns.Add(childCol);
            childCol = new DataColumn("StdDev", typeof(string));
            childTable.Columns.Add(childCol);
            childCol = new DataColumn("RSD", typeof(string));
            childTable.Columns.Add(childCol);
          }

          int colNdx = dataSet.Tables["ResultRepeats"].Columns.IndexOf("RepNumber");
          int valNdx = dataSet.Tables["ResultRepeats"].Columns.IndexOf("ConcValue");

          int arrCnt;
          double[] arrValues = new double[20];
          StatsCalc statsCalc = new StatsCalc();             
          rowCnt = childTable.Rows.Count;
          for (int i = reqNum; i < rowCnt; i++)
          {
            childRow = childTable.Rows[i].GetChildRows(childRel);
            arrCnt = 0;
            // Only the first 20 repeats of an element line are used; later ones are neither
            // renumbered nor counted.
            for (int j = 0; j < childRow.Length && j < arrValues.Length; j++)
            {
              // RepNumber is rewritten as 1..n in child-row order before the value is parsed. A
              // repeat whose ConcValue fails to convert keeps its number but is left out of the
              // statistics. Example: values 10, "x", 12 give RepNumbers 1,2,3 and a mean of 11
              // over 10 and 12.
              childRow[j][colNdx] = (j + 1).ToString();
              try
              {                      
                arrValues[arrCnt] = System.Convert.ToDouble(childRow[j][valNdx]);
                arrCnt++;
              }
              catch{}                     
            }

            // arrValues is reused across element lines, and only the first arrCnt entries belong
            // to the current line.
            statsCalc.SetData( arrValues, arrCnt );

            childTable.Rows[i]["Average"] = formatVal(statsCalc.Mean, 2);
            childTable.Rows[i]["Variance"] = formatVal(statsCalc.Variance, 2) ;
            childTable.Rows[i]["StdDev"] = formatVal(statsCalc.StdDev, 2);
            childTable.Rows[i]["RSD"] = formatVal(statsCalc.RSD, 2);
          }
        }
      }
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
      SampleSelectParam sampleSelectParam = null;
      try
      {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SampleSelectParamBinder();
        // A cast failure or any other system exception while reading is rethrown as
        // BSTierException with the same message, as is a null result. Callers therefore see one
        // exception type.
        sampleSelectParam = (SampleSelectParam)
                                  formatter.Deserialize(stream);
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
    /// Retrieve session data from Tables in DataSet referenced by mDataSet.
    /// </summary>
    protected override DataSet GetData()
    {
      if (mDataSet != null)
      { 
        try
        {    
          AddRelation(mDataSet);
          // Relations and foreign keys must exist before DeleteRows runs. A ForeignKeyConstraint
          // cascades deletes by default, so removing a Samples row also removes its ElementLines
          // and their ResultRepeats. AddData then computes statistics only for the samples that
          // remain.
          DeleteRows(mDataSet);
          AddData(mDataSet);
        }
        catch (DataTierException ex)
        {
          throw new BSTierException("Failed getting Session Data", ex);
        }       
      }
      return mDataSet;
    }
    /// <summary>
    /// Retrieve all available data from the analyzer file and return
    /// result in mDataSet.
    /// </summary>
    public override DataSet GetBrowserData()
    {  
      // Only Query and Import acquisitions are served; any other type throws.
      if (mAcquisitionType == BSTier.AcquisitionType.Query || 
                                        mAcquisitionType == BSTier.AcquisitionType.Import)
      {
        try
        {
          // Each call starts from a new DataSet and replaces whatever an earlier call left in
          // mDataSet.
          mDataSet = new DataSet();
          mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzerRep();
          mIGetDataAnalyzer.GetSessionData(mDataSet, mISetupParams);
        }
        catch (DataTierException ex)
        {
          throw new BSTierException("Failed getting Session Data", ex);
        }
      }  
      else
        throw new BSTierException(
          "Invalid or unsupported Data acquisition request for current Session");

      return mDataSet;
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
      // The setup parameters, including the selected SampleIDs, are what gets saved with the
      // session.
      return mISetupParams;
    }
   }
}
