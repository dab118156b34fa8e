using SeldaNia.Classes;
using OzParameterLib;
using System.Windows.Forms;
using System.Drawing;

namespace SeldaNia.UserControls
{
	public partial class UCDashFault : UserControl
	{
		#region Members
		private static int lastId;
		private OzParamFault myParam;
		#endregion

		#region Constructors
		public UCDashFault()
		{
			InitializeComponent();

			OzParamFault param = new OzParamFault( -1 );
			param.Name = "Fault Name";
			param.Status = OzParamFaultStatus.GOOD;

			Initialize( param );
		}
		public UCDashFault( OzParamFault param )
		{
			InitializeComponent();

			Initialize( param );
		}
		private void Initialize( OzParamFault param )
		{
			myParam = param;
			// Each tile takes the current counter value before it rises, so the first tile gets 0
			// and the second gets 1. The counter only rises, so no live tile's value is reused.
			myParam.DestinationId = lastId++;
			lblFault.Text = myParam.Name;
			this.Status = param.Status;
		}
		#endregion // Constructors

		#region Properties
		public int PId { get { return this.myParam.PID; } }
		public string FaultName { get { return lblFault.Text; } }
		public int UCIndex { get { return myParam.DestinationId; } }
		public OzParamFaultStatus Status
		{
			get { return myParam.Status; }
			set
			{
				myParam.Status = value;
				if( myParam.Status == OzParamFaultStatus.ERROR ) {
					lblFault.BackColor = Color.Red;
				} else if( myParam.Status == OzParamFaultStatus.WARNING ) {
					lblFault.BackColor = Color.Yellow;
				} else {
					lblFault.BackColor = Color.Lime;
				}
			}
		}
		public OzParamFault Parameter { get { return this.myParam; } }
		#endregion // Properties
	}
}
