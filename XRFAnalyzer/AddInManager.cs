using System;
using System.Collections;
using Sherpa.SherpaBSTier;
using System.Windows.Forms;
using Topos.ToposExceptions;
using Topos.TPDataTier;
using Topos.TPDBConnection;
using Topos.DatabaseTypes;
using Topos.Utility;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using System.Runtime.Serialization.Formatters.Binary;

namespace DraveZo.Data
{
    #region AddInManager Class
    /// <summary>
    /// Maps data type names to business-tier objects. Every name returned by GetDataTypeList needs
    /// a matching branch in GetBSTier.
    /// </summary>
    public class AddInManager : IAddInMgr
    {
        #region IAbstractFactory Members

        public AddInManager()
        {}

        /// <summary>
        /// An unknown name returns null instead of throwing, so callers must check the result.
        /// CompareTo is case-sensitive, so "xrfanalyzer" does not match.
        /// </summary>
        public BSTier GetBSTier(BSTierInfo bsTierInfo)
        {
            BSTier bsTier =null;
            if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzer") == 0)          
            {
                bsTier = new BSTXRFAnalyzer();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzerPaint") == 0)          
            {
                bsTier = new BSTXRFAnalyzerPaint();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzerRep") == 0)          
            {
                bsTier = new BSTXRFAnalyzerRep();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzerSampleSelect") == 0)          
            {
                bsTier = new BSTXRFAnalyzerSpl();
            }
                // One of the requirements is that the XRF Analyzer Provider shall use a 
                // browser display that will display results from all Sellelor Statistic data files
                // on the host buncth system even if NDR is not enabled.  This BST was added to 
                // satisfy this requirement
            else if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzerFlat") == 0)          
            {
                bsTier = new BSTXRFAnalyzerFlat();
            }
            // One of the requirements is that the XRF Analyzer Provider shall use a 
            // browser display that will display paint results from all Sellelor Paint Statistic data files
            // on the host bunch system even if NDR is not enabled.  This BST was added to 
            // satisfy this requirement
            else if (bsTierInfo.DataTypeName.CompareTo("XRFAnalyzerPaintFlat") == 0)          
            {
                bsTier = new BSTXRFAnalyzerPaintFlat();
            }
            return bsTier;
        }

        public ArrayList GetDataTypeList()
        {	
            // A new list is built on each call, so a caller may change it without affecting later
            // calls.
            ArrayList dataTypeList = new ArrayList();

            dataTypeList.Add("XRFAnalyzer");
            dataTypeList.Add("XRFAnalyzerPaint");
            dataTypeList.Add("XRFAnalyzerRep");
            dataTypeList.Add("XRFAnalyzerSampleSelect");
            //This browser was added to satisfy the technical requirement that
            //the XRF Analyzer Provider shall use a browser display that will 
            //display results from all Sellelor Statistic data files on the host bunch system 
            //even if NDR is not enabled
            dataTypeList.Add("XRFAnalyzerFlat");
            //This browser was added to satisfy the technical requirement that
            //the XRF Analyzer Provider shall use a browser display that will 
            //display paint results from all Sellelor Paint Statistic data files 
            //on the host bunch system even if NDR is not enabled
            dataTypeList.Add("XRFAnalyzerPaintFlat");

            return dataTypeList;
        }

        public byte [] GetWhat()
        {
            // add-in key placeholder
            byte [] param = new byte[48]; 
            return param;
        }
        #endregion
    }
    #endregion
}
