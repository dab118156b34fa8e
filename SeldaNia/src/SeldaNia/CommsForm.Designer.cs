namespace SeldaNia
{
    partial class CommsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommsForm));
            this.serPort = new System.IO.Ports.SerialPort(this.components);
            this.tabDevs = new System.Windows.Forms.TabControl();
            this.pnTabs = new System.Windows.Forms.Panel();
            this.bAdd = new System.Windows.Forms.Button();
            this.pnGlobButtons = new System.Windows.Forms.Panel();
            this.bDel = new System.Windows.Forms.Button();
            this.pnTabs.SuspendLayout();
            this.pnGlobButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabDevs
            // 
            this.tabDevs.Location = new System.Drawing.Point(3, 3);
            this.tabDevs.Name = "tabDevs";
            this.tabDevs.SelectedIndex = 0;
            this.tabDevs.Size = new System.Drawing.Size(305, 276);
            this.tabDevs.TabIndex = 0;
            // 
            // pnTabs
            // 
            this.pnTabs.Controls.Add(this.tabDevs);
            this.pnTabs.Location = new System.Drawing.Point(8, 12);
            this.pnTabs.Name = "pnTabs";
            this.pnTabs.Size = new System.Drawing.Size(311, 282);
            this.pnTabs.TabIndex = 1;
            // 
            // bAdd
            // 
            this.bAdd.Location = new System.Drawing.Point(117, 3);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(90, 25);
            this.bAdd.TabIndex = 1;
            this.bAdd.Text = "Add Target";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // pnGlobButtons
            // 
            this.pnGlobButtons.Controls.Add(this.bDel);
            this.pnGlobButtons.Controls.Add(this.bAdd);
            this.pnGlobButtons.Location = new System.Drawing.Point(8, 300);
            this.pnGlobButtons.Name = "pnGlobButtons";
            this.pnGlobButtons.Size = new System.Drawing.Size(311, 34);
            this.pnGlobButtons.TabIndex = 2;
            // 
            // bDel
            // 
            this.bDel.Enabled = false;
            this.bDel.Location = new System.Drawing.Point(213, 3);
            this.bDel.Name = "bDel";
            this.bDel.Size = new System.Drawing.Size(90, 25);
            this.bDel.TabIndex = 2;
            this.bDel.Text = "Delete Target";
            this.bDel.UseVisualStyleBackColor = true;
            this.bDel.Click += new System.EventHandler(this.bDel_Click);
            // 
            // CommsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 340);
            this.Controls.Add(this.pnGlobButtons);
            this.Controls.Add(this.pnTabs);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(336, 374);
            this.MinimumSize = new System.Drawing.Size(336, 374);
            this.Name = "CommsForm";
            this.Text = "Communication Settings";
            this.pnTabs.ResumeLayout(false);
            this.pnGlobButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.IO.Ports.SerialPort serPort;
        private System.Windows.Forms.TabControl tabDevs;
        private System.Windows.Forms.Panel pnTabs;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Panel pnGlobButtons;
        private System.Windows.Forms.Button bDel;
    }
}
