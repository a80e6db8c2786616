/*
 * Builds the session data for repeat measurements from a file provider and adds per-element
 * statistics computed over each element line's repeat results. EstablishProvider must run first,
 * since ProviderRef, GetData and TestConnection all use the provider it creates. GetData either
 * starts a fresh DataSet or extends the session's existing one, lets the provider fill it, links
 * Samples to ElementLines and ElementLines to ResultRepeats, then uses StatsCalc to write Average,
 * Variance, StdDev and RSD text columns on each element line. StatsCalc is a small helper that
 * derives the mean, sample variance, standard deviation and relative standard deviation from the
 * first n values of an array.
 */
using System;
using Sherpa.SherpaBSTier;
using Topos.TPDataTier;
using Topos.TPDBConnection;
using Sherpa.BSTierInterface;
using Topos.DatabaseTypes;
using System.Data;
using System.IO;
using Topos.ToposExceptions;
using System.Windows.Forms;
using Topos.Utility;
using Sherpa.DataTierInterface;



namespace DraveZo.Data
{
	/// <summary>
	/// This is a base object for a session.  It is directly derived from
	/// the Sherpa.SherpaBSTier.BSTier class.
    /// 
    /// </summary>
    /// 
    /// 
    public class BSTXRFAnalyzerRep : BSTier
    {
        #region data members
        /// <summary>
        /// Created by EstablishProvider and null until then.
        /// </summary>
        private ProviderSellelorFile mTxtFileProvider;
        /// <summary>
        /// Fetched again from the provider on every GetData call, so each acquisition uses a fresh
        /// data getter.
        /// </summary>
        private IGetData mIGetDataAnalyzer;
        /// <summary>
        /// Only ever assigned null in this class; it is passed to the provider in GetData and
        /// returned by GetDepSessionObject.
        /// </summary>
        private ISetupParams mISetupParams;

        #endregion

        #region constructors
        public BSTXRFAnalyzerRep()
        {
            //look at mWhat in SherpaBSTier.Bstier.cs for explanation
            //of the four values.  I think usually you want the first 2 true
            // and last two false;  This determines how the semantics of 
            //the session Sdk calls.
            mRequeryEnable = true;
            mAppendEnable = true;
        }

        #endregion

        #region properties
        /// <summary>
        /// Hands the base class the file provider, so it is null before EstablishProvider runs.
        /// </summary>
        protected override Topos.TPDataTier.Provider ProviderRef
        {
            get { return mTxtFileProvider;}
        }

        #endregion

        #region methods
        //returns string of a double
        private string formatVal(double val, int numdecs)
        {
            // Exact zero is written as a plain "0" instead of going through Utils.FormatDouble;
            // every other value is formatted to numdecs decimals.
            if (val == 0)
                return "0";
           
           return Utils.FormatDouble(val, numdecs);        
        }

        protected override void EstablishDataTiers()
        {
			
        }



        protected override void EstablishDepSessionObjects()
        {

        }



        protected override ISetupParams EstablishSetupParams()
        {
            //This instance of setup params is not used,
            //we will get it in later method

            mISetupParams = null;
            return mISetupParams;

        }


        /// <summary>
        /// The stream overload also yields null, and the stream is not read here.
        /// </summary>
        protected override ISetupParams EstablishSetupParams(Stream stream)
        {
            mISetupParams = null;
            return mISetupParams;
        }

