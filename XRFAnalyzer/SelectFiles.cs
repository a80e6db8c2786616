/*
 * Shows open-file dialogs for picking one XRF result file and reports whether a file was chosen.
 * GetFiles fills a FileParams list, and GetFile writes the chosen location back into a DBConFile.
 * Both store their result in mStatus, which GetStatus returns, while Execute does nothing.
 */
using System.Windows.Forms;
using System.IO;

using Sherpa.SherpaBSTier;
using Topos.TPDBConnection;

namespace DraveZo.Data
{
	/// <summary>
	/// Summary description for SelectFiles.
	/// </summary>
	public class SelectFiles : IBSTierSetup
	{
		private bool mStatus;
		
		public SelectFiles()
		{
		}

		public bool GetFiles(
			FileParams fileParams, string rootFilename)
		{
			bool retVal = false;
			OpenFileDialog fDlg = new OpenFileDialog();
			fDlg.Multiselect = false;
			// With rootFilename D:\runs\a.csv the filter shows *.csv, and the dialog opens in
			// D:\runs, or in C:\ when that folder is missing.
			fDlg.Filter =
				string.Format("Sellelor XRF Result Files (*{0}) | *{0}", 
				Path.GetExtension(rootFilename) );
			if (Directory.Exists(Path.GetDirectoryName(
				rootFilename)))
			{
				fDlg.InitialDirectory = Path.GetDirectoryName(
					rootFilename);
			}
			else
			{
				fDlg.InitialDirectory = "C:\\";						
			}
			fDlg.Title = "Select a Sellelor XRF Result File";

			if (fDlg.ShowDialog() == DialogResult.OK)
			{
				if (fDlg.FileNames.Length > 0)
				{
					// The list is cleared only after OK, so cancelling keeps the earlier
					// selection; with Multiselect off it then holds one file.
					fileParams.FileListClear();
					foreach (string file in fDlg.FileNames)
					{
						fileParams.FileListAdd(file);
					}

					fileParams.FileListSort();
					retVal = true;
				}
				else
				{
					retVal = false;
				}
			}
			else
			{
				retVal = false;
			}

			mStatus = retVal;
			return retVal;
		}
		
		/// <summary>
		/// Get File for data browsing only
		/// </summary>
		/// <returns></returns>
		public bool GetFile(Topos.TPDBConnection.DBConFile dbcon)
		{
			bool retVal = false;
			OpenFileDialog fDlg = new OpenFileDialog();
			fDlg.Multiselect = false;
			fDlg.Filter =
				string.Format("SellelorXRF Result Files (*{0}) | *{0}", 
				dbcon.FileExtension );
			fDlg.FilterIndex = 0;
			if (Directory.Exists(dbcon.Path))
			{
				fDlg.InitialDirectory = dbcon.Path;
			}
			else
			{
				fDlg.InitialDirectory = "C:\\";						
			}
			fDlg.Title = "Select a SellelorXRF Result File";
			
			if (fDlg.ShowDialog() == DialogResult.OK)
			{
				if (fDlg.FileNames.Length > 0)
				{
					string fileName = fDlg.FileName;
					// D:\runs\a.csv becomes Path D:\runs, Filename a.csv and FileExtension .csv; a
					// name without an extension stores an empty extension.
					dbcon.Path = Path.GetDirectoryName(fileName);
					dbcon.Filename = Path.GetFileName(fileName);
					if(Path.HasExtension(fileName))
					{
						dbcon.FileExtension =
							Path.GetExtension(fileName);
					}
					else
					{
						dbcon.FileExtension = "";
					}
					retVal = true;
					// Lets pending window messages run, so the area the dialog covered repaints
					// before the wait cursor appears.
					Application.DoEvents();
					Cursor.Current = Cursors.WaitCursor;
					
				}
				else
				{
					retVal = false;
				}
			}
			else
			{
				retVal = false;
			}

			mStatus =  retVal;
			return retVal;
		}

		public void Execute()
		{
		}

		public bool GetStatus()
		{
			return mStatus;
		}
	}
}
