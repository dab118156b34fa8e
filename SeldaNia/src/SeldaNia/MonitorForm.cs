/*
 * Shows parameter rows in a grid and keeps a matching list of OzParamMonitor entries, linked by
 * the PID in the first column. GetChildInstance hands out one cached window. Closing only hides
 * that window, unless the MDI parent reports it is closing; in that case the form disposes itself,
 * which empties and nulls the list. Rename builds the caption, and the TargetName and MonitorName
 * setters keep it current by swapping the old name inside Text. Deleting grid rows removes the
 * monitors that share each deleted row's PID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OzParameterLib;
using SeldaNia.Classes;

namespace SeldaNia
{
    /// <summary>
    /// One monitor window per application, hidden rather than closed so its rows survive until the
    /// MDI parent itself shuts down.
    /// </summary>
    public class MonitorForm : Form
    {
        #region Private Properties
        private string m_DeviceName = "";
        private string m_MonitorName = "";
        /// <summary>
        /// Static cache read by GetChildInstance. The IsDisposed check there keeps a disposed
        /// window from being handed out again.
        /// </summary>
        private static MonitorForm m_MonitorForm;
        #endregion Private Properties

        #region Instance Methods
        public MonitorForm()
        {
            InitializeComponent();
            // The list starts empty. dgvStatus_RowsRemoved removes entries from it by PID.
            myMonitors = new List<OzParamMonitor>();
            // Each new window takes the next Id; Dispose decrements the shared counter, so Ids can
            // repeat after a window is disposed.
            myId = lastId++;
        }
        ~MonitorForm()
        {
            // The finalizer passes false, so lastId is not decremented and components is left
            // alone; only the monitor list is cleared and dropped.
            this.Dispose(false);
        }
        /// <summary>
        /// Returns the cached window, building a new one only when none exists yet or the last one
        /// has been disposed.
        /// </summary>
        public static MonitorForm GetChildInstance()
        {
            if (m_MonitorForm == null || m_MonitorForm.IsDisposed)
            {
                m_MonitorForm = new MonitorForm();
            }
            return m_MonitorForm;
        }
        #endregion Instance Methods

        #region Overrides

        protected override void OnClosing(CancelEventArgs e)
        {
            // Assumes the form is an MDI child of MainForm; the cast throws if MdiParent is null
            // or of another type.
            MainForm main = (MainForm)MdiParent;
            // override so it doesn't close, just hides - unless mainform is closing...
            if (!main.ParentClosingEvent)
            {
                // Cancelling keeps the window and its grid rows alive, so GetChildInstance returns
                // this same hidden instance next time.
                e.Cancel = true;
                this.Visible = false;
            }
            else
            {
                base.OnClosing(e);
                // Disposing here makes IsDisposed true, so the next GetChildInstance call builds a
                // fresh window.
                this.Dispose();
            }
        }
        /// <summary>
        /// Worked example: windows get Ids 0 and 1, leaving lastId at 2. Disposing one drops lastId
        /// to 1, so the next window also gets Id 1.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The counter is clamped at zero so repeated disposal cannot push it negative.
            if (disposing && --lastId < 0)
                lastId = 0;
            if (myMonitors != null)
                myMonitors.Clear();
            // After disposal the list is null, so handlers running later must not touch
            // myMonitors.
            myMonitors = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Properties
        /// <summary>
        /// Read-only; it is set once in the constructor from lastId.
        /// </summary>
        public int Id { get { return myId; } }
        /// <summary>
        /// Static, so one counter is shared by every MonitorForm.
        /// </summary>
        static int lastId = 0;
        private int myId;

        List<OzParamMonitor> myMonitors;
        #endregion Properties


        #region public methods
        /// <summary>
        /// An empty reply from the input box falls back to the title "Monitor"; the caption becomes
        /// "device : monitor".
        /// </summary>
        public void Rename(string targetName)
        {
            // The prompt's default reply is "Status", which is also the caption set in
            // InitializeComponent.
            string result = InputBox.Show("Enter title", "Name for Monitor window?", "Status");
            if (result.Length == 0)
                m_MonitorName = "Monitor";
            else
                m_MonitorName = result;
            // For example, targetName "Pump" with the reply "Flow" gives "Pump : Flow".
            Text = targetName + " : " + m_MonitorName;
            m_DeviceName = targetName;
        }
        public string TargetName
        {
            get { return m_DeviceName; }
            set {
                // Text.Replace swaps every occurrence of the old name, so a device name that also
                // appears inside the monitor name is changed there too.
                if (m_DeviceName.Length > 0)
                    Text = Text.Replace(m_DeviceName, value);
                // The field is stored even when the caption was not changed, so the next rename
                // can find this value in Text.
                m_DeviceName = value; }
        }
        public string MonitorName
        {
            get { return m_MonitorName; }
            set
            {
                // While the name is still empty there is nothing to replace, so only the field
                // changes and Text stays as it was.
                if (m_MonitorName.Length > 0)
                    Text = Text.Replace(m_MonitorName, value);
                m_MonitorName = value;
            }
        }
        #endregion public methods


        #region EventHandlers

        private void dgvStatus_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Drains the grid's queue of deleted rows; column 0 must hold a boxed int PID or the
            // cast throws.
            while (dgvStatus.DeletedRows.Count > 0)
            {
                DataGridViewRow dr = dgvStatus.DeletedRows.Dequeue();
                // Column 0 is dgColId, which holds the PID.
                int id = (int)dr.Cells[0].Value;
                // Walks backwards so RemoveAt does not shift entries still to be checked, and
                // drops every monitor sharing the PID.
                for (int i = myMonitors.Count - 1; i >= 0; i--)
                {
                    // Equal PIDs match, so several monitors entered under one PID all go when
                    // their row is deleted.
                    if (id == myMonitors[i].PID)
                    {
                        myMonitors.RemoveAt(i);
                    }
                }
            }
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
        }
        #endregion EventHandlres

        public string[] GetSessionConfig()
        {
            return null;

        }



        /// <summary>
        /// Holds designer components; these are disposed only when Dispose runs with disposing
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnDg;
        /// <summary>
        /// A DataGridViewHistory, whose DeletedRows queue the RowsRemoved handler empties.
        /// </summary>
        private SeldaNia.Classes.DataGridViewHistory dgvStatus;
        private System.Windows.Forms.Panel pnButtons;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.ComboBox cbData;
        /// <summary>
        /// The first column added in InitializeComponent, so it is Cells[0] in the RowsRemoved
        /// handler.
        /// </summary>
        private DataGridViewTextBoxColumn dgColId;
        private DataGridViewCheckBoxColumn dgColUpdate;
        private DataGridViewComboBoxColumn dgColRate;
        private DataGridViewTextBoxColumn dgColName;
        private DataGridViewComboBoxColumn dgColDataType;
        private DataGridViewTextBoxColumn dgColValue;
        private DataGridViewTextBoxColumn dgColUnit;
        private DataGridViewCheckBoxColumn dgColGraph;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorForm));
            this.pnDg = new System.Windows.Forms.Panel();
            this.dgvStatus = new SeldaNia.Classes.DataGridViewHistory();
            this.dgColId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColUpdate = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgColRate = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgColName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColDataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgColValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgColGraph = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.pnButtons = new System.Windows.Forms.Panel();
            this.bAdd = new System.Windows.Forms.Button();
            this.cbData = new System.Windows.Forms.ComboBox();
            this.pnDg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).BeginInit();
            this.pnButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnDg
            // 
            this.pnDg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnDg.Controls.Add(this.dgvStatus);
            this.pnDg.Location = new System.Drawing.Point(12, 3);
            this.pnDg.Name = "pnDg";
            this.pnDg.Size = new System.Drawing.Size(594, 249);
            this.pnDg.TabIndex = 0;
            // 
            // dgvStatus
            // 
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            this.dgvStatus.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvStatus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgColId,
            this.dgColUpdate,
            this.dgColRate,
            this.dgColName,
            this.dgColDataType,
            this.dgColValue,
            this.dgColUnit,
            this.dgColGraph});
            this.dgvStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvStatus.Location = new System.Drawing.Point(0, 0);
            this.dgvStatus.Name = "dgvStatus";
            this.dgvStatus.Size = new System.Drawing.Size(594, 249);
            this.dgvStatus.TabIndex = 0;
            this.dgvStatus.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvStatus_RowsRemoved);
            // 
            // dgColId
            // 
            this.dgColId.HeaderText = "Id";
            this.dgColId.Name = "dgColId";
            this.dgColId.Width = 50;
            // 
            // dgColUpdate
            // 
            this.dgColUpdate.HeaderText = "Update";
            this.dgColUpdate.Name = "dgColUpdate";
            this.dgColUpdate.Width = 50;
            // 
            // dgColRate
            // 
            this.dgColRate.HeaderText = "Rate";
            this.dgColRate.Name = "dgColRate";
            this.dgColRate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgColRate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dgColRate.Width = 80;
            // 
            // dgColName
            // 
            this.dgColName.HeaderText = "Name";
            this.dgColName.Name = "dgColName";
            this.dgColName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgColName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dgColDataType
            // 
            this.dgColDataType.HeaderText = "Data Type";
            this.dgColDataType.Name = "dgColDataType";
            this.dgColDataType.Width = 70;
            // 
            // dgColValue
            // 
            this.dgColValue.HeaderText = "Value";
            this.dgColValue.Name = "dgColValue";
            // 
            // dgColUnit
            // 
            this.dgColUnit.HeaderText = "Units";
            this.dgColUnit.Name = "dgColUnit";
            this.dgColUnit.Width = 50;
            // 
            // dgColGraph
            // 
            this.dgColGraph.HeaderText = "Graph";
            this.dgColGraph.Name = "dgColGraph";
            this.dgColGraph.Width = 50;
            // 
            // pnButtons
            // 
            this.pnButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pnButtons.Controls.Add(this.bAdd);
            this.pnButtons.Controls.Add(this.cbData);
            this.pnButtons.Location = new System.Drawing.Point(81, 259);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.Size = new System.Drawing.Size(525, 26);
            this.pnButtons.TabIndex = 1;
            // 
            // bAdd
            // 
            this.bAdd.Location = new System.Drawing.Point(444, 3);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(78, 22);
            this.bAdd.TabIndex = 1;
            this.bAdd.Text = "Add...";
            this.bAdd.UseVisualStyleBackColor = true;
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // cbData
            // 
            this.cbData.FormattingEnabled = true;
            this.cbData.Location = new System.Drawing.Point(317, 3);
            this.cbData.Name = "cbData";
            this.cbData.Size = new System.Drawing.Size(124, 21);
            this.cbData.TabIndex = 0;
            // 
            // MonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(619, 291);
            this.Controls.Add(this.pnButtons);
            this.Controls.Add(this.pnDg);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(420, 275);
            this.Name = "MonitorForm";
            this.Text = "Status";
            this.pnDg.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).EndInit();
            this.pnButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