        protected override DataSet GetData()
        {
            DataSet dataSet;
            DataTable dt=null;
            DataRelation relRep=null;
            DataColumn col;

            DataRow[] rows;

            int rowStartIdx=0, maxRow=0;

            // Initial and Requery start from an empty DataSet, so statistics are computed for
            // every element line the provider returns.
            if (mAcquisitionType == AcquisitionType.Initial || mAcquisitionType == AcquisitionType.Requery)
            {
                dataSet = new DataSet();

                mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzerRep();

            }
            else if (mAcquisitionType == AcquisitionType.Append || mAcquisitionType == AcquisitionType.Refresh)
            {
                // Append and Refresh extend the session's existing DataSet; without one there is
                // nothing to extend, so the request is rejected.
                if (mDataSet != null)
                {
                    dataSet = mDataSet;

                    mIGetDataAnalyzer = mTxtFileProvider.GetXRFAnalyzerRep();

                    // rowStartIdx is taken from the EleID value of the last existing element line,
                    // so the statistics loop starts there instead of at row 0; with no rows it
                    // stays 0.
                    if (dataSet.Tables.Contains("ElementLines"))
                    {
                        dt = dataSet.Tables["ElementLines"];
                        if (dt.Columns.Contains("EleID"))
                        {
                            maxRow = dt.Rows.Count;
                            if (maxRow > 0)
                                rowStartIdx = (int)dt.Rows[maxRow - 1]["EleID"];
                        }
                    }
                }
                else
                {
                    throw new Topos.ToposExceptions.BSTierException("Invalid or unsupported Data acquisition request for current Session");
                }
            }
            else
            {
                throw new Topos.ToposExceptions.BSTierException("Invalid or unsupported Data acquisition request for current Session");
            }
            try
            {
                // The provider adds or appends its tables into dataSet; a DataTierException from
                // here or from the statistics code is rewrapped below, while other exceptions pass
                // through unchanged.
                mIGetDataAnalyzer.GetSessionData(dataSet, mISetupParams);

                // some onetime stuff
                if (dataSet.Tables.Contains("Samples") && dataSet.Tables.Contains("ElementLines"))
                {
                    // maxRow is recounted after the fetch so that the loop below reaches the newly
                    // added element lines.
                    dt = dataSet.Tables["ElementLines"];
                    maxRow = dt.Rows.Count;

                    // Links each sample to its element lines by SplID; the relation is only built
                    // when both tables exist.
                    AddRelation(dataSet, "Samples", "SplID", "ElementLines", "SplID", "SamplesElementLines", false);
                }

                //get data for repeats average/variance etc.

                if (dataSet.Tables.Contains("ResultRepeats"))
                {
                    // Links each element line to its repeat results by EleID; without
                    // ResultRepeats relRep stays null and the statistics step is skipped.
                    AddRelation(dataSet, "ElementLines", "EleID", "ResultRepeats", "EleID", "ElemRep", false);
                    relRep = dataSet.Relations["ElemRep"];
                }

                // time to calculate average/variance
                if (dt != null && relRep != null)
                {
                    // The four result columns are added only once; on Append or Refresh they
                    // already exist, and the check on Average alone guards all four.
                    if (!dt.Columns.Contains("Average"))
                    {
                        col = new DataColumn("Average", typeof(string));
                        dt.Columns.Add(col);

                        col = new DataColumn("Variance", typeof(string));
                        dt.Columns.Add(col);

                        col = new DataColumn("StdDev", typeof(string));
                        dt.Columns.Add(col);

                        col = new DataColumn("RSD", typeof(string));
                        dt.Columns.Add(col);
                    }

                    int repIdx = dataSet.Tables["ResultRepeats"].Columns.IndexOf("RepNumber");
                    int concIdx = dataSet.Tables["ResultRepeats"].Columns.IndexOf("ConcValue");
                    int repLen;
                    StatsCalc statsCalc = new StatsCalc();
                    // Reused buffer: each element line's repeats overwrite it from index 0, and
                    // only the first repLen entries are passed to StatsCalc.
                    double[] data = new double[20];

                    for (int i = rowStartIdx; i < maxRow; i++)
                    {
                        rows = dt.Rows[i].GetChildRows(relRep);
                        repLen = 0;
                       
                        for (int j = 0; j < rows.Length; j++)
                        {
                            // Renumbers the repeats 1, 2, 3 and so on in the order GetChildRows
                            // returns them, replacing whatever RepNumber the provider supplied.
                            rows[j][repIdx] = (j + 1).ToString();

                            // A concentration that fails to convert is left out without advancing
                            // repLen, so it neither counts toward N nor leaves a gap in the
                            // buffer.
                            try
                            {
                                data[repLen] = Convert.ToDouble(rows[j][concIdx]);
                                repLen++;
                            }
                            catch
                            {
                            }
                        }

                        // With repLen 0, StatsCalc leaves all four results at 0, which formatVal
                        // writes as "0".
                        statsCalc.SetData(data, repLen);

                        // Each statistic is stored as text with 2 decimals; for example, repeats
                        // 2, 4 and 6 give Average 4, Variance 4, StdDev 2 and RSD 50.
                        dt.Rows[i]["Average"] = formatVal(statsCalc.Mean, 2);
                        dt.Rows[i]["Variance"] = formatVal(statsCalc.Variance, 2);
                        dt.Rows[i]["StdDev"] = formatVal(statsCalc.StdDev, 2);
                        dt.Rows[i]["RSD"] = formatVal(statsCalc.RSD, 2);
                    }

                }
            }
            catch (DataTierException err)
            {
                throw new Topos.ToposExceptions.BSTierException("Failed getting Session Data", err);
            }

            return dataSet;
        }

