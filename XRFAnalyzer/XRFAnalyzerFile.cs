using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;


using Sherpa.DataTierInterface; //Direct Dependencies
using Sherpa.BSTierInterface;
using Topos.TPDataTier;
using Topos.Utility;
using Topos.ToposExceptions;
using Topos.DatabaseTypes;

namespace DraveZo.Data
{
	/// <summary>
	/// Summary description for XRFAnalyzerFile.
	/// </summary>
	public class XRFAnalyzerFile : FileTxt, IGetData
	{
		// members
		private DataTable mSplDataTbl;
		private DataTable mEleDataTbl;
		private MakeDataTbl mDataTblSample;
		private MakeDataTbl mDataTblElem;
		private int mFlagTokenCnt;
		private ArrayList mEleNameList;

		//		// Constructor
		public XRFAnalyzerFile( 
			string connection ) : 
			base( connection )
		{
			mEleNameList = new ArrayList(); 
			
		}

		public string SetFilename
		{ 
			set
			{
				base.Connection = value;
			}
		}


		// IGetData
		public void GetBrowserData( 
			DataSet dataSet,
			ISetupParams setupParam )
		{
			return;
		}

		/// <summary>
		/// Existing "Samples" and "ElementLines" tables are reused, so a second call with the same
		/// DataSet appends rows. Element rows point to their sample through SplID.
		/// </summary>
		public void GetSessionData( 
			DataSet dataSet, ISetupParams setupParam )
		{
			// Get Samples Table - so it goes into relation with ROIs
			// to Samples
			if ( dataSet.Tables.Contains("Samples") )
			{	
				mSplDataTbl = dataSet.Tables["Samples"];
			}
			else
			{
				mSplDataTbl = new DataTable("Samples");
				dataSet.Tables.Add( mSplDataTbl );
			}			
			mDataTblSample = new MakeDataTbl( mSplDataTbl );
			if ((!mSplDataTbl.Columns.Contains("SplID")))
			{
				// Add Auto Increment SampleID
				DataColumn splID = 
					new DataColumn( "SplID", typeof( System.Int32 ) );
				// The first sample row gets SplID 1, the next 2, and so on.
				splID.AutoIncrement = true;
				splID.AutoIncrementStep = 1;
				splID.AutoIncrementSeed = 1;
				mSplDataTbl.Columns.Add( splID );
			}
			
			// Create elements lines table
			// SplID will act as a foreign key to link between files
			if ( dataSet.Tables.Contains("ElementLines") )
			{	
				mEleDataTbl = dataSet.Tables["ElementLines"];
			}
			else
			{
				mEleDataTbl = new DataTable("ElementLines");
				dataSet.Tables.Add( mEleDataTbl );
			}	
			mDataTblElem = new MakeDataTbl( mEleDataTbl );
			if ((!mEleDataTbl.Columns.Contains("EleID")))
			{
				// Add Auto Increment EleID
				DataColumn eleID = 
					new DataColumn( "EleID", typeof( System.Int32 ) );
				eleID.AutoIncrement = true;
				eleID.AutoIncrementStep = 1;
				eleID.AutoIncrementSeed = 1;
				mEleDataTbl.Columns.Add( eleID );
			}
			// This column order matches the order of AddData calls in HandleData: name, raw text,
			// numeric value, error, SplID.
			mDataTblElem.AddCol("Element", "System.String", true);
			mDataTblElem.AddCol("Concentration", "System.String", true);
			mDataTblElem.AddCol("ConcValue", "System.Double", true);
			mDataTblElem.AddCol("Error", "System.String", true);
			mDataTblElem.AddCol("SplID","System.Int32",false);
			
				
				
			// Any failure, including unknown exceptions, is rethrown as a DataTierException with
			// the same message. Close runs in every case.
			try 
			{ 
				Open(); 
				HandleHeader( dataSet);
				HandleData( dataSet);
			}
			catch ( DataTierEndOfFile endOfFileErr )
			{ 
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", endOfFileErr);
			}
			catch ( DataTierEndOfLine endOfLineErr )
			{ 
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", endOfLineErr);
			}
			catch ( DataTierException pFailed )
			{
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", pFailed);
			}
			catch ( Exception errUnknown )
			{ 
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", errUnknown);
			}
			finally
			{ 
				Close(); 
			}
		}

