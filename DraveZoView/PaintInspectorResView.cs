using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Sherpa;
using Sherpa.View;
using Sherpa.View.Research;

namespace DraveZo.View
{
	/// <summary>
	/// Research view of the paint inspector data (PaintCustResearchView).
	/// </summary>
	public class PaintInspectorResView : ResearchView
	{
		public PaintInspectorResView(SherpaViewProp prop, ISession iSess)
			: base(prop, iSess)
		{
		}
	}

	/// <summary>
	/// Values are powers of two so they can be combined with OR; for example, EditedBy | DateTime
	/// gives 3.
	/// </summary>
	public enum StampActions
	{
		EditedBy = 0x0001,
		DateTime = 0x0002,
		Custom   = 0x0004
	}
}
