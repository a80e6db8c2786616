/*
 * Parses a paint analyzer result file into the Samples and ElementLines tables of a DataSet,
 * reusing tables already present. GetSessionData prepares both tables, opens the file, runs
 * HandleHeader and then HandleData, and closes the file in finally. HandleHeader turns the header
 * columns up to Action Level into sample columns and later names into element names. HandleData
 * splits each data line at that same position into one sample row plus one element row per name.
 */
using System;
using System.Collections;
using Topos.TPDataTier;
using System.Data;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.ToposExceptions;

namespace DraveZo.Data
{
  /// <summary>
  /// Implementation of data providing object for paint analyzer files.
  /// </summary>
  public class XRFAnalyzerPaintFile : FileTxt, IGetData
  {
    private DataTable mSplDataTbl;
    private DataTable mEleDataTbl;
    private MakeDataTbl mDataTblSample;
    private MakeDataTbl mDataTblElem;
    /// <summary>
    /// Zero-based token position of Action Level on the header line; HandleData ends each sample
    /// record at the same position.
    /// </summary>
    private int mFlagTokenCnt;
    /// <summary>
    /// Element names taken from the header after Action Level, in file order; each sample line
    /// yields one ElementLines row per entry.
    /// </summary>
    private ArrayList mEleNameList;

    public XRFAnalyzerPaintFile(string connection) : base(connection)
    {
      mEleNameList = new ArrayList();
    }
    
    #region IGetData Members

    public void GetBrowserData( DataSet dataSet, ISetupParams setupParam )
    {
      
    }

