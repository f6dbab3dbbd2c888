/*
 * Hosts one ucVirtualEyepiece, anchored to all four sides, and exposes it so callers can configure
 * it directly.
 */
using System.Windows.Forms;
using TalviRen.Config;

namespace AltaNix.Forms
{
	public partial class VirtualEyepieceForm : AltaNix.SingleInstanceForm
	{

		public VirtualEyepieceForm()
		{
			InitializeComponent();
		}

		public Controls.ucVirtualEyepiece VirtualEyepiece
		{
			get
			{
				return ucVirtualEyepiece;
			}
		}
	}
}
