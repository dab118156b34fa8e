/*
 * Shows a fixed-size modal dialog listing the version details reported by one target. The static
 * Show method builds a new instance, copies each non-null string into its value label, runs it
 * with ShowDialog and then disposes it. Any argument left null keeps the label's designer text
 * "n/a". The OK handler closes the form through the static field, so Show must assign that field
 * before ShowDialog is called.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// Simple verison form specifically for the pcc but it could work
/// for other targets.
/// </summary>
namespace SeldaNia.Forms
{
    /// <summary>
    /// Minimum and maximum size are both 300x222 and maximize and minimize are off, so the dialog
    /// cannot be resized.
    /// </summary>
    public class VersionForm : Form
    {
        //======================================================================
        // form private declarations
        //======================================================================

        #region form vars
        private System.ComponentModel.IContainer components = null;     // required for .Net
        private System.Windows.Forms.Panel pnTarget;                    // holds the target fw version box
        /// <summary>
        /// The group box is anchored on all four sides of pnTarget; inside it, captions sit at x=9
        /// and the matching value labels at x=180.
        /// </summary>
        private System.Windows.Forms.GroupBox gbVersion;
        private System.Windows.Forms.Label lblTypeDesc;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblFWRev;
        /// <summary>
        /// label7 is the "FPGA Version:" caption that pairs with lblFWRev.
        /// </summary>
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblSWRev;
        private System.Windows.Forms.Label lblSw;
        private System.Windows.Forms.Label lblNum;
        private System.Windows.Forms.Label lblSer;
        private System.Windows.Forms.Label lblEERev;
        private System.Windows.Forms.Label lblEE;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Label lblHwRev;
        private System.Windows.Forms.Label lblHw;
        /// <summary>
        /// Holds the instance built by the most recent static Show call. The OK handler closes
        /// whatever this field refers to, and Show disposes it once the dialog returns.
        /// </summary>
        private static VersionForm m_VersionForm;
        #endregion form vars

        /// <summary>
        /// The components container is disposed only on the disposing path; base.Dispose handles
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Layout is suspended on the panel, the group box and the form until every control is
        /// placed, then resumed. The icon is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionForm));
            this.pnTarget = new System.Windows.Forms.Panel();
            this.gbVersion = new System.Windows.Forms.GroupBox();
            this.lblHwRev = new System.Windows.Forms.Label();
            this.lblHw = new System.Windows.Forms.Label();
            this.lblEERev = new System.Windows.Forms.Label();
            this.lblEE = new System.Windows.Forms.Label();
            this.lblTypeDesc = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblFWRev = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblSWRev = new System.Windows.Forms.Label();
            this.lblSw = new System.Windows.Forms.Label();
            this.lblNum = new System.Windows.Forms.Label();
            this.lblSer = new System.Windows.Forms.Label();
            this.bOk = new System.Windows.Forms.Button();
            this.pnTarget.SuspendLayout();
            this.gbVersion.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnTarget
            // 
            this.pnTarget.Controls.Add(this.gbVersion);
            this.pnTarget.Location = new System.Drawing.Point(12, 12);
            this.pnTarget.Name = "pnTarget";
            this.pnTarget.Size = new System.Drawing.Size(268, 139);
            this.pnTarget.TabIndex = 2;
            // 
            // gbVersion
            // 
            this.gbVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbVersion.Controls.Add(this.lblHwRev);
            this.gbVersion.Controls.Add(this.lblHw);
            this.gbVersion.Controls.Add(this.lblEERev);
            this.gbVersion.Controls.Add(this.lblEE);
            this.gbVersion.Controls.Add(this.lblTypeDesc);
            this.gbVersion.Controls.Add(this.lblType);
            this.gbVersion.Controls.Add(this.lblFWRev);
            this.gbVersion.Controls.Add(this.label7);
            this.gbVersion.Controls.Add(this.lblSWRev);
            this.gbVersion.Controls.Add(this.lblSw);
            this.gbVersion.Controls.Add(this.lblNum);
            this.gbVersion.Controls.Add(this.lblSer);
            this.gbVersion.Location = new System.Drawing.Point(3, 3);
            this.gbVersion.Name = "gbVersion";
            this.gbVersion.Size = new System.Drawing.Size(262, 133);
            this.gbVersion.TabIndex = 0;
            this.gbVersion.TabStop = false;
            // 
            // lblHwRev
            // 
            this.lblHwRev.Location = new System.Drawing.Point(180, 111);
            this.lblHwRev.Name = "lblHwRev";
            this.lblHwRev.Size = new System.Drawing.Size(76, 13);
            this.lblHwRev.TabIndex = 13;
            this.lblHwRev.Text = "n/a";
            // 
            // lblHw
            // 
            this.lblHw.AutoSize = true;
            this.lblHw.Location = new System.Drawing.Point(9, 111);
            this.lblHw.Name = "lblHw";
            this.lblHw.Size = new System.Drawing.Size(94, 13);
            this.lblHw.TabIndex = 12;
            this.lblHw.Text = "Hardware Version:";
            // 
            // lblEERev
            // 
            this.lblEERev.Location = new System.Drawing.Point(180, 93);
            this.lblEERev.Name = "lblEERev";
            this.lblEERev.Size = new System.Drawing.Size(76, 13);
            this.lblEERev.TabIndex = 11;
            this.lblEERev.Text = "n/a";
            // 
            // lblEE
            // 
            this.lblEE.AutoSize = true;
            this.lblEE.Location = new System.Drawing.Point(9, 93);
            this.lblEE.Name = "lblEE";
            this.lblEE.Size = new System.Drawing.Size(92, 13);
            this.lblEE.TabIndex = 10;
            this.lblEE.Text = "EE Table Version:";
            // 
            // lblTypeDesc
            // 
            this.lblTypeDesc.Location = new System.Drawing.Point(180, 16);
            this.lblTypeDesc.Name = "lblTypeDesc";
            this.lblTypeDesc.Size = new System.Drawing.Size(76, 13);
            this.lblTypeDesc.TabIndex = 9;
            this.lblTypeDesc.Text = "n/a";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(9, 16);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(34, 13);
            this.lblType.TabIndex = 8;
            this.lblType.Text = "Type:";
            // 
            // lblFWRev
            // 
            this.lblFWRev.Location = new System.Drawing.Point(180, 73);
            this.lblFWRev.Name = "lblFWRev";
            this.lblFWRev.Size = new System.Drawing.Size(76, 13);
            this.lblFWRev.TabIndex = 7;
            this.lblFWRev.Text = "n/a";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 73);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(76, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "FPGA Version:";
            // 
            // lblSWRev
            // 
            this.lblSWRev.Location = new System.Drawing.Point(180, 54);
            this.lblSWRev.Name = "lblSWRev";
            this.lblSWRev.Size = new System.Drawing.Size(76, 13);
            this.lblSWRev.TabIndex = 5;
            this.lblSWRev.Text = "n/a";
            // 
            // lblSw
            // 
            this.lblSw.AutoSize = true;
            this.lblSw.Location = new System.Drawing.Point(9, 54);
            this.lblSw.Name = "lblSw";
            this.lblSw.Size = new System.Drawing.Size(70, 13);
            this.lblSw.TabIndex = 4;
            this.lblSw.Text = "DSP Version:";
            // 
            // lblNum
            // 
            this.lblNum.Location = new System.Drawing.Point(180, 34);
            this.lblNum.Name = "lblNum";
            this.lblNum.Size = new System.Drawing.Size(76, 13);
            this.lblNum.TabIndex = 3;
            this.lblNum.Text = "n/a";
            // 
            // lblSer
            // 
            this.lblSer.AutoSize = true;
            this.lblSer.Location = new System.Drawing.Point(9, 34);
            this.lblSer.Name = "lblSer";
            this.lblSer.Size = new System.Drawing.Size(76, 13);
            this.lblSer.TabIndex = 2;
            this.lblSer.Text = "Serial Number:";
            // 
            // bOk
            // 
            this.bOk.Location = new System.Drawing.Point(107, 157);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 3;
            this.bOk.Text = "&OK";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // VersionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 188);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.pnTarget);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 222);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 222);
            this.Name = "VersionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Target Versions";
            this.pnTarget.ResumeLayout(false);
            this.gbVersion.ResumeLayout(false);
            this.gbVersion.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        // constructors
        public VersionForm()
        { InitializeComponent(); }

        /// <summary>
        /// Statically call this with the values to show for a particular target
        /// </summary>
        /// <param name="target">Target name</param>
        /// <param name="type">Target Type</param>
        /// <param name="serNum">Serial Number</param>
        /// <param name="dspRev">DSP SW Version</param>
        /// <param name="fwRev">FPGA Version</param>
        /// <param name="eeRev">EEprom Version</param>
        /// <param name="hwRev">Hardware Version</param>
        public static void Show(string target,
                                string type,
                                string serNum,
                                string dspRev,
                                string fwRev,
                                string eeRev,
                                string hwRev)
        {
            // create the instance here and set all the text strings if they are present
            m_VersionForm = new VersionForm();

            // Update the label texts
            if (target != null)
            { m_VersionForm.Text = target + " Versions"; }
            else
            { m_VersionForm.Text = "Target Versions"; }

            // A null argument leaves "n/a" in place, while an empty string is not null and so
            // blanks the label.
            if (type != null)
            { m_VersionForm.lblTypeDesc.Text = type; }

            if (serNum != null)
            { m_VersionForm.lblNum.Text = serNum; }

            if (dspRev != null)
            { m_VersionForm.lblSWRev.Text = dspRev; }

            if (fwRev != null)
            { m_VersionForm.lblFWRev.Text = fwRev; }

            if (eeRev != null)
            { m_VersionForm.lblEERev.Text = eeRev; }

            if (hwRev != null)
            { m_VersionForm.lblHwRev.Text = hwRev; }
            
            // Show the form diological
            m_VersionForm.ShowDialog();
            // Closing a form shown with ShowDialog hides it rather than disposing it, so it is
            // released here. The static field still refers to the disposed form until the next
            // Show call.
            m_VersionForm.Dispose();
        }

        /// <summary>
        /// Done button 
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void bOk_Click(object sender, EventArgs e)
        { m_VersionForm.Close(); }
    }
}
