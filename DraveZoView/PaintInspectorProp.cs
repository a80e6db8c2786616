/*
 * Holds three data tables of paint inspection results as view properties and saves them, with the
 * base view properties, through binary serialization. GetObjectData writes the base data, a
 * version number and the three tables under fixed keys. The protected constructor reads the same
 * keys back, so the key strings in both places must stay identical. SaveProp writes the whole
 * object to a stream, which ViewAddInMgr.GetView later reads back.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Sherpa.View;

namespace DraveZo.View
{
  [Serializable]
  public class PaintInspectorProp : SherpaViewProp, ISerializable
	{
    /// <summary>
    /// Each table stays null from the public constructor until it is set through its property, and
    /// the serialized form carries whatever value is held at that moment.
    /// </summary>
    private DataTable mInspectionInfoTbl;
    private DataTable mCertificationsTbl;
    private DataTable mXRFSheetsTbl;
    private int       mPaintInspVersion = 1;  //Version of the PaintInspector.
                                              //To remain backwards compatable
                                              //each time an object is added
                                              //here the version should be
                                              //incremented and all future
                                              //objects deserialized based
                                              //on the version.  Only touch the
                                              //field mPaintInspVersion once in
                                              //this class.

    public PaintInspectorProp() : base()
    {
      mInspectionInfoTbl = null;
      mCertificationsTbl = null;
      mXRFSheetsTbl      = null;
    }

  #region Serialization
    /// <summary>
    /// The formatter calls this constructor, not user code. Every key read here must have been
    /// written by GetObjectData, or GetInt32 or GetValue throws a SerializationException.
    /// </summary>
    protected PaintInspectorProp(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
    {
      //Get the version the PaintInspector properites is serialized as.
      int version = info.GetInt32("PaintInspectorVersion");

      mInspectionInfoTbl = (DataTable)info.GetValue("InspectionInfoTable", typeof(DataTable));
      mCertificationsTbl = (DataTable)info.GetValue("CertificationsTable", typeof(DataTable));
      mXRFSheetsTbl      = (DataTable)info.GetValue("XRFSheetsTable",      typeof(DataTable));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
      // The base entries go into the same SerializationInfo as the keys below, so none of these
      // key names may clash with a key the base class uses.
      base.GetObjectData(info, ctxt);

      info.AddValue("PaintInspectorVersion", mPaintInspVersion);

      info.AddValue("InspectionInfoTable", mInspectionInfoTbl);
      info.AddValue("CertificationsTable", mCertificationsTbl);
      info.AddValue("XRFSheetsTable",      mXRFSheetsTbl);
    }
  #endregion

  #region Properties
    public DataTable InspectionInfoTbl
    {
      get { return mInspectionInfoTbl; }
      set { mInspectionInfoTbl = value; }
    }

    public DataTable CertificationsTbl
    {
      get { return mCertificationsTbl; }
      set { mCertificationsTbl = value; }
    }

    public DataTable XRFSheetsTbl
    {
      get { return mXRFSheetsTbl; }
      set { mXRFSheetsTbl = value; }
    }
  #endregion

    /// <summary>
    /// Because the class implements ISerializable, this call goes through GetObjectData above and
    /// writes the version and all three tables.
    /// </summary>
    public override void SaveProp(Stream stream)
    {
      BinaryFormatter bf = new BinaryFormatter();
      bf.Serialize(stream, this);
    }
	}
}
