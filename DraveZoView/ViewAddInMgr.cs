/*
 * Creates the research views this add-in offers and lists the view types it supports. GetViewList
 * advertises two view type names. GetView takes one of those names and either creates a fresh view
 * with a numbered default name when no stream is given, or rebuilds the view properties from a
 * binary stream. Deserialization goes through ViewPropBinder, which lets the formatter create only
 * a fixed list of types. The per-name counters belong to one manager instance, so the numbering is
 * unique only within it.
 */
using System;
using System.Collections;

using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Sherpa.View;
using Sherpa.View.Research;
using Topos.SherpaExceptions;

namespace DraveZo.View
{
  public class ViewAddInMgr : IViewAddInMgr, IViewAddInViewList
  {
    private int mViewCnt;

    /// <summary>
    /// Maps each counter key to the last number handed out for it, with the number stored boxed as
    /// an int.
    /// </summary>
    private SortedList mViewNames;

    public ViewAddInMgr()
    {
      mViewNames = new SortedList();
    }

    #region local Procedures

    /// <summary>
    /// Returns the next number for a key, starting at 1. A key not seen before is added with 0,
    /// then incremented and stored back, so the first call for a key gives 1 and the second gives
    /// 2.
    /// </summary>
    private int GetViewCnt(string view)
    {
      int viewCnt = 0;

      object obj = mViewNames[view];
      if(obj == null)
        {
          obj = viewCnt;

          mViewNames.Add(view, obj);
        }

      viewCnt = (int)obj;
      viewCnt++;

      mViewNames[view] = viewCnt;
      
      return viewCnt;
    }
    #endregion


    #region IViewAddInMgr Members

    public SherpaView GetView(System.IO.Stream stream, ViewInfo viewInfo, ISession iSess)
    {
      BinaryFormatter bf = new BinaryFormatter();
      bf.Binder = new ViewPropBinder();
      SherpaView      view = null;

      // The name must match one of the two type names from GetViewList. Any other name falls
      // through to the final else and throws AddInException.
      if(viewInfo.ViewTypeName.CompareTo("PaintResearchView") == 0)
        {
          if(stream == null)
          {
            //Create a new instance
            SherpaViewProp  prop = new ResearchProp();

            // mViewCnt is overwritten on each creation and is only used to build the name, so the
            // third new view gets "PaintResearchView 3".
            mViewCnt = GetViewCnt("PaintResearchView");
            prop.Name = "PaintResearchView " + mViewCnt;

            view = new PaintResearchView(prop, iSess);
          }
          else
          {
            //Load an instance from a file
            try
            {
              // If the stream holds another allowed type, such as PaintInspectorProp, the cast
              // throws InvalidCastException. That is a SystemException, so the catches below wrap
              // it in a ViewException.
              SherpaViewProp prop = (ResearchProp)bf.Deserialize(stream);
              view = new PaintResearchView(prop, iSess);
            }
            catch(SerializationException e)
            {
              throw new ViewException("Failed reading Paint Research View Properties", e);
            }
            catch (TargetInvocationException e)
            {
              throw new ViewException("Failed reading Paint Research View Properties", e);
            }
            catch (SystemException e)
            {
              throw new ViewException("Failed reading Paint Research View Properties", e);
            }
          }
	      }
        else if(viewInfo.ViewTypeName.CompareTo("PaintCustResearchView") == 0)
          {
            if (stream == null)
            {
              //Create a new instance
              SherpaViewProp prop = new PaintInspectorProp();

              // The counter key is the class name, not the requested type name
              // PaintCustResearchView, so the first default name reads "PaintInspectorResView 1".
              mViewCnt = GetViewCnt("PaintInspectorResView");
              prop.Name = "PaintInspectorResView " + mViewCnt;

              view = new PaintInspectorResView(prop, iSess);
            }
            else
            {
              //Load an instance from a file
              try
              {
                SherpaViewProp prop = (PaintInspectorProp)bf.Deserialize(stream);
                view = new PaintInspectorResView(prop, iSess);
              }
              catch (SerializationException e)
              {
                throw new ViewException("Failed reading Paint Inspector View Properties", e);
              }
              catch (TargetInvocationException e)
              {
                throw new ViewException("Failed reading Paint Inspector View Properties", e);
              }
              catch (SystemException e)
              {
                throw new ViewException("Failed reading Paint Inspector View Properties", e);
              }
            }
          }
          else
          {
            string errMsg = string.Format("View Type '{0}' could not be found in Add In '{1}' ", viewInfo.ViewTypeName, viewInfo.AddInName);
            throw new AddInException(errMsg);
          }

      return view;
    }

    public byte[] GetWhat()
    {
      return new byte[] {0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
    }

    /// <summary>
    /// dataTypeName is ignored, and the same two entries are returned for every input. Their third
    /// arguments are the exact type names that GetView accepts.
    /// </summary>
    public ViewInfo[] GetViewList(string dataTypeName)
    {
      ViewInfo[] viewList = new ViewInfo[2];
      viewList[0] = new ViewInfo("DraveZoView", "ResearchView", "PaintResearchView", "Paint Research View", null, false);
      viewList[1] = new ViewInfo("DraveZoView", "ResearchView", "PaintCustResearchView", "Paint Inspector View", null, false);

      return viewList;
    }

    #endregion
  }

  /// <summary>
  /// Lets a formatter create only the types that saved view properties hold.
  /// </summary>
  public class ViewPropBinder : SerializationBinder
  {
    /// <summary>
    /// These four types are the only ones the formatter may create from a view properties stream.
    /// </summary>
    private static readonly Type[] mTypes = { typeof(ResearchProp), typeof(PaintInspectorProp), typeof(System.Data.DataTable), typeof(Version) };

    public override Type BindToType(string assemblyName, string typeName)
    {
      // A type matches when its full name and its assembly's simple name both equal the requested
      // ones. Assembly version and culture are ignored, so data written by another build of the
      // same assembly still binds.
      foreach (Type type in mTypes)
      {
        if (type.FullName == typeName &&
            type.Assembly.GetName().Name == new AssemblyName(assemblyName).Name)
          return type;
      }
      // Throwing here stops deserialization, and GetView's SerializationException catch reports it
      // as a ViewException.
      throw new SerializationException("Unexpected type in View Properties: " + typeName);
    }
  }
}
