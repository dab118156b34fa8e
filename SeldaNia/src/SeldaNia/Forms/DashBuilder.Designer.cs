namespace SeldaNia.Forms
{
    partial class DashBuilder
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlDelete = new System.Windows.Forms.Panel();
            this.gbDel = new System.Windows.Forms.GroupBox();
            this.cblDelete = new System.Windows.Forms.CheckedListBox();
            this.Delete = new System.Windows.Forms.Button();
            this.pnlAdd = new System.Windows.Forms.Panel();
            this.gbAdd = new System.Windows.Forms.GroupBox();
            this.cbParm = new System.Windows.Forms.ComboBox();
            this.lblParm = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.pnlMon = new System.Windows.Forms.Panel();
            this.udStep = new System.Windows.Forms.NumericUpDown();
            this.udDec = new System.Windows.Forms.NumericUpDown();
            this.lblStep = new System.Windows.Forms.Label();
            this.lblDec = new System.Windows.Forms.Label();
            this.txtBut = new System.Windows.Forms.TextBox();
            this.lblBut = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.lblMin = new System.Windows.Forms.Label();
            this.cbProg = new System.Windows.Forms.CheckBox();
            this.txtMax = new System.Windows.Forms.TextBox();
            this.lblMax = new System.Windows.Forms.Label();
            this.txtInit = new System.Windows.Forms.TextBox();
            this.lblValue = new System.Windows.Forms.Label();
            this.bAdd = new System.Windows.Forms.Button();
            this.lblType = new System.Windows.Forms.Label();
            this.cbTypes = new System.Windows.Forms.ComboBox();
            this.bCancel = new System.Windows.Forms.Button();
            this.pnlDelete.SuspendLayout();
            this.gbDel.SuspendLayout();
            this.pnlAdd.SuspendLayout();
            this.gbAdd.SuspendLayout();
            this.pnlMon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udStep)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udDec)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlDelete
            // 
            this.pnlDelete.Controls.Add(this.gbDel);
            this.pnlDelete.Location = new System.Drawing.Point(9, 12);
            this.pnlDelete.Name = "pnlDelete";
            this.pnlDelete.Size = new System.Drawing.Size(146, 327);
            this.pnlDelete.TabIndex = 0;
            // 
            // gbDel
            // 
            this.gbDel.Controls.Add(this.cblDelete);
            this.gbDel.Controls.Add(this.Delete);
            this.gbDel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDel.Location = new System.Drawing.Point(0, 0);
            this.gbDel.Name = "gbDel";
            this.gbDel.Size = new System.Drawing.Size(146, 327);
            this.gbDel.TabIndex = 7;
            this.gbDel.TabStop = false;
            // 
            // cblDelete
            // 
            this.cblDelete.CheckOnClick = true;
            this.cblDelete.FormattingEnabled = true;
            this.cblDelete.HorizontalScrollbar = true;
            this.cblDelete.Location = new System.Drawing.Point(6, 17);
            this.cblDelete.Name = "cblDelete";
            this.cblDelete.Size = new System.Drawing.Size(133, 274);
            this.cblDelete.TabIndex = 0;
            // 
            // Delete
            // 
            this.Delete.Location = new System.Drawing.Point(65, 297);
            this.Delete.Name = "Delete";
            this.Delete.Size = new System.Drawing.Size(75, 23);
            this.Delete.TabIndex = 1;
            this.Delete.Text = "Delete";
            this.Delete.UseVisualStyleBackColor = true;
            this.Delete.Click += new System.EventHandler(this.Delete_Click);
            // 
            // pnlAdd
            // 
            this.pnlAdd.Controls.Add(this.gbAdd);
            this.pnlAdd.Location = new System.Drawing.Point(161, 12);
            this.pnlAdd.Name = "pnlAdd";
            this.pnlAdd.Size = new System.Drawing.Size(268, 327);
            this.pnlAdd.TabIndex = 1;
            // 
            // gbAdd
            // 
            this.gbAdd.Controls.Add(this.cbParm);
            this.gbAdd.Controls.Add(this.lblParm);
            this.gbAdd.Controls.Add(this.txtName);
            this.gbAdd.Controls.Add(this.lblName);
            this.gbAdd.Controls.Add(this.pnlMon);
            this.gbAdd.Controls.Add(this.bAdd);
            this.gbAdd.Controls.Add(this.lblType);
            this.gbAdd.Controls.Add(this.cbTypes);
            this.gbAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbAdd.Location = new System.Drawing.Point(0, 0);
            this.gbAdd.Name = "gbAdd";
            this.gbAdd.Size = new System.Drawing.Size(268, 327);
            this.gbAdd.TabIndex = 6;
            this.gbAdd.TabStop = false;
            // 
            // cbParm
            // 
            this.cbParm.DropDownWidth = 200;
            this.cbParm.FormattingEnabled = true;
            this.cbParm.Location = new System.Drawing.Point(81, 42);
            this.cbParm.MaxDropDownItems = 10;
            this.cbParm.Name = "cbParm";
            this.cbParm.Size = new System.Drawing.Size(178, 21);
            this.cbParm.TabIndex = 3;
            this.cbParm.SelectedIndexChanged += new System.EventHandler(this.cbParm_SelectedIndexChanged);
            // 
            // lblParm
            // 
            this.lblParm.AutoSize = true;
            this.lblParm.Location = new System.Drawing.Point(6, 45);
            this.lblParm.Name = "lblParm";
            this.lblParm.Size = new System.Drawing.Size(58, 13);
            this.lblParm.TabIndex = 9;
            this.lblParm.Text = "Parameter:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(81, 72);
            this.txtName.MaxLength = 100;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(178, 20);
            this.txtName.TabIndex = 4;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(6, 75);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(38, 13);
            this.lblName.TabIndex = 7;
            this.lblName.Text = "Name:";
            // 
            // pnlMon
            // 
            this.pnlMon.Controls.Add(this.udStep);
            this.pnlMon.Controls.Add(this.udDec);
            this.pnlMon.Controls.Add(this.lblStep);
            this.pnlMon.Controls.Add(this.lblDec);
            this.pnlMon.Controls.Add(this.txtBut);
            this.pnlMon.Controls.Add(this.lblBut);
            this.pnlMon.Controls.Add(this.txtMin);
            this.pnlMon.Controls.Add(this.lblMin);
            this.pnlMon.Controls.Add(this.cbProg);
            this.pnlMon.Controls.Add(this.txtMax);
            this.pnlMon.Controls.Add(this.lblMax);
            this.pnlMon.Controls.Add(this.txtInit);
            this.pnlMon.Controls.Add(this.lblValue);
            this.pnlMon.Enabled = false;
            this.pnlMon.Location = new System.Drawing.Point(6, 98);
            this.pnlMon.Name = "pnlMon";
            this.pnlMon.Size = new System.Drawing.Size(256, 190);
            this.pnlMon.TabIndex = 6;
            // 
            // udStep
            // 
            this.udStep.Location = new System.Drawing.Point(207, 142);
            this.udStep.Name = "udStep";
            this.udStep.Size = new System.Drawing.Size(46, 20);
            this.udStep.TabIndex = 10;
            // 
            // udDec
            // 
            this.udDec.Location = new System.Drawing.Point(207, 116);
            this.udDec.Name = "udDec";
            this.udDec.Size = new System.Drawing.Size(46, 20);
            this.udDec.TabIndex = 9;
            this.udDec.ValueChanged += new System.EventHandler(this.udDec_ValueChanged);
            // 
            // lblStep
            // 
            this.lblStep.AutoSize = true;
            this.lblStep.Location = new System.Drawing.Point(4, 144);
            this.lblStep.Name = "lblStep";
            this.lblStep.Size = new System.Drawing.Size(52, 13);
            this.lblStep.TabIndex = 20;
            this.lblStep.Text = "Step Size";
            // 
            // lblDec
            // 
            this.lblDec.AutoSize = true;
            this.lblDec.Location = new System.Drawing.Point(4, 118);
            this.lblDec.Name = "lblDec";
            this.lblDec.Size = new System.Drawing.Size(83, 13);
            this.lblDec.TabIndex = 19;
            this.lblDec.Text = "Decimal Places:";
            // 
            // txtBut
            // 
            this.txtBut.Location = new System.Drawing.Point(75, 86);
            this.txtBut.MaxLength = 20;
            this.txtBut.Name = "txtBut";
            this.txtBut.Size = new System.Drawing.Size(178, 20);
            this.txtBut.TabIndex = 8;
            // 
            // lblBut
            // 
            this.lblBut.AutoSize = true;
            this.lblBut.Location = new System.Drawing.Point(4, 89);
            this.lblBut.Name = "lblBut";
            this.lblBut.Size = new System.Drawing.Size(65, 13);
            this.lblBut.TabIndex = 17;
            this.lblBut.Text = "Button Text:";
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(75, 34);
            this.txtMin.MaxLength = 100;
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(178, 20);
            this.txtMin.TabIndex = 6;
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Location = new System.Drawing.Point(4, 37);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(57, 13);
            this.lblMin.TabIndex = 15;
            this.lblMin.Text = "Min Value:";
            // 
            // cbProg
            // 
            this.cbProg.AutoSize = true;
            this.cbProg.Location = new System.Drawing.Point(137, 168);
            this.cbProg.Name = "cbProg";
            this.cbProg.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cbProg.Size = new System.Drawing.Size(116, 17);
            this.cbProg.TabIndex = 11;
            this.cbProg.Text = "Show Progress Bar";
            this.cbProg.UseVisualStyleBackColor = true;
            // 
            // txtMax
            // 
            this.txtMax.Location = new System.Drawing.Point(75, 60);
            this.txtMax.MaxLength = 100;
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(178, 20);
            this.txtMax.TabIndex = 7;
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Location = new System.Drawing.Point(4, 63);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(60, 13);
            this.lblMax.TabIndex = 12;
            this.lblMax.Text = "Max Value:";
            // 
            // txtInit
            // 
            this.txtInit.Location = new System.Drawing.Point(75, 8);
            this.txtInit.MaxLength = 100;
            this.txtInit.Name = "txtInit";
            this.txtInit.Size = new System.Drawing.Size(178, 20);
            this.txtInit.TabIndex = 5;
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(4, 11);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(48, 13);
            this.lblValue.TabIndex = 11;
            this.lblValue.Text = "Value(s):";
            // 
            // bAdd
            // 
            this.bAdd.Location = new System.Drawing.Point(187, 297);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(75, 23);
            this.bAdd.TabIndex = 12;
            this.bAdd.Text = "Add";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(6, 16);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(34, 13);
            this.lblType.TabIndex = 5;
            this.lblType.Text = "Type:";
            // 
            // cbTypes
            // 
            this.cbTypes.FormattingEnabled = true;
            this.cbTypes.Location = new System.Drawing.Point(81, 13);
            this.cbTypes.Name = "cbTypes";
            this.cbTypes.Size = new System.Drawing.Size(178, 21);
            this.cbTypes.TabIndex = 2;
            this.cbTypes.SelectedIndexChanged += new System.EventHandler(this.cbTypes_SelectedIndexChanged);
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(348, 356);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 13;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // DashBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(436, 388);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.pnlAdd);
            this.Controls.Add(this.pnlDelete);
            this.Name = "DashBuilder";
            this.Text = "DashBuilder";
            this.pnlDelete.ResumeLayout(false);
            this.gbDel.ResumeLayout(false);
            this.pnlAdd.ResumeLayout(false);
            this.gbAdd.ResumeLayout(false);
            this.gbAdd.PerformLayout();
            this.pnlMon.ResumeLayout(false);
            this.pnlMon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udStep)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udDec)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlDelete;
        private System.Windows.Forms.CheckedListBox cblDelete;
        private System.Windows.Forms.Button Delete;
        private System.Windows.Forms.Panel pnlAdd;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.ComboBox cbTypes;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.GroupBox gbDel;
        private System.Windows.Forms.GroupBox gbAdd;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Panel pnlMon;
        private System.Windows.Forms.ComboBox cbParm;
        private System.Windows.Forms.Label lblParm;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtMax;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.TextBox txtInit;
        private System.Windows.Forms.Label lblValue;
        private System.Windows.Forms.TextBox txtMin;
        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.CheckBox cbProg;
        private System.Windows.Forms.TextBox txtBut;
        private System.Windows.Forms.Label lblBut;
        private System.Windows.Forms.NumericUpDown udStep;
        private System.Windows.Forms.NumericUpDown udDec;
        private System.Windows.Forms.Label lblStep;
        private System.Windows.Forms.Label lblDec;
    }
}
