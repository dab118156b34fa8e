using OzParameterLib;
using System.Windows.Forms;
using System.ComponentModel;
using SeldaNia.Classes;
using System.Drawing;

namespace SeldaNia.UserControls
{
	public partial class UCDashFault : UserControl
	{
		private Panel panel1;
		private RoundLabel lblFault;
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblFault = new SeldaNia.Classes.RoundLabel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();

			this.panel1.Controls.Add(this.lblFault);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(90, 20);
			this.panel1.TabIndex = 0;


			this.lblFault.Location = new System.Drawing.Point(3, 3);
			this.lblFault.BackColor = System.Drawing.Color.Transparent;
			this.lblFault.Name = "lblFault";
			this.lblFault.Size = new System.Drawing.Size(88, 13);
			this.lblFault.TabIndex = 0;
			this.lblFault.Text = "Fault Status";
			this.lblFault.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.MaximumSize = new System.Drawing.Size(90, 20);
			this.MinimumSize = new System.Drawing.Size(90, 20);
			this.Name = "UCDashFault";
			this.Size = new System.Drawing.Size(90, 20);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);


		}
	}
}
