/*
 * Saves and restores sample browser parameters through BinaryFormatter using custom serialization.
 * Save serializes the object, which calls GetObjectData: base data first, then a version entry and
 * the base parameters. The protected constructor reads them back in that same order.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Topos.ToposExceptions;
using Sherpa.BSTierInterface;
using Sherpa.SherpaBSTier;

namespace DraveZo.Data
{

  [Serializable()]
  public class SampleBrowserParam : BrowserSelectBaseParam, ISerializable
  {
    /// <summary>
    /// Stored as SampleBrowserVersion; on load the base parameters are restored only when it is 2
    /// or more.
    /// </summary>
    private int mVersion = 2;

    public SampleBrowserParam() : base() { }

    protected SampleBrowserParam(SerializationInfo info, StreamingContext ctxt)
      : base(info, ctxt)
    {
      int vers = (int)info.GetValue("SampleBrowserVersion", typeof(int));
      // For a stored version below 2, only what the base constructor read is restored.
      if (vers >= 2)
      {
        ReadBaseParams(info);
      }
    }
        
    public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
      base.GetObjectData(info, ctxt);
      info.AddValue("SampleBrowserVersion", mVersion);
      SaveBaseParams(info);
    }
        
    protected override bool SkipReadSaveBaseParams()
    {
        return true;  // BaseParam read/save done during Get/SetObjectData for this class.
    }
    
    public override void Save(Stream stream)
    {
      try
      {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                              formatter = new BinaryFormatter();
        // Serialization, reflection and other system exceptions are rethrown as BSTierException,
        // with the original as the inner exception.
        formatter.Serialize(stream, this);
      }
      catch (System.Runtime.Serialization.SerializationException ex)
      {
        throw new BSTierException("Failed Saving Session Query params", 
                                  ex);
      }
      catch (System.Reflection.TargetInvocationException ex)
      {
        throw new BSTierException("Failed Saving Session Query params",
                                  ex);
      }
      catch (System.SystemException ex)
      {
        throw new BSTierException("Failed Saving Session Query Params",
                                  ex);
      }
    }
  }
}
