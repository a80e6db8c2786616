using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Sherpa;
using Sherpa.View;
using Sherpa.View.Research;
using Sherpa.Client.Def.Research;
using Sherpa.View.Chart;

using DraveZo.View.XRF;

namespace DraveZo.View
{
	public enum StampActions
	{
		EditedBy = 0x0001,
		DateTime = 0x0002,
		Custom   = 0x0004
	}
}
