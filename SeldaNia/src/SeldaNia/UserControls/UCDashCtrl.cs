using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using OzParameterLib;
using SeldaNia.Classes;

namespace SeldaNia.UserControls
{
    /// <summary>
    /// A 320×28 dashboard control row for one OzParamControl: its name on the left, an entry
    /// supplied by the subclass (UCDashCtrlCb: a choice, UCDashCtrlTxt: a number) in the middle,
    /// and on the right a button labelled with the parameter's ButtonText. Rows are stacked by
    /// DashForm with a 2 px overlap, so nothing is drawn in the bottom 2 px.
    /// The entry writes its value into the parameter whenever it changes, so rows without a
    /// button are current when another row with the same MessageId sends them. The button writes
    /// the value once more and then raises ActionButton with DashControlEventArgs(PId).
    /// Without ButtonText the button is hidden and the entry takes its place.
    /// </summary>
    public class UCDashCtrl : UserControl
    {
        #region Members
        private IContainer components = null;
        private Label lblName;
        private Button bAction;
        private OzParamControl myParam;

        /// <summary>
        /// Where the entry goes: x, y, width with the button, width without it, height.
        /// </summary>
        private const int EntryX = 136;
        private const int EntryY = 3;
        private const int EntryWidth = 100;
        private const int EntryWidthNoButton = 181;
        #endregion

        #region Events
        /// <summary>
        /// This delegate type shadows System.EventHandler inside this class and its subclasses.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised when the row's button is clicked, after the row's value has been written into
        /// Parameter. The arguments are a DashControlEventArgs carrying PId.
        /// </summary>
        public event EventHandler ActionButton;
        #endregion

        #region Constructors
        protected UCDashCtrl(OzParamControl param)
            : base()
        {
            if (param == null)
            {
                throw new ArgumentNullException("param");
            }

            InitializeComponent();

            myParam = param;
            this.lblName.Text = myParam.Name;

            if (myParam.ButtonText != null)
            {
                this.bAction.Text = myParam.ButtonText;
            }
            else
            {
                this.bAction.Visible = false;
            }

            // Disabled until the dashboard reports a connection (DashForm.SetButtonStates).
            this.ButtonEnabled = false;
        }
        #endregion // Constructors

        #region Destructors
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion // Destructors

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.bAction = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoEllipsis = true;
            this.lblName.Location = new System.Drawing.Point(3, 7);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(130, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Control Name";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bAction
            // 
            this.bAction.Location = new System.Drawing.Point(240, 2);
            this.bAction.Name = "bAction";
            this.bAction.Size = new System.Drawing.Size(77, 23);
            this.bAction.TabIndex = 2;
            this.bAction.Text = "Send";
            this.bAction.UseVisualStyleBackColor = true;
            this.bAction.Click += new System.EventHandler(this.bAction_Click);
            // 
            // UCDashCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.bAction);
            this.MaximumSize = new System.Drawing.Size(320, 28);
            this.MinimumSize = new System.Drawing.Size(320, 28);
            this.Name = "UCDashCtrl";
            this.Size = new System.Drawing.Size(320, 28);
            this.ResumeLayout(false);
        }

        #region Properties
        public OzParamControl Parameter { get { return this.myParam; } }

        public int PId { get { return this.myParam.PID; } }

        /// <summary>
        /// Enables or disables the row's button (the entry stays usable).
        /// </summary>
        public bool ButtonEnabled
        {
            get { return this.bAction.Enabled; }
            set { this.bAction.Enabled = value; }
        }
        #endregion // Properties

        #region Subclass support
        /// <summary>
        /// Puts the subclass's entry control between the name and the button.
        /// </summary>
        protected void SetEntry(Control entry)
        {
            this.Controls.Add(entry);
            entry.Location = new Point(EntryX, EntryY);
            entry.Width = this.bAction.Visible ? EntryWidth : EntryWidthNoButton;
            entry.TabIndex = 1;
            entry.BringToFront();
        }

        /// <summary>
        /// Writes the entry's current value into Parameter.
        /// </summary>
        protected virtual void StoreValue()
        {
        }
        #endregion // Subclass support

        #region Event Handlers
        private void bAction_Click(object sender, EventArgs e)
        {
            StoreValue();

            EventHandler handler = ActionButton;
            if (handler != null)
            {
                handler(this, new DashControlEventArgs(this.PId));
            }
        }
        #endregion // Event Handlers
    }
}
