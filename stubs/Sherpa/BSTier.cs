// Stand-in for the business tier of the Sherpa host framework (not available): the add-in
// interfaces, the setup params and the BSTier base with the public steps that the host calls.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using Topos.DatabaseTypes;
using Topos.TPDataTier;
using Topos.TPDBConnection;

namespace Sherpa.DataTierInterface
{
	using Sherpa.BSTierInterface;

	public interface IGetData
	{
		bool RestrictConnectionErrorMsg { get; set; }
		void GetBrowserData(DataSet dataSet, ISetupParams setupParam);
		void GetSessionData(DataSet dataSet, ISetupParams setupParam);
	}

	public interface IGenPurpose
	{
		bool RestrictConnectionErrorMsg { get; set; }
		void TestConnection();
	}
}

namespace Sherpa.BSTierInterface
{
	public interface ISetupParams
	{
		void Save(Stream stream);
	}

	/// <summary>Setup params of a browser: the IDs of the samples that the user chose.</summary>
	[Serializable]
	public abstract class BrowserParam : ISetupParams, ISerializable
	{
		private ArrayList mSampleIDs;

		protected BrowserParam()
		{
			mSampleIDs = new ArrayList();
		}

		protected BrowserParam(SerializationInfo info, StreamingContext ctxt)
		{
			mSampleIDs = (ArrayList)info.GetValue("SampleIDs", typeof(ArrayList));
		}

		public ArrayList SampleIDs
		{
			get { return mSampleIDs; }
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("SampleIDs", mSampleIDs);
		}

		public abstract void Save(Stream stream);
	}
}

namespace Sherpa.SherpaBSTier
{
	using Sherpa.BSTierInterface;

	public interface IBSTierSetup
	{
		void Execute();
		bool GetStatus();
	}

	public class BSTierInfo
	{
		private string mDataTypeName;

		public BSTierInfo(string dataTypeName)
		{
			mDataTypeName = dataTypeName;
		}

		public string DataTypeName
		{
			get { return mDataTypeName; }
		}
	}

	public interface IAddInMgr
	{
		BSTier GetBSTier(BSTierInfo bsTierInfo);
		ArrayList GetDataTypeList();
		byte[] GetWhat();
	}

	/// <summary>
	/// Params of a browser dialog. Its base params (the key column that the SampleIDs name) are read and
	/// saved with the object unless a subclass does that itself (SkipReadSaveBaseParams).
	/// </summary>
	[Serializable]
	public abstract class BrowserSelectBaseParam : BrowserParam
	{
		private string mSelectKey;

		protected BrowserSelectBaseParam() { }

		protected BrowserSelectBaseParam(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			if (!SkipReadSaveBaseParams())
				ReadBaseParams(info);
		}

		public string SelectKey
		{
			get { return mSelectKey; }
			set { mSelectKey = value; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			if (!SkipReadSaveBaseParams())
				SaveBaseParams(info);
		}

		protected virtual bool SkipReadSaveBaseParams()
		{
			return false;
		}

		protected void ReadBaseParams(SerializationInfo info)
		{
			mSelectKey = info.GetString("BrowserSelectKey");
		}

		protected void SaveBaseParams(SerializationInfo info)
		{
			info.AddValue("BrowserSelectKey", mSelectKey);
		}
	}

	/// <summary>
	/// A business tier. The host calls Establish once, then Acquire (or BeginAcquire, the setup's
	/// Execute and EndAcquire) for each acquisition.
	/// </summary>
	public abstract class BSTier
	{
		public enum AcquisitionType
		{
			Initial, Query, Import, Export, ExportOnly, Requery, Append, Refresh, Browsing, NewSession
		}

		protected bool mRequeryEnable;
		protected bool mAppendEnable;
		protected bool mIsNewAddInViews;
		protected string mAddInViewAssem;
		protected AcquisitionType mAcquisitionType;
		protected DataSet mDataSet;

		protected abstract Provider ProviderRef { get; }
		protected abstract void EstablishDataTiers();
		protected abstract void EstablishDepSessionObjects();
		protected abstract ISetupParams EstablishSetupParams();
		protected abstract ISetupParams EstablishSetupParams(Stream stream);
		protected abstract DataSet GetData();
		public abstract void EstablishProvider(DBConnection dbCon);
		public abstract DataSet GetBrowserData();
		public abstract ProviderType[] GetProviderList();
		public abstract bool HasAddinConnectionHandler();
		public abstract void TestConnection();
		public abstract object GetDepSessionObject();

		protected virtual IBSTierSetup InvokeBSTierSetup()
		{
			return null;
		}

		public virtual bool EstablishUserOverride(IUserConOverride iUserConOverride, DBConnection dbCon)
		{
			return false;
		}

		/// <summary>Makes the provider, points it at the file, and sets up the params (restored from the stream when the session has some).</summary>
		public void Establish(DBConnection dbCon, Stream setupParams)
		{
			EstablishProvider(dbCon);
			DBConFile file = dbCon as DBConFile;
			if (file != null)
				ProviderRef.Connection = Path.Combine(file.Path, file.Filename);
			if (setupParams == null || EstablishSetupParams(setupParams) == null)
				EstablishSetupParams();
		}

		/// <summary>Starts an acquisition on the session's current data (or null); returns the tier's setup, if it has one.</summary>
		public IBSTierSetup BeginAcquire(AcquisitionType type, DataSet sessionData)
		{
			mAcquisitionType = type;
			mDataSet = sessionData;
			return InvokeBSTierSetup();
		}

		/// <summary>Gets the data once the setup is done; null when the user cancelled it.</summary>
		public DataSet EndAcquire(IBSTierSetup setup)
		{
			if (setup != null && !setup.GetStatus())
				return null;
			EstablishDataTiers();
			DataSet dataSet = GetData();
			EstablishDepSessionObjects();
			return dataSet;
		}

		public DataSet Acquire(AcquisitionType type, DataSet sessionData)
		{
			IBSTierSetup setup = BeginAcquire(type, sessionData);
			if (setup != null)
				setup.Execute();
			return EndAcquire(setup);
		}

		protected void AddRelation(DataSet dataSet, string parentTable, string parentColumn,
			string childTable, string childColumn, string relationName, bool createConstraints)
		{
			if (!dataSet.Relations.Contains(relationName))
				dataSet.Relations.Add(relationName, dataSet.Tables[parentTable].Columns[parentColumn],
					dataSet.Tables[childTable].Columns[childColumn], createConstraints);
		}
	}
}
