namespace SeldaNia
{
    partial class ConfigForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::SeldaNia.ConfigForm));
            this.pnData = new System.Windows.Forms.Panel();
            this.dgvConfig = new global::SeldaNia.Classes.DataGridViewHistory();
            this.dgColId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColDataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColFunc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColNewValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColRealValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColDefault = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColMin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColMax = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColAccess = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bWrite = new System.Windows.Forms.Button();
            this.bSave = new System.Windows.Forms.Button();
            this.bLoad = new System.Windows.Forms.Button();
            this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
            this.dlgSave = new System.Windows.Forms.SaveFileDialog();
            this.pnBtLeft = new System.Windows.Forms.Panel();
            this.bReload = new System.Windows.Forms.Button();
            this.bReset = new System.Windows.Forms.Button();
            this.pnBtRight = new System.Windows.Forms.Panel();
            this.lblFile = new System.Windows.Forms.Label();
            this.lblCfg = new System.Windows.Forms.Label();
            this.pnlSort = new System.Windows.Forms.Panel();
            this.gbSort = new System.Windows.Forms.GroupBox();
            this.cbSelect = new System.Windows.Forms.CheckBox();
            this.rbShowFilter = new System.Windows.Forms.RadioButton();
            this.cbList = new System.Windows.Forms.CheckedListBox();
            this.rbCustom = new System.Windows.Forms.RadioButton();
            this.txtShowFilter = new System.Windows.Forms.TextBox();
            this.txtHideFilter = new System.Windows.Forms.TextBox();
            this.rbHideFilter = new System.Windows.Forms.RadioButton();
            this.pnlPw = new System.Windows.Forms.Panel();
            this.txtPw = new System.Windows.Forms.TextBox();
            this.lblRebooting = new System.Windows.Forms.Label();
            this.lblPw = new System.Windows.Forms.Label();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.bgStop = new System.ComponentModel.BackgroundWorker();
            this.cmxDgv = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmxHex = new System.Windows.Forms.ToolStripMenuItem();
            this.pnData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConfig)).BeginInit();
            this.pnBtLeft.SuspendLayout();
            this.pnBtRight.SuspendLayout();
            this.pnlSort.SuspendLayout();
            this.gbSort.SuspendLayout();
            this.pnlPw.SuspendLayout();
            this.cmxDgv.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnData
            // 
            this.pnData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnData.AutoSize = true;
            this.pnData.Controls.Add(this.dgvConfig);
            this.pnData.Location = new System.Drawing.Point(12, 12);
            this.pnData.MaximumSize = new System.Drawing.Size(875, 0);
            this.pnData.MinimumSize = new System.Drawing.Size(658, 388);
            this.pnData.Name = "pnData";
            this.pnData.Size = new System.Drawing.Size(658, 388);
            this.pnData.TabIndex = 0;
            // 
            // dgvConfig
            // 
            this.dgvConfig.AllowUserToAddRows = false;
            this.dgvConfig.AllowUserToResizeRows = false;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.LightGray;
            this.dgvConfig.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle5;
            this.dgvConfig.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConfig.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgColId,
            this.dgColDataType,
            this.dgColName,
            this.dgColFunc,
            this.dgColNewValue,
            this.dgColRealValue,
            this.dgColUnit,
            this.dgColDefault,
            this.dgColMin,
            this.dgColMax,
            this.dgColAccess});
            this.dgvConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvConfig.Location = new System.Drawing.Point(0, 0);
            this.dgvConfig.Name = "dgvConfig";
            this.dgvConfig.Size = new System.Drawing.Size(658, 388);
            this.dgvConfig.TabIndex = 0;
            this.dgvConfig.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvConfig_CellBeginEdit);
            this.dgvConfig.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvConfig_CellClick);
            this.dgvConfig.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvConfig_CellEndEdit);
            this.dgvConfig.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvConfig_CellValidated);
            this.dgvConfig.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvConfig_RowsRemoved);
            this.dgvConfig.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgvConfig_MouseUp);
            this.dgvConfig.Resize += new System.EventHandler(this.dgvConfig_Resize);
            // 
            // dgColId
            // 
            this.dgColId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgColId.HeaderText = "PID";
            this.dgColId.Name = "dgColId";
            this.dgColId.ReadOnly = true;
            this.dgColId.Width = 50;
            // 
            // dgColDataType
            // 
            this.dgColDataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColDataType.HeaderText = "Data Type";
            this.dgColDataType.MinimumWidth = 40;
            this.dgColDataType.Name = "dgColDataType";
            this.dgColDataType.ReadOnly = true;
            this.dgColDataType.Width = 40;
            // 
            // dgColName
            // 
            this.dgColName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColName.HeaderText = "Name";
            this.dgColName.MinimumWidth = 50;
            this.dgColName.Name = "dgColName";
            this.dgColName.ReadOnly = true;
            this.dgColName.Width = 50;
            // 
            // dgColFunc
            // 
            this.dgColFunc.HeaderText = "Description";
            this.dgColFunc.MinimumWidth = 100;
            this.dgColFunc.Name = "dgColFunc";
            this.dgColFunc.ReadOnly = true;
            this.dgColFunc.Width = 223;
            // 
            // dgColNewValue
            // 
            this.dgColNewValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.dgColNewValue.HeaderText = "User\'s Value";
            this.dgColNewValue.Name = "dgColNewValue";
            this.dgColNewValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgColNewValue.Width = 72;
            // 
            // dgColRealValue
            // 
            this.dgColRealValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.dgColRealValue.HeaderText = "Target\'s Value";
            this.dgColRealValue.Name = "dgColRealValue";
            this.dgColRealValue.ReadOnly = true;
            this.dgColRealValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgColRealValue.Width = 81;
            // 
            // dgColUnit
            // 
            this.dgColUnit.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgColUnit.HeaderText = "Units";
            this.dgColUnit.Name = "dgColUnit";
            this.dgColUnit.ReadOnly = true;
            this.dgColUnit.Width = 56;
            // 
            // dgColDefault
            // 
            this.dgColDefault.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColDefault.HeaderText = "Default";
            this.dgColDefault.MinimumWidth = 20;
            this.dgColDefault.Name = "dgColDefault";
            this.dgColDefault.ReadOnly = true;
            this.dgColDefault.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgColDefault.Width = 20;
            // 
            // dgColMin
            // 
            this.dgColMin.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColMin.HeaderText = "Min";
            this.dgColMin.Name = "dgColMin";
            this.dgColMin.ReadOnly = true;
            this.dgColMin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgColMin.Width = 5;
            // 
            // dgColMax
            // 
            this.dgColMax.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColMax.HeaderText = "Max";
            this.dgColMax.Name = "dgColMax";
            this.dgColMax.ReadOnly = true;
            this.dgColMax.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgColMax.Width = 5;
            // 
            // dgColAccess
            // 
            this.dgColAccess.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.dgColAccess.HeaderText = "Access";
            this.dgColAccess.MinimumWidth = 45;
            this.dgColAccess.Name = "dgColAccess";
            this.dgColAccess.ReadOnly = true;
            this.dgColAccess.Width = 45;
            // 
            // bWrite
            // 
            this.bWrite.Location = new System.Drawing.Point(4, 6);
            this.bWrite.Name = "bWrite";
            this.bWrite.Size = new System.Drawing.Size(100, 23);
            this.bWrite.TabIndex = 1;
            this.bWrite.Text = "Write All";
            this.bWrite.UseVisualStyleBackColor = true;
            this.bWrite.Click += new System.EventHandler(this.bWrite_Click);
            // 
            // bSave
            // 
            this.bSave.Location = new System.Drawing.Point(110, 34);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(100, 23);
            this.bSave.TabIndex = 2;
            this.bSave.Text = "Save To File";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // bLoad
            // 
            this.bLoad.Location = new System.Drawing.Point(3, 34);
            this.bLoad.Name = "bLoad";
            this.bLoad.Size = new System.Drawing.Size(100, 23);
            this.bLoad.TabIndex = 3;
            this.bLoad.Text = "Open  File";
            this.bLoad.UseVisualStyleBackColor = true;
            this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
            // 
            // dlgOpen
            // 
            this.dlgOpen.FileName = "openFileDialog1";
            // 
            // pnBtLeft
            // 
            this.pnBtLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnBtLeft.Controls.Add(this.bReload);
            this.pnBtLeft.Controls.Add(this.bReset);
            this.pnBtLeft.Controls.Add(this.bWrite);
            this.pnBtLeft.Location = new System.Drawing.Point(12, 406);
            this.pnBtLeft.Name = "pnBtLeft";
            this.pnBtLeft.Size = new System.Drawing.Size(213, 63);
            this.pnBtLeft.TabIndex = 2;
            // 
            // bReload
            // 
            this.bReload.Location = new System.Drawing.Point(109, 6);
            this.bReload.Name = "bReload";
            this.bReload.Size = new System.Drawing.Size(100, 49);
            this.bReload.TabIndex = 3;
            this.bReload.Text = "Load New Values (Reset Device)";
            this.bReload.UseVisualStyleBackColor = true;
            this.bReload.Click += new System.EventHandler(this.bReload_Click);
            // 
            // bReset
            // 
            this.bReset.Location = new System.Drawing.Point(4, 32);
            this.bReset.Name = "bReset";
            this.bReset.Size = new System.Drawing.Size(100, 23);
            this.bReset.TabIndex = 2;
            this.bReset.Text = "Reset Defaults";
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new System.EventHandler(this.bReset_Click);
            // 
            // pnBtRight
            // 
            this.pnBtRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnBtRight.Controls.Add(this.lblFile);
            this.pnBtRight.Controls.Add(this.lblCfg);
            this.pnBtRight.Controls.Add(this.bSave);
            this.pnBtRight.Controls.Add(this.bLoad);
            this.pnBtRight.Location = new System.Drawing.Point(450, 406);
            this.pnBtRight.Name = "pnBtRight";
            this.pnBtRight.Size = new System.Drawing.Size(220, 63);
            this.pnBtRight.TabIndex = 5;
            // 
            // lblFile
            // 
            this.lblFile.AutoEllipsis = true;
            this.lblFile.Location = new System.Drawing.Point(30, 11);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(180, 13);
            this.lblFile.TabIndex = 5;
            this.lblFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCfg
            // 
            this.lblCfg.AutoSize = true;
            this.lblCfg.Location = new System.Drawing.Point(3, 11);
            this.lblCfg.Name = "lblCfg";
            this.lblCfg.Size = new System.Drawing.Size(26, 13);
            this.lblCfg.TabIndex = 4;
            this.lblCfg.Text = "File:";
            // 
            // pnlSort
            // 
            this.pnlSort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSort.AutoSize = true;
            this.pnlSort.Controls.Add(this.gbSort);
            this.pnlSort.Location = new System.Drawing.Point(673, 12);
            this.pnlSort.Name = "pnlSort";
            this.pnlSort.Size = new System.Drawing.Size(147, 457);
            this.pnlSort.TabIndex = 6;
            // 
            // gbSort
            // 
            this.gbSort.Controls.Add(this.cbSelect);
            this.gbSort.Controls.Add(this.rbShowFilter);
            this.gbSort.Controls.Add(this.cbList);
            this.gbSort.Controls.Add(this.rbCustom);
            this.gbSort.Controls.Add(this.txtShowFilter);
            this.gbSort.Controls.Add(this.txtHideFilter);
            this.gbSort.Controls.Add(this.rbHideFilter);
            this.gbSort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSort.Location = new System.Drawing.Point(0, 0);
            this.gbSort.Name = "gbSort";
            this.gbSort.Size = new System.Drawing.Size(147, 457);
            this.gbSort.TabIndex = 8;
            this.gbSort.TabStop = false;
            this.gbSort.Text = "Sort Options";
            this.gbSort.Resize += new System.EventHandler(this.gbSort_Resize);
            // 
            // cbSelect
            // 
            this.cbSelect.AutoSize = true;
            this.cbSelect.Checked = true;
            this.cbSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSelect.Location = new System.Drawing.Point(18, 428);
            this.cbSelect.Name = "cbSelect";
            this.cbSelect.Size = new System.Drawing.Size(117, 17);
            this.cbSelect.TabIndex = 7;
            this.cbSelect.Tag = "\"user\"";
            this.cbSelect.Text = "Select/Deselect All";
            this.cbSelect.UseVisualStyleBackColor = true;
            this.cbSelect.CheckedChanged += new System.EventHandler(this.cbSelect_CheckedChanged);
            // 
            // rbShowFilter
            // 
            this.rbShowFilter.AutoSize = true;
            this.rbShowFilter.Location = new System.Drawing.Point(6, 18);
            this.rbShowFilter.Name = "rbShowFilter";
            this.rbShowFilter.Size = new System.Drawing.Size(80, 17);
            this.rbShowFilter.TabIndex = 1;
            this.rbShowFilter.Text = "Show Filter:";
            this.rbShowFilter.UseVisualStyleBackColor = true;
            this.rbShowFilter.CheckedChanged += new System.EventHandler(this.rbShowFilter_CheckedChanged);
            // 
            // cbList
            // 
            this.cbList.FormattingEnabled = true;
            this.cbList.HorizontalScrollbar = true;
            this.cbList.Location = new System.Drawing.Point(23, 139);
            this.cbList.Name = "cbList";
            this.cbList.Size = new System.Drawing.Size(112, 274);
            this.cbList.TabIndex = 6;
            this.cbList.Tag = "user";
            this.cbList.Click += new System.EventHandler(this.cbList_Click);
            this.cbList.SelectedIndexChanged += new System.EventHandler(this.cbList_SelectedIndexChanged);
            // 
            // rbCustom
            // 
            this.rbCustom.AutoSize = true;
            this.rbCustom.Checked = true;
            this.rbCustom.Location = new System.Drawing.Point(6, 116);
            this.rbCustom.Name = "rbCustom";
            this.rbCustom.Size = new System.Drawing.Size(63, 17);
            this.rbCustom.TabIndex = 5;
            this.rbCustom.TabStop = true;
            this.rbCustom.Text = "Custom:";
            this.rbCustom.UseVisualStyleBackColor = true;
            this.rbCustom.CheckedChanged += new System.EventHandler(this.rbCustom_CheckedChanged);
            // 
            // txtShowFilter
            // 
            this.txtShowFilter.Enabled = false;
            this.txtShowFilter.Location = new System.Drawing.Point(23, 41);
            this.txtShowFilter.Name = "txtShowFilter";
            this.txtShowFilter.Size = new System.Drawing.Size(112, 20);
            this.txtShowFilter.TabIndex = 2;
            this.txtShowFilter.TextChanged += new System.EventHandler(this.txtShowFilter_TextChanged);
            // 
            // txtHideFilter
            // 
            this.txtHideFilter.Enabled = false;
            this.txtHideFilter.Location = new System.Drawing.Point(23, 90);
            this.txtHideFilter.Name = "txtHideFilter";
            this.txtHideFilter.Size = new System.Drawing.Size(112, 20);
            this.txtHideFilter.TabIndex = 4;
            this.txtHideFilter.TextChanged += new System.EventHandler(this.txtHideFilter_TextChanged);
            // 
            // rbHideFilter
            // 
            this.rbHideFilter.AutoSize = true;
            this.rbHideFilter.Location = new System.Drawing.Point(6, 67);
            this.rbHideFilter.Name = "rbHideFilter";
            this.rbHideFilter.Size = new System.Drawing.Size(75, 17);
            this.rbHideFilter.TabIndex = 3;
            this.rbHideFilter.Text = "Hide Filter:";
            this.rbHideFilter.UseVisualStyleBackColor = true;
            this.rbHideFilter.CheckedChanged += new System.EventHandler(this.rbHideFilter_CheckedChanged);
            // 
            // pnlPw
            // 
            this.pnlPw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlPw.Controls.Add(this.txtPw);
            this.pnlPw.Controls.Add(this.lblRebooting);
            this.pnlPw.Controls.Add(this.lblPw);
            this.pnlPw.Location = new System.Drawing.Point(231, 406);
            this.pnlPw.Name = "pnlPw";
            this.pnlPw.Size = new System.Drawing.Size(213, 63);
            this.pnlPw.TabIndex = 7;
            // 
            // txtPw
            // 
            this.txtPw.Location = new System.Drawing.Point(65, 34);
            this.txtPw.MaxLength = 4;
            this.txtPw.Name = "txtPw";
            this.txtPw.Size = new System.Drawing.Size(144, 20);
            this.txtPw.TabIndex = 1;
            this.txtPw.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtPw.WordWrap = false;
            // 
            // lblRebooting
            // 
            this.lblRebooting.AutoSize = true;
            this.lblRebooting.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.lblRebooting.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRebooting.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblRebooting.Location = new System.Drawing.Point(3, 11);
            this.lblRebooting.Name = "lblRebooting";
            this.lblRebooting.Size = new System.Drawing.Size(122, 13);
            this.lblRebooting.TabIndex = 8;
            this.lblRebooting.Text = "Rebooting Target ...";
            this.lblRebooting.Visible = false;
            // 
            // lblPw
            // 
            this.lblPw.AutoSize = true;
            this.lblPw.Location = new System.Drawing.Point(3, 37);
            this.lblPw.Name = "lblPw";
            this.lblPw.Size = new System.Drawing.Size(56, 13);
            this.lblPw.TabIndex = 0;
            this.lblPw.Text = "Password:";
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // bgStop
            // 
            this.bgStop.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgStop_DoWork);
            this.bgStop.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgStop_RunWorkerCompleted);
            // 
            // cmxDgv
            // 
            this.cmxDgv.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmxHex});
            this.cmxDgv.Name = "cmxDgv";
            this.cmxDgv.Size = new System.Drawing.Size(127, 26);
            // 
            // cmxHex
            // 
            this.cmxHex.CheckOnClick = true;
            this.cmxHex.Name = "cmxHex";
            this.cmxHex.Size = new System.Drawing.Size(126, 22);
            this.cmxHex.Text = "Show Hex";
            this.cmxHex.CheckedChanged += new System.EventHandler(this.cmxHex_CheckedChanged);
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(830, 475);
            this.Controls.Add(this.pnlSort);
            this.Controls.Add(this.pnBtRight);
            this.Controls.Add(this.pnlPw);
            this.Controls.Add(this.pnBtLeft);
            this.Controls.Add(this.pnData);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(838, 464);
            this.Name = "ConfigForm";
            this.Text = "Target Configuration";
            this.Resize += new System.EventHandler(this.ConfigForm_Resize);
            this.pnData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvConfig)).EndInit();
            this.pnBtLeft.ResumeLayout(false);
            this.pnBtRight.ResumeLayout(false);
            this.pnBtRight.PerformLayout();
            this.pnlSort.ResumeLayout(false);
            this.gbSort.ResumeLayout(false);
            this.gbSort.PerformLayout();
            this.pnlPw.ResumeLayout(false);
            this.pnlPw.PerformLayout();
            this.cmxDgv.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Panel pnData;
        private System.Windows.Forms.Button bSave;
        private System.Windows.Forms.Button bWrite;
        private SeldaNia.Classes.DataGridViewHistory dgvConfig;
        private System.Windows.Forms.Button bLoad;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
        private System.Windows.Forms.SaveFileDialog dlgSave;
        private System.Windows.Forms.Panel pnBtLeft;
        private System.Windows.Forms.Panel pnBtRight;
        private System.Windows.Forms.Panel pnlSort;
        private System.Windows.Forms.CheckedListBox cbList;
        private System.Windows.Forms.RadioButton rbHideFilter;
        private System.Windows.Forms.RadioButton rbShowFilter;
        private System.Windows.Forms.TextBox txtShowFilter;
        private System.Windows.Forms.TextBox txtHideFilter;
        private System.Windows.Forms.RadioButton rbCustom;
        private System.Windows.Forms.CheckBox cbSelect;
        private System.Windows.Forms.GroupBox gbSort;
        private System.Windows.Forms.Panel pnlPw;
        private System.Windows.Forms.Label lblPw;
        private System.Windows.Forms.Button bReload;
        private System.Windows.Forms.Button bReset;
        private System.Windows.Forms.Timer tmrUpdate;
        private System.Windows.Forms.Label lblCfg;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtPw;
        private System.ComponentModel.BackgroundWorker bgStop;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColId;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColDataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColFunc;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColNewValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColRealValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColUnit;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColDefault;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColMin;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColMax;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgColAccess;
        private System.Windows.Forms.ContextMenuStrip cmxDgv;
        private System.Windows.Forms.ToolStripMenuItem cmxHex;
        private System.Windows.Forms.Label lblRebooting;
    }
}