    public void GetSessionData( DataSet dataSet, ISetupParams setupParam )
    {
        if (dataSet.Tables.Contains("Samples"))
          mSplDataTbl = dataSet.Tables["Samples"];
        else
        {
          mSplDataTbl = new DataTable("Samples");
          dataSet.Tables.Add(mSplDataTbl);
        }
        mDataTblSample = new MakeDataTbl( mSplDataTbl );
        // SplID counts up from 1; HandleData copies the newest sample's value into each of its
        // element rows as the link.
        if (!mSplDataTbl.Columns.Contains("SplID"))
        {
          DataColumn autoIncColumn = new DataColumn("SplID",
                        typeof(int));
          autoIncColumn.AutoIncrement = true;
          autoIncColumn.AutoIncrementStep = 1;
          autoIncColumn.AutoIncrementSeed = 1;
          mSplDataTbl.Columns.Add(autoIncColumn);    
        }

        if (dataSet.Tables.Contains("ElementLines"))
          mEleDataTbl = dataSet.Tables["ElementLines"];
        else
        {
          mEleDataTbl = new DataTable("ElementLines");
          dataSet.Tables.Add(mEleDataTbl);
        }
        mDataTblElem = new MakeDataTbl( mEleDataTbl );
        if (!mEleDataTbl.Columns.Contains("EleID"))
        {
          DataColumn autoIncColumn = new DataColumn("EleID",
                        typeof(int));
          autoIncColumn.AutoIncrement = true;
          autoIncColumn.AutoIncrementStep = 1;
          autoIncColumn.AutoIncrementSeed = 1;
          mEleDataTbl.Columns.Add(autoIncColumn);
        }

        // HandleData adds element values in exactly this order: name, raw token, token without a
        // leading '*', the following token, then the sample's SplID.
        mDataTblElem.AddCol("Element", "System.String", true); 
        mDataTblElem.AddCol("Concentration", "System.String", true);
        mDataTblElem.AddCol("ConcValue", "System.String", true);
        mDataTblElem.AddCol("Error", "System.String", true);
        mDataTblElem.AddCol("SplID", "System.Int32", false);
        
        try
        {
          // Open must come before HandleHeader, which stops on the header line so HandleData
          // starts with the line after it.
          base.Open();
  
          HandleHeader( dataSet );               

          HandleData( dataSet );          
        }
      catch (DataTierEndOfFile ex)
      {
        // Every failure, including end of file or end of line while parsing, is rethrown as the
        // same DataTierException with the original as the inner exception.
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

    private void HandleHeader( DataSet dataSet )
    {
      string line;
      string token;
      int cnt = 0;
      bool flgPb = false;
      // Lines before the one whose first token is Index are skipped; if no such line exists, no
      // columns or element names are added.
      while( ! base.IsEndOfFile )
      {       
        line = base.GetLine();  
        if (line != null && line != "")
        {   
          base.Tokenize( "[,]" );
          token = base.GetToken();
          if (token == "Index")
          {
              while (! base.IsEndOfFile && ! base.IsEndOfLine)
              {
                if (token != null && token != "")
                {
                  if (!flgPb)
                  {
                    // Every token up to and including Action Level becomes a sample column, Index
                    // included; only Time is typed as DateTime.
                    if (token == "Time")
                      mDataTblSample.AddCol(token, "System.DateTime", true);
                    else
                      mDataTblSample.AddCol(token, "System.String", true);
                    if (token == "Action Level") 
                    {
                      flgPb = true;
                      // Example: the header Index,Time,Action Level,A,B gives sample columns
                      // Index, Time and Action Level, mFlagTokenCnt 2, and element names [A], with
                      // B skipped.
                      mFlagTokenCnt = cnt;
                    }
                  }
                  else
                  {
                    mEleNameList.Add( token );
                    // The token after each element name is skipped, so names come from alternating
                    // tokens.
                    base.SkipToken(1);
                  }
                }
                token = base.GetToken();
                cnt++;
              }
              return;
            }

        }
      }
    }
        
    private void HandleData( DataSet dataSet )
    {
      string line;
      string token;
      bool flgPb = false;
      int elemCnt = 0;
      int eleCnt = mEleNameList.Count;
      int splIDValue = 0;

      line = base.GetLine();   
      while( ! base.IsEndOfFile )
      {      
        if (line != null && line != "")
        {
          base.Tokenize( "[,]" );
          token = base.GetToken();
          mDataTblSample.NewRecord();
          flgPb = false;
          elemCnt = 0;
          // Counts tokens on this line so the sample part ends at mFlagTokenCnt, the position
          // Action Level had on the header.
          int flgTokenCntFinal = 0;

          while( ! base.IsEndOfFile && ! base.IsEndOfLine )
          {
            if (!flgPb)
            {
              mDataTblSample.AddData(token);
              if (flgTokenCntFinal == mFlagTokenCnt)
              {
                flgPb = true;
                mDataTblSample.NewRecordEnd();
                int sCnt = mSplDataTbl.Rows.Count;
                if (sCnt > 0)
                  splIDValue = (int)mSplDataTbl.Rows[sCnt - 1]["SplID"];
              }
            }
            else
            {
              if (elemCnt < eleCnt)
              {
			          mDataTblElem.NewRecord();
                mDataTblElem.AddData(mEleNameList[elemCnt].ToString());
                if (token != null)
                {
                  mDataTblElem.AddData(token);
                  
                  // A leading '*' stays in Concentration but is removed for ConcValue.
                  if (token.Length > 0 && token[0] == '*')                  
                    mDataTblElem.AddData(token.Remove(0, 1));                  
                  else
                    mDataTblElem.AddData(token);
                  
                } 
                else 
                  throw new DataTierException("Element Line is null");
                
                // Each element uses two tokens: its value and this following one, which goes into
                // Error; the GetToken below then moves on to the next element's value.
                token = base.GetToken();
                if (token != null)
                  mDataTblElem.AddData(token);
                
                mDataTblElem.AddData(splIDValue.ToString());
                
                mDataTblElem.NewRecordEnd();
            	  elemCnt++; 	
              }
			        
            }
            token = base.GetToken();
            flgTokenCntFinal++;
						
          }
				
        }
        line = base.GetLine();                
       }
     }
    #endregion
  }
}
