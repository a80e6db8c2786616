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
	/// Summary description for XRFAnalyzerRepeatsFile.
	/// </summary>
	public class XRFAnalyzerRepeatsFile : 
		FileTxt, 
		IGetData
	{
		// members
		private DataTable mSplDataTbl;
		private DataTable mEleDataTbl;
		private DataTable mRepDataTbl;
		private MakeDataTbl mDataTblSample;
		private MakeDataTbl mDataTblElem;
		private MakeDataTbl mDataTblRepeats;
		private int mFlagTokenCnt;
		private int mSamplesTokenCnt;
		private ArrayList mEleNameList;
	
		//		// Constructor
		public XRFAnalyzerRepeatsFile( 
			string connection ) : 
			base( connection )
		{
			mEleNameList = new ArrayList();
		}

		// IGetData
		public void GetBrowserData( 
			DataSet dataSet,
			ISetupParams setupParam )
		{
			return;
		}
		
		// IGetData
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
			mDataTblElem.AddCol("Element", "System.String", true);
			mDataTblElem.AddCol("SplID","System.Int32",false);
			
			// Create elements lines table for repeats
			// RepID - autoid, int
			// RepNumber - int
			// Concentration, ConcValue, Error - string
			// EleID - linked to element table - int
			if ( dataSet.Tables.Contains("ResultRepeats") )
			{	
				mRepDataTbl = dataSet.Tables["ResultRepeats"];
			}
			else
			{
				mRepDataTbl = new DataTable("ResultRepeats");
				dataSet.Tables.Add( mRepDataTbl );
			}	
			mDataTblRepeats = new MakeDataTbl( mRepDataTbl );
			if ((!mRepDataTbl.Columns.Contains("RepID")))
			{
				// Add Auto Increment RepID
				DataColumn eleID = 
					new DataColumn( "RepID", typeof( System.Int32 ) );
				eleID.AutoIncrement = true;
				eleID.AutoIncrementStep = 1;
				eleID.AutoIncrementSeed = 1;
				mRepDataTbl.Columns.Add( eleID );
			}

			if ((!mRepDataTbl.Columns.Contains("RepNumber")))
			{
				// Add RepNumber
				DataColumn eleID = 
					new DataColumn( "RepNumber", typeof( System.Int32 ) );
				mRepDataTbl.Columns.Add( eleID );
			}

			mDataTblRepeats.AddCol("Concentration", "System.String", true);
			mDataTblRepeats.AddCol("ConcValue", "System.String", true);
			mDataTblRepeats.AddCol("Error", "System.String", true);
			// Column order matches the AddData calls in HandleData: raw text, value, error, EleID.
			mDataTblRepeats.AddCol("EleID","System.Int32",false);
				
				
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
		/// The header is the first line whose first token is exactly "Reading No". Every line
		/// before it is skipped.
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
					if ( cData == "Reading No")
					{
						while ( !base.IsEndOfFile && 
							!base.IsEndOfLine ) 
						{
							// Only null and single-space tokens are skipped here. Empty tokens
							// still become columns.
							if ((cData != null) && (cData != " "))
							{
								// Get Sample Columns of the result files
								if (!foundElements)
								{
									if (cData == "Time")
									{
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
										mFlagTokenCnt = tokCount;
									}
									else if (cData == "SAMPLE") 
									{
										// If there is no "SAMPLE" column this stays 0, so the
										// first field is used as the sample name.
										mSamplesTokenCnt = tokCount;
									}
								
								}
									// Get Element Peak Column Names
								else
								{ 
									mEleNameList.Add(cData);
									this.SkipToken(1);	// Skip 1 Token after each Element for the next header row 
								}
							}
							// Move to the next item
							cData = this.GetToken(); 
							tokCount++;
						}
						break;
					}
				}	
			}
		}

		/// <summary>
		/// Consecutive lines with the same sample name are repeats of one sample. The first line
		/// adds a Samples row and one ElementLines row per element. Every line, first or repeat,
		/// adds one ResultRepeats row per element. Only the previous line is compared, so A, B, A
		/// gives two Samples rows for A.
		/// </summary>
		private void HandleData(DataSet dataSet)
		{
			// Parse the file 

			// Get ready to retrieve header information 
			string line;
			string cData;
			string curSampleName  = "";
			string curEleName  = "";
			bool curSampleTokenFound;
			bool curEleTokenFound;
			bool curElementRepeated;
			int numEles = mEleNameList.Count;
			int curSplID = 0;
			int curEleID = 0;

			// GetDataLines
			// Repeat
			// Get Single Sample 
			// match/compare SampleName 

			line = GetLine();
                          
			while ( !IsEndOfFile )
			{
				if ((line != null)&&(line != ""))
				{

					// check for repeat lines
					curSampleTokenFound = true;
					curEleTokenFound  = true;
					curElementRepeated = true;
			
					// check after each flags token is found by sampleTokenFound
					int curEle = 0;

					// Tokenize line and get first token;
					Tokenize( "[,]" );
					cData = this.GetToken(); 

					// spiltting line into tokens
					string sampleName = GetTokenAt(line, "[,]", mSamplesTokenCnt);
					if ( sampleName != null)
					{
						if (curSampleName != sampleName)
						{						
							curSampleName = sampleName;											
							
							// Handle Samples; when Repeated Line is not Found
							// Add new Sample Row - for when Repeated line
							// is not found
							mDataTblSample.NewRecord();
						}	

						else
						{
							// Repeat line: no Samples or ElementLines rows are added. The sample
							// fields are skipped, and cData must then hold the first element
							// value, because the loop below goes straight to the element branch.
							curSampleTokenFound = false;
							curEleTokenFound  = false;
							// goto flags radio token position of line						
							this.SkipToken(mFlagTokenCnt);
							
					// Get value of Flag token
							cData = this.GetToken(); 
						}	
					}


					// Parse and add lines that contain actual data
					int tCnt = 0;
					while ( !base.IsEndOfFile && 
						!base.IsEndOfLine ) 
					{
						// Handle until Flags Token Found
						if (curSampleTokenFound)
						{
							mDataTblSample.AddData(cData);
							if (tCnt == mFlagTokenCnt)
							{
								curSampleTokenFound = false;
								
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
						else if (curEle < numEles)
						{
							curEleName = mEleNameList[curEle].ToString();
							// Each element uses two tokens, value then error.
							curEle++;
							if (curEleTokenFound)
							{
								// Fill Elements only when 1st element read
								mDataTblElem.NewRecord();
								mDataTblElem.AddData(curEleName);
						
								// Add SplID foreign key
								mDataTblElem.AddData(curSplID.ToString());
								mDataTblElem.NewRecordEnd();

								// Get the added EleID to be inserted in 
								// Element Reapeats table as a foreign key,
								// so as to deal with repeats
								int curEleRow = 
									mEleDataTbl.Rows.Count;

								// get added EleID 
								if (curEleRow>0) 
									curEleID =
										(int)mEleDataTbl.Rows[curEleRow-1]["EleID"];
							}
							else
							{
								// Get EleID by Searching it in the Element Table
								// Get EleID info between tables
								string strSrch = 
									string.Format( "(SplID = '{0}') AND (Element = '{1}')", 
									curSplID, curEleName.Replace("'", "''"));
								DataRow[] drs = mEleDataTbl.Select(strSrch);
								{
									// If no row matches, curEleID keeps its previous value.
									if (drs != null && drs.Length > 0)
									{
										curEleID =
											(int)drs[0]["EleID"];										
									}
								}							
							}							
	
							// Wild wildcard processing
							
							if (cData != null && curElementRepeated != false)
							{
								mDataTblRepeats.NewRecord();
								mDataTblRepeats.AddData(cData);
											
								// ConcValue drops a leading '*' and otherwise copies the token
								// unchanged. No numeric check is made here.
								if (cData.Length > 0 && cData[0] == '*')
								{
									mDataTblRepeats.AddData(cData.Remove(0,1));
								}
								else 
								{
									mDataTblRepeats.AddData(cData);
								}									
							}
							else
							{
								// Only a null value token reaches this throw.
								throw new DataTierException("Element Line is null");
							}
						

							// Add rest of element lines
							cData = base.GetToken();
							if (cData != null)
							{
								mDataTblRepeats.AddData(cData);
							}
	
							// Add EleID foreign key
							mDataTblRepeats.AddData(curEleID.ToString());

			
							mDataTblRepeats.NewRecordEnd();
																		
						}	// end of Element Lines Handling
	
	
					// End of everything for each line by one token
					cData = this.GetToken(); 
					tCnt++;
					}
				}
			
			line = GetLine();
			
						

			} //end of while
		}


	
		

		// token at specific location
		private string GetTokenAt(string line, string delimiters, int location)
		{
			string[] tokens;
			string RetToken = null;
			int totalTokens = 0;
			if (line.Length > 0)
			{
				System.Text.RegularExpressions.Regex r = 
					new System.Text.RegularExpressions.Regex(delimiters);
				tokens = r.Split(line);
				totalTokens = tokens.GetLength(0);
				if (totalTokens > location)
				{
					RetToken = tokens[location];
				}
			}
			return RetToken;
		}
	}
}
