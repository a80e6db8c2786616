/*
 * Holds the query settings for a paint-reading session and round-trips them through a
 * BinaryFormatter stream. Save writes the object, GetObjectData adds the base data plus a version
 * number, and the private constructor rebuilds it from that data. SampleSelectParamBinder limits
 * which types a reading formatter may create. SaveToDB, SaveAndExit, SaveCheckDuplicates and the
 * date list are not written, so a restored object has the flags false and the list empty.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.IO;
using System.Collections;

using Sherpa.DataTierInterface; // Dependencies
using Sherpa.BSTierInterface;
using Topos.TPDataTier;
using Topos.ToposExceptions;

namespace DraveZo.Data
{
	/// <summary>
	/// Note this class is meant to be individual instances set as a singleton.
	/// </summary>
	[Serializable]
	public class SampleSelectParam : BrowserParam, 
		ISerializable
	{
		// members
		private bool mSaveToDB;
		private bool mSaveAndExit;
		private bool mSaveCheckDuplicates;
		private ArrayList mSampleDateTimes; // ArrayList
		private int mVersion = 1;
		
		// Constructor
		public SampleSelectParam() : base()
		{
			mSaveToDB = false;
			mSaveAndExit = false;
			mSaveCheckDuplicates = false;
			mSampleDateTimes = new ArrayList();
		}

		private SampleSelectParam(SerializationInfo info, 
			StreamingContext ctxt) : 
			base( info, ctxt )
		{
			mSampleDateTimes = new ArrayList();

			// The key must match the one GetObjectData writes; a stream lacking it makes GetValue
			// throw SerializationException.
			int ver = (int)info.GetValue("FileSelectVersion",typeof(int));
		}

		override public void GetObjectData(
			SerializationInfo info,
			StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			info.AddValue("FileSelectVersion", mVersion);
		}

		// property members 
		public bool SaveToDB
		{
			set 
			{
				mSaveToDB = value;
			}
			get
			{
				return mSaveToDB;
			}
		}
		
		public bool SaveAndExit
		{
			set 
			{
				mSaveAndExit = value;
			}
			get
			{
				return mSaveAndExit;
			}
		}
	
		public bool SaveCheckDuplicates
		{
			set 
			{
				mSaveCheckDuplicates = value;
			}
			get
			{
				return mSaveCheckDuplicates;
			}
		}
	
		public ArrayList SampleDateTimes	// gets all selected datetimes of XRF samples 
		{
			get 
			{
				return mSampleDateTimes;
			}
		}

		public override void Save(Stream stream)
		{
			try
			{
				// Any failure is rethrown as BSTierException. SerializationException is caught
				// ahead of SystemException, its base type, so it keeps its own handler.
				IFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, this);
			}
			catch (SerializationException err)
			{
				throw new BSTierException("Failed Saving Session Query params", err);
			}
			catch (System.Reflection.TargetInvocationException err)
			{
				throw new BSTierException("Failed Saving Session Query params", err);
			}	
			catch (System.SystemException err )
			{
				throw new BSTierException("Failed Saving Session Query Params", err); 
			}
		}
	}

	/// <summary>
	/// Lets a formatter create only the types that saved SampleSelectParams hold.
	/// </summary>
	public class SampleSelectParamBinder : SerializationBinder
	{
		private static readonly Type[] mTypes = { typeof(SampleSelectParam), typeof(ArrayList) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in mTypes)
			{
				// Only the simple assembly name is compared, so a stream saved by another version
				// of the same assembly still binds. Any type not in the list ends in the exception
				// below.
				if (type.FullName == typeName &&
					type.Assembly.GetName().Name == new System.Reflection.AssemblyName(assemblyName).Name)
					return type;
			}
			throw new SerializationException("Unexpected type in Query Parameters: " + typeName);
		}
	}
}
