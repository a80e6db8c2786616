// Stand-in for the view framework of the Sherpa host framework (not available): the view
// forms, their saved properties, the session they report to, and the view add-in interfaces.
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Topos.SessionTypes;

namespace Topos.SherpaExceptions
{
	public class ViewException : Topos.ToposExceptions.ToposException
	{
		public ViewException(string message, Exception inner) : base(message, null, inner) { }
	}

	public class AddInException : Topos.ToposExceptions.ToposException
	{
		public AddInException(string message) : base(message, null, null) { }
	}
}

namespace Topos.SessionTypes
{
	/// <summary>How a view gets its data: a new view, or one reopened from a template.</summary>
	public enum ViewDataState { New, TemplateReopen }
}

namespace Sherpa.View
{
	/// <summary>The session that a view shows the data of.</summary>
	public interface ISession
	{
		/// <summary>A view changed the session's data.</summary>
		void DataChanged(SherpaView view);
	}

	public class ViewInfo
	{
		private string mAddInName;
		private string mViewTypeName;

		public ViewInfo(string addInName, string viewClass, string viewTypeName, string description, Image image, bool isDefault)
		{
			mAddInName = addInName;
			mViewTypeName = viewTypeName;
		}

		public string AddInName
		{
			get { return mAddInName; }
		}

		public string ViewTypeName
		{
			get { return mViewTypeName; }
		}
	}

	public interface IViewAddInMgr
	{
		SherpaView GetView(Stream stream, ViewInfo viewInfo, ISession iSess);
		byte[] GetWhat();
	}

	public interface IViewAddInViewList
	{
		ViewInfo[] GetViewList(string dataTypeName);
	}

	/// <summary>The saved properties of a view.</summary>
	[Serializable]
	public class SherpaViewProp : ISerializable
	{
		private string mName;

		public SherpaViewProp() { }

		protected SherpaViewProp(SerializationInfo info, StreamingContext ctxt)
		{
			mName = info.GetString("Name");
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Name", mName);
		}

		public virtual void SaveProp(Stream stream)
		{
			new BinaryFormatter().Serialize(stream, this);
		}
	}

	/// <summary>A view window on the session's data, titled with its properties' name.</summary>
	public class SherpaView : Form
	{
		private SherpaViewProp mProp;
		private ISession mSession;
		private DataSet mSessData;

		public SherpaView() { }

		public SherpaView(SherpaViewProp prop, ISession iSess)
		{
			mProp = prop;
			mSession = iSess;
			Text = prop.Name;
		}

		public DataSet SessData
		{
			get { return mSessData; }
		}

		/// <summary>Whether the user may change the view's layout.</summary>
		public bool DesignerViewEnabled { get; set; }

		public virtual void InitializeView(DataSet dataSet, ViewDataState dataInit)
		{
			mSessData = dataSet;
		}

		public virtual bool SaveView(Stream stream)
		{
			mProp.SaveProp(stream);
			return true;
		}

		protected void SessionDataChanged()
		{
			mSession.DataChanged(this);
		}
	}
}

namespace Sherpa.View.Research
{
	/// <summary>Properties of a research view.</summary>
	[Serializable]
	public class ResearchProp : SherpaViewProp
	{
		public ResearchProp() { }

		protected ResearchProp(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
	}

	/// <summary>A view with a grid of the session data's first table in its main panel.</summary>
	public class ResearchView : SherpaView
	{
		private Panel mPanelMain = new Panel();
		private UltraGrid mGrid = new UltraGrid();

		public ResearchView()
		{
			InitializeComponent();
		}

		public ResearchView(SherpaViewProp prop, ISession iSess) : base(prop, iSess)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			mGrid.Dock = DockStyle.Fill;
			mPanelMain.Dock = DockStyle.Fill;
			mPanelMain.Controls.Add(mGrid);
			Controls.Add(mPanelMain);
			ClientSize = new Size(920, 614);
		}

		public Panel PanelMain
		{
			get { return mPanelMain; }
		}

		public UltraGrid Grid
		{
			get { return mGrid; }
		}

		public override void InitializeView(DataSet dataSet, ViewDataState dataInit)
		{
			base.InitializeView(dataSet, dataInit);
			mGrid.DataSource = dataSet;
		}

		/// <summary>Makes the row current and selected.</summary>
		public void SetRowSelected(int row)
		{
			if (row < mGrid.Rows.Count)
			{
				BindingContext[SessData, SessData.Tables[0].TableName].Position = row;
				mGrid.Rows[row].Selected = true;
			}
		}
	}
}

namespace Sherpa.View.Utilities
{
	/// <summary>Shows a picture in a window of its own.</summary>
	public class PictureDlg : Form
	{
		private PictureBox mPicture = new PictureBox();

		public PictureDlg()
		{
			mPicture.Dock = DockStyle.Fill;
			mPicture.SizeMode = PictureBoxSizeMode.Zoom;
			Controls.Add(mPicture);
			Text = "Picture";
			ClientSize = new Size(800, 600);
			StartPosition = FormStartPosition.CenterParent;
		}

		public Bitmap PictBitmap
		{
			get { return (Bitmap)mPicture.Image; }
			set { mPicture.Image = value; }
		}
	}
}
