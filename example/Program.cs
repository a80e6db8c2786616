// The start: a short program that does the host's part for the two add-ins (the Sherpa host program
// is not available). It opens one session of one data type in one view, and keeps it in a folder.
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DraveZo.Data;
using DraveZo.View;
using Sherpa.BSTierInterface;
using Sherpa.SherpaBSTier;
using Sherpa.View;
using Topos.SessionTypes;
using Topos.TPDBConnection;
using Topos.ToposExceptions;
using Topos.Utility;

namespace DraveZo.Host
{
	/// <summary>The session: a view that changed the data marks its title.</summary>
	class Session : ISession
	{
		public void DataChanged(SherpaView view)
		{
			view.Text = view.Text.TrimEnd('*', ' ') + " *";
		}
	}

	static class Program
	{
		const string Usage = "Usage: DraveZoHost.exe <dataType> <acquisition>|Open <viewType> [sessionFolder]";

		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			string folder = args.Length > 3 ? args[3] : null;
			try
			{
				AddInManager addIns = new AddInManager();
				if (!addIns.GetDataTypeList().Contains(args[0]))
					throw new BSTierException("Unknown data type " + args[0]);
				BSTier tier = addIns.GetBSTier(new BSTierInfo(args[0]));

				// Open: the session saved in the folder, as it was; else an acquisition from a file the user chooses.
				bool open = args[1] == "Open";
				BSTier.AcquisitionType type = BSTier.AcquisitionType.Initial;
				if (!open && !Enum.TryParse(args[1], out type))
					throw new BSTierException("Unknown acquisition " + args[1]);
				DBConFile dbCon = new DBConFile();
				dbCon.Path = Environment.CurrentDirectory;
				dbCon.FileExtension = ".csv";
				if (!open && !new SelectFiles().GetFile(dbCon))
					return 1;
				using (Stream setupParams = OpenSaved(folder, "params.bin"))
					tier.Establish(open ? null : dbCon, setupParams);

				DataSet data = null;
				if (File.Exists(SavedFile(folder, "data.xml")))
				{
					data = new DataSet();
					data.ReadXml(SavedFile(folder, "data.xml"), XmlReadMode.ReadSchema);
				}
				if (!open)
				{
					tier.TestConnection();
					data = tier.Acquire(type, data);
				}
				if (data == null)
					return 1;

				SherpaView view;
				using (Stream viewProp = OpenSaved(folder, "view.bin"))
					view = new ViewAddInMgr().GetView(viewProp,
						new ViewInfo("DraveZoView", "ResearchView", args[2], args[2], null, false), new Session());
				view.InitializeView(data, ViewDataState.New);
				Application.Run(view);

				if (folder != null)
				{
					Directory.CreateDirectory(folder);
					data.WriteXml(SavedFile(folder, "data.xml"), XmlWriteMode.WriteSchema);
					ISetupParams setupParams = tier.GetDepSessionObject() as ISetupParams;
					if (setupParams != null)
						using (Stream stream = File.Create(SavedFile(folder, "params.bin")))
							setupParams.Save(stream);
					using (Stream stream = File.Create(SavedFile(folder, "view.bin")))
						view.SaveView(stream);
				}
				return 0;
			}
			catch (ToposException e)
			{
				ExceptionMessageBox.Show("The session could not be opened", e);
				return 1;
			}
		}

		static string SavedFile(string folder, string name)
		{
			return folder == null ? null : Path.Combine(folder, name);
		}

		static Stream OpenSaved(string folder, string name)
		{
			return folder != null && File.Exists(SavedFile(folder, name)) ? File.OpenRead(SavedFile(folder, name)) : null;
		}
	}
}
