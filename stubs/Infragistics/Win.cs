// Stand-in for Infragistics.Win (the Infragistics controls are not available):
// the shared enums and the property-changed event that the grid raises.
using System;

namespace Infragistics.Win
{
	public enum UIElementBorderStyle { Default, None, Inset, Etched, Solid }

	public enum DefaultableBoolean { Default, True, False }

	public class PropChangeInfo
	{
		private object mPropId;

		public PropChangeInfo(object propId)
		{
			mPropId = propId;
		}

		public object PropId
		{
			get { return mPropId; }
		}
	}

	public class PropertyChangedEventArgs : EventArgs
	{
		private PropChangeInfo mChangeInfo;

		public PropertyChangedEventArgs(PropChangeInfo changeInfo)
		{
			mChangeInfo = changeInfo;
		}

		public PropChangeInfo ChangeInfo
		{
			get { return mChangeInfo; }
		}
	}

	public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
}

namespace Infragistics.Win.UltraWinEditors
{
	/// <summary>Stand-in for the Infragistics picture box: a zooming WinForms PictureBox.</summary>
	public class UltraPictureBox : System.Windows.Forms.PictureBox
	{
		public UltraPictureBox()
		{
			SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
		}

		public System.Drawing.Color BorderShadowColor { get; set; }

		/// <summary>
		/// Any style but None reads back as Etched and shows as Fixed3D in this stub, while the
		/// Infragistics property keeps the style that was set.
		/// </summary>
		public new UIElementBorderStyle BorderStyle
		{
			get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Etched; }
			set { base.BorderStyle = value == UIElementBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
		}
	}
}
