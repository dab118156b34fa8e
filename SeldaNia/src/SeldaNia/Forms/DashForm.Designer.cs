namespace SeldaNia.Forms
{
    partial class DashForm
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashForm));
            this.pnFaults = new System.Windows.Forms.Panel();
            this.gbFaults = new System.Windows.Forms.GroupBox();
            this.bReset = new System.Windows.Forms.Button();
            this.pnlMonitor = new System.Windows.Forms.Panel();
            this.gbStatus = new System.Windows.Forms.GroupBox();
            this.pnlControl = new System.Windows.Forms.Panel();
            this.gbControl = new System.Windows.Forms.GroupBox();
            this.bVers = new System.Windows.Forms.Button();
            this.upTimer = new System.Windows.Forms.Timer(this.components);
            this.pnFaults.SuspendLayout();
            this.gbFaults.SuspendLayout();
            this.pnlMonitor.SuspendLayout();
            this.pnlControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnFaults
            // 
            this.pnFaults.Controls.Add(this.gbFaults);
            this.pnFaults.Location = new System.Drawing.Point(7, 38);
            this.pnFaults.Name = "pnFaults";
            this.pnFaults.Size = new System.Drawing.Size(98, 299);
            this.pnFaults.TabIndex = 2;
            // 
            // gbFaults
            // 
            this.gbFaults.Controls.Add(this.bReset);
            this.gbFaults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbFaults.Location = new System.Drawing.Point(0, 0);
            this.gbFaults.Name = "gbFaults";
            this.gbFaults.Size = new System.Drawing.Size(98, 299);
            this.gbFaults.TabIndex = 0;
            this.gbFaults.TabStop = false;
            this.gbFaults.Text = "Faults";
            // 
            // bReset
            // 
            this.bReset.AutoSize = true;
            this.bReset.Location = new System.Drawing.Point(12, 270);
            this.bReset.Name = "bReset";
            this.bReset.Size = new System.Drawing.Size(76, 23);
            this.bReset.TabIndex = 0;
            this.bReset.Text = "Reset Faults";
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new System.EventHandler(this.bReset_Click);
            // 
            // pnlMonitor
            // 
            this.pnlMonitor.Controls.Add(this.gbStatus);
            this.pnlMonitor.Location = new System.Drawing.Point(111, 9);
            this.pnlMonitor.Name = "pnlMonitor";
            this.pnlMonitor.Size = new System.Drawing.Size(324, 160);
            this.pnlMonitor.TabIndex = 3;
            // 
            // gbStatus
            // 
            this.gbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbStatus.Location = new System.Drawing.Point(0, 0);
            this.gbStatus.Name = "gbStatus";
            this.gbStatus.Size = new System.Drawing.Size(324, 160);
            this.gbStatus.TabIndex = 0;
            this.gbStatus.TabStop = false;
            this.gbStatus.Text = "Status";
            // 
            // pnlControl
            // 
            this.pnlControl.Controls.Add(this.gbControl);
            this.pnlControl.Location = new System.Drawing.Point(111, 177);
            this.pnlControl.Name = "pnlControl";
            this.pnlControl.Size = new System.Drawing.Size(324, 160);
            this.pnlControl.TabIndex = 4;
            // 
            // gbControl
            // 
            this.gbControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbControl.Location = new System.Drawing.Point(0, 0);
            this.gbControl.Name = "gbControl";
            this.gbControl.Size = new System.Drawing.Size(324, 160);
            this.gbControl.TabIndex = 0;
            this.gbControl.TabStop = false;
            this.gbControl.Text = "System Control";
            // 
            // bVers
            // 
            this.bVers.AutoSize = true;
            this.bVers.Location = new System.Drawing.Point(7, 9);
            this.bVers.Name = "bVers";
            this.bVers.Size = new System.Drawing.Size(98, 23);
            this.bVers.TabIndex = 0;
            this.bVers.Text = "Version Info...";
            this.bVers.UseVisualStyleBackColor = true;
            this.bVers.Click += new System.EventHandler(this.bVers_Click);
            // 
            // upTimer
            // 
            this.upTimer.Interval = 10;
            this.upTimer.Tick += new System.EventHandler(this.upTimer_Tick);
            // 
            // DashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(441, 345);
            this.Controls.Add(this.bVers);
            this.Controls.Add(this.pnlControl);
            this.Controls.Add(this.pnlMonitor);
            this.Controls.Add(this.pnFaults);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(449, 379);
            this.MinimumSize = new System.Drawing.Size(8, 379);
            this.Name = "DashForm";
            this.Text = "Dashboard";
            this.Load += new System.EventHandler(this.DashForm_Load);
            this.VisibleChanged += new System.EventHandler(this.DashForm_VisibleChanged);
            this.pnFaults.ResumeLayout(false);
            this.gbFaults.ResumeLayout(false);
            this.gbFaults.PerformLayout();
            this.pnlMonitor.ResumeLayout(false);
            this.pnlControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel pnFaults;
        private System.Windows.Forms.GroupBox gbFaults;
        private System.Windows.Forms.Button bReset;
        private System.Windows.Forms.Panel pnlMonitor;
        private System.Windows.Forms.GroupBox gbStatus;
        private System.Windows.Forms.Panel pnlControl;
        private System.Windows.Forms.GroupBox gbControl;
        private System.Windows.Forms.Button bVers;
        private System.Windows.Forms.Timer upTimer;
    }
}