        /// <summary>
        /// dbCon is ignored; the data comes from a file provider, matching the single File entry
        /// that GetProviderList reports.
        /// </summary>
        public override void EstablishProvider(DBConnection dbCon)
        {

            mTxtFileProvider = new ProviderSellelorFile();
            if (mTxtFileProvider == null)
            {
                throw new Topos.ToposExceptions.BSTierException("Failed to get a valid file provider");
            }

        }


        public override DataSet GetBrowserData()
        {
            return null;
        }



        public override ProviderType[] GetProviderList()
        {
            ProviderType[] provider = new ProviderType[1];
            provider[0] = ProviderType.File;
            return provider;
        }


        public override bool HasAddinConnectionHandler()
        {
            return false;
        }

        public override void TestConnection()
        {
            IGenPurpose iGenPurpose = mTxtFileProvider.GetGenPurpose();
            try
            {
                iGenPurpose.TestConnection();

            }
            catch (DataTierException dtErr)
            {
                // Only the message of the DataTierException is kept; the inner exception is not
                // attached to the BSTierException.
                throw new Topos.ToposExceptions.BSTierException(dtErr.Message);
            }
            return;
        }

        public override object GetDepSessionObject()
        {
            return mISetupParams;
        }
        #endregion
    }



    
#region StatsCalc Class
/// <summary>
/// Results are computed eagerly inside SetData, so the properties are plain reads that change only
/// on the next SetData call.
/// </summary>
public class StatsCalc
{
    //
    // Constructors
    //

    public StatsCalc(double[] data, int datalen)
    {
        SetData(data, datalen);
    }

    public StatsCalc()
    { }



    //
    // Public Properties
    //
    public double[] Data
    {
        // Returns the array reference given to SetData, which may hold more entries than the
        // length actually used.
        get { return mData; }
    }

    public double Mean
    {
        get { return mMean; }
    }

    public double Variance
    {
        get { return mVariance; }
    }

    public double StdDev
    {
        get { return mStdDev; }
    }
    public double RSD
    {
        get { return mRSD; }
    }
    //
    //Private Methods
    //
    private void Calculate()
    {
        // All results are reset first, so a null array or a zero length leaves every result at 0.
        mMean = 0;
        mVariance = 0;
        mStdDev = 0;
        mRSD = 0;

	    if (mData==null)
        {
            return;
        }

	    if (mData.Length==0 || mDataLen==0)
        {
			return;
        }

	    try 
        {
            double N = mDataLen;
            double sumy = 0;
            double sumy2 = 0;
            // A single pass collects the sum and the sum of squares of the first mDataLen values.
            for (int i = 0; i < N; i++)
            {
                sumy += (mData[i]);
                sumy2 += (mData[i]*mData[i]);
            }
            // With one value the mean is that value and the spread results stay 0, since N-1 would
            // be zero.
            if (N == 1)
            {
                mMean = sumy;
            }
            else
            {
                mMean = sumy / N;

                // Sample variance from the sums, (N*sumy2 - sumy^2) / (N*(N-1)); for 2, 4 and 6
                // this is (3*56 - 144) / (3*2) = 4.
                mVariance = ( (N * sumy2 - (sumy * sumy)) / (N * (N-1)) );
                // Abs stops rounding in the subtraction from leaving a tiny negative value, which
                // Math.Sqrt would turn into NaN.
                mVariance = Math.Abs(mVariance);
                mStdDev = Math.Sqrt(mVariance);

                // RSD is the standard deviation as a percentage of the mean and is skipped when
                // the mean is 0; for example, StdDev 2 over a mean of 4 gives 50.
                if (mMean != 0)
                {
                    mRSD = Math.Abs((mStdDev * 100 / mMean));
                }
            }
	    } 
        catch (ArithmeticException) 
        {
            mMean = 0;
            mVariance = 0;
            mStdDev = 0;
            mRSD = 0;
	    }        
    }


    /// <summary>
    /// len must not exceed data.Length, because Calculate reads the first len entries directly.
    /// </summary>
    public void SetData(double[] data, int len)
    {
        mData = data;
        mDataLen = len;
        Calculate();
    }
    //
    //Private Members
    //
    private double[] mData;
    private int mDataLen;
    private double mMean;
    private double mVariance;
    private double mStdDev;
    private double mRSD;
}
#endregion
}