		/// <summary>
		/// Reads only the first line whose first token is not a single space. Blank lines are
		/// skipped.
		/// </summary>
		private void HandleHeader(DataSet dataSet)
		{
			// Parse the Header
			// Retrieve Header information 
			string line;
			string cData;
			int tokCount = 0;
			bool foundElements = false;
                           
			while ( !IsEndOfFile )
			{
				line = GetLine();
				if ((line != null)&&(line != ""))
				{
					Tokenize( "[,]" );
					cData = this.GetToken();
					if ( cData != " ")
					{
						while ( !base.IsEndOfFile && 
							!base.IsEndOfLine ) 
						{
							if ((cData != null) && (cData != " ") &&(cData != ""))
							{
								if (!foundElements)
								{
									if (cData == "Time")
									{
										// Columns up to and including "Flags" become sample
										// columns; only "Time" is typed DateTime. Later tokens are
										// element names, and each one is followed by one token
										// that is skipped.
										mDataTblSample.AddCol( cData, "System.DateTime", true );	//all results except ltd datetime
									}
									else
									{
										mDataTblSample.AddCol(cData, "System.String", true); // all results except ltd datetime

									}

									// Peak elements start after the FLAGS column
									if ( cData == "Flags" )
									{
										foundElements = true;
										// Index of "Flags" among the header tokens. For "Reading
										// No,Time,Flags,Fe,Fe Err" it is 2, and the element list
										// is Fe.
										mFlagTokenCnt = tokCount;
									}
									
								}
								else
								{ 
									mEleNameList.Add(cData);
									base.SkipToken(1);	// Skip 1 Token after each Element for the next header row 
								}
							}
							// Move to the next item
							cData = this.GetToken(); 
							tokCount++;
						}
						// Only one header line is parsed.
						break;
					}
				}	
			}
		}

		/// <summary>
		/// On each data line, tokens 0 to mFlagTokenCnt fill one Samples row. Each later pair of
		/// value and error makes one ElementLines row, up to the number of element names. Extra
		/// tokens are ignored.
		/// </summary>
		private void HandleData(DataSet dataSet)
		{
			string line;
			string cData;
			bool curSampleTokenFound  = false;
			int numEles = mEleNameList.Count;
			// Stays 0 until the first sample row has been ended.
			int curSplID = 0;

			// GetDataLines
			line = GetLine();
                          
			while ( !IsEndOfFile )
			{ 
				if ((line != null)&&(line != ""))
				{
			
					// Tokenize line and get first token;
					Tokenize( "[,]" );
					cData = this.GetToken(); 
					// Handle Samples
					mDataTblSample.NewRecord();

					// check after each flags token is found by sampleTokenFound
					curSampleTokenFound  = false;
					int curEle = 0;

					// Parse and add lines that contain actual data
					int tCnt = 0;
					while ( !base.IsEndOfFile && 
							!base.IsEndOfLine ) 
					{
						// Handle until Flags Token Found
						if (!curSampleTokenFound)
						{
							mDataTblSample.AddData(cData);
							if (tCnt == mFlagTokenCnt)
							{
								curSampleTokenFound = true;
								
								// Add new ESample ID Row
								mDataTblSample.NewRecordEnd();									

								// Get Sample ID
								int curSplRow = 
									mSplDataTbl.Rows.Count;

								// get added sampleID for referring its foreign key and for Ele Table adding
								if (curSplRow>0) 
									curSplID = (int)mSplDataTbl.Rows[curSplRow-1]["SplID"];
	
								// handle element  lines
							}
						}
						else 
						{
							if (curEle < numEles)
							{
								mDataTblElem.NewRecord();
								mDataTblElem.AddData(mEleNameList[curEle].ToString());
								
								// Wild wildcard processing
													
								if (cData != null)
								{
									// The raw token is kept as Concentration. ConcValue gets a
									// number: "12.5" stays 12.5, "*12.5" becomes 12.5, anything
									// else becomes DBNull.
									mDataTblElem.AddData(cData);

									if (Topos.Utility.Utils.IsNumeric(cData))
									{
										mDataTblElem.AddData(cData);
									}
									else if (cData.Length > 0 && cData[0] == '*')
									{
											mDataTblElem.AddData(cData.Remove(0,1));
									}
									else 
									{
										mDataTblElem.AddData(System.DBNull.Value);
									}									
								}
								else
								{
									// A null token aborts the whole parse. GetSessionData wraps
									// this in DataTierException.
									throw new DataTierException("Element Line is null");
								}
								
						
								// Add rest of element lines
								cData = base.GetToken();
								// The token after the value is the error. If it is null, no error
								// is added before SplID.
								if (cData != null)
								{
									mDataTblElem.AddData(cData);
								}
	
								// Add SplID foreign key
								mDataTblElem.AddData(curSplID.ToString());
								mDataTblElem.NewRecordEnd();

								curEle++;
							}
						}	
	
					// End of everything for each line by one token
					cData = this.GetToken(); 
					tCnt++;
					}
				}
			
				// The next line is read at the bottom, so blank lines are skipped without adding
				// rows.
				line = GetLine();

				} //end of while
		}
	}
}
