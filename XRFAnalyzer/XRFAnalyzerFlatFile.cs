using System;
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
	/// Summary description for XRFAnalyzerFlatFile.
	/// </summary>
	public class XRFAnalyzerFlatFile : FileTxt, IGetData
	{
		//		// Constructor
		public XRFAnalyzerFlatFile( 
			string connection ) : 
			base( connection )
		{}

		// IGetData
		public void GetBrowserData( 
			DataSet dataSet,
			ISetupParams setupParam )
		{
			return;
		}

		/// <summary>
		/// Always adds a new "XRF Analyzer" table. If the DataSet already has one, Add throws
		/// DuplicateNameException, which is wrapped below.
		/// </summary>
		public void GetSessionData( 
			DataSet dataSet, ISetupParams setupParam )
		{
			// Every failure is rethrown as a DataTierException. Close runs in every case.
			try 
			{ 
				string cData;
				Open(); 

				DataTable tbl = new DataTable( "XRF Analyzer" );
				dataSet.Tables.Add( tbl );
				MakeDataTbl setAnalysis = new MakeDataTbl( tbl );

				// Retrieve column names 
				GetLine();
				Tokenize( "[,]" );

				// STEP 1 of this simple minded parsing algorithm!!!!
				//      Make numeric tables based on the header information and 
				//      make sure that DataTable Column matches the DataBase Def.
				for ( int iCol = 0; !IsEndOfLine && iCol < 57; iCol++ )
				{
					cData = this.GetToken(); 
					setAnalysis.AddCol( cData, "System.String", true );
				} // End of WHILE Parsing of Columns

				// STEP 2 - Load Actual Data Table;
				GetLine();
				while ( !IsEndOfFile )
				{ 
					Tokenize( "[,]" );
					setAnalysis.NewRecord();

					// Fill all columns
					for ( int iCol = 0; 
						!IsEndOfLine && iCol < 57; iCol++ )
					{
						cData = this.GetToken(); 
						setAnalysis.AddData( cData );
					}
					setAnalysis.NewRecordEnd();
					GetLine();
				}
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
	}
}
