/*
 * Reads a flat paint analyzer file into a new Samples table keyed by an auto-increment SplID. The
 * first line supplies the column names and each following line supplies one sample row, both
 * limited to 27 tokens. The file is closed in finally, and any failure is rethrown as a
 * DataTierException with the original as the inner exception.
 */
using System;
using System.Data;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.ToposExceptions;
using Topos.TPDataTier;

namespace DraveZo.Data
{
  /// <summary>
  /// Implementation of data providing object for flat paint analyzer files.
  /// </summary>
  public class XRFAnalyzerPaintFlatFile : FileTxt, IGetData
  {
    public XRFAnalyzerPaintFlatFile(string connection): base(connection)
    {
    }
		
    #region IGetData Members

    public void GetBrowserData(DataSet dataSet, ISetupParams setupParam)
    {      
    }

    public void GetSessionData(DataSet dataSet, ISetupParams setupParam)
    {      
      try
      {
        base.Open();

        DataTable splDataTbl = new DataTable("Samples");
        // A new Samples table is always added; if the DataSet already holds one, Add throws
        // DuplicateNameException, which ends up wrapped as a DataTierException.
        dataSet.Tables.Add(splDataTbl);
        MakeDataTbl dataTblSample = new MakeDataTbl(splDataTbl);
        // The table was just created, so SplID is always added here as the first column, ahead of
        // the header columns, with values 1, 2, 3 and so on.
        if (!splDataTbl.Columns.Contains("SplID"))
        {
          DataColumn autoIncColumn = new DataColumn("SplID",
                                                    typeof(int));
          autoIncColumn.AutoIncrement = true;
          autoIncColumn.AutoIncrementStep = 1;
          autoIncColumn.AutoIncrementSeed = 1;
          splDataTbl.Columns.Add(autoIncColumn);					
        }

        string token;
        base.GetLine();								
        base.Tokenize("[,]");
        // Header tokens past the 27th do not become columns.
        for (int i = 0;! base.IsEndOfLine && i < 27; i++)				
        {
          token = base.GetToken();
          dataTblSample.AddCol(token, "System.String", true);
        }		
         
        base.GetLine();								
        while (! base.IsEndOfFile)
        {
          base.Tokenize("[,]");
          dataTblSample.NewRecord();
          // Values past the 27th on a data line are not stored.
          for (int i = 0;! base.IsEndOfLine && i < 27; i++)				
          {		
            token = base.GetToken();
            dataTblSample.AddData(token);
          }		
          dataTblSample.NewRecordEnd();
          base.GetLine();								
        }       
      }
      catch (DataTierEndOfFile ex)
      {
        throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", ex);
      }
      catch (DataTierEndOfLine ex)
      {
        throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", ex);
      }
      catch (DataTierException ex)
      {
        throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", ex);
      }
      catch (Exception ex)
      {
        throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", ex);
      }
      finally
      {
        base.Close();
      }

    }

    #endregion
  }
}
