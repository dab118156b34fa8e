/*
 * Shows one monitored parameter as a fixed 320×20 tile: a title, a value label and an optional
 * progress bar, with a right-click menu to edit display settings. Both constructors build the
 * layout and then call Initialize. Initialize binds the parameter, gives it a number from a
 * counter shared by every instance, pushes its values through the properties and builds the menu.
 * All settings are stored on the bound parameter, and the properties mirror them into the child
 * controls. Each menu handler changes one setting and then reassigns DataValue so the label and
 * bar are redrawn under it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OzParameterLib;

namespace SeldaNia.UserControls
{
    /// <summary>
    /// A 320×20 tile showing one OzParamMonitor reading: its name, its value formatted to the
    /// chosen decimal places, and an optional bar scaled to MaxValue.
    /// </summary>
    public class UCDashMonitor : UserControl
    {
        /// <summary>
        /// Owns the context menu strips, including the one Initialize creates, so Dispose frees
        /// them with the control.
        /// </summary>
        private IContainer components = null;
        private Panel panel1;
        private ProgressBar progBar;
        private Label lblValue;
        private Label lblTitle;
        private ContextMenuStrip cxAdjust;

        /// <summary>
        /// Static, so one counter serves every instance in the process. It starts at 0.
        /// </summary>
        private static int lastId;
        /// <summary>
        /// Every property reads and writes its state here, not in fields of the control.
        /// </summary>
        private OzParamMonitor myParam;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The title sits at x 3, the value label at 108 to 164 and the bar at 168 to 316. Equal
        /// minimum and maximum sizes keep the control at 320×20. The same MouseUp handler is wired
        /// to the control, the panel, both labels and the bar, so a right-click anywhere opens the
        /// menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.lblValue = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.cxAdjust = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progBar);
            this.panel1.Controls.Add(this.lblValue);
            this.panel1.Controls.Add(this.lblTitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(320, 20);
            this.panel1.TabIndex = 0;
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UCDashMonitor_MouseUp);
            // 
            // progBar
            // 
            this.progBar.ContextMenuStrip = this.cxAdjust;
            this.progBar.Location = new System.Drawing.Point(168, 3);
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(148, 13);
            this.progBar.TabIndex = 20;
            this.progBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UCDashMonitor_MouseUp);
            // 
            // lblValue
            // 
            this.lblValue.AutoEllipsis = true;
            this.lblValue.ContextMenuStrip = this.cxAdjust;
            this.lblValue.Location = new System.Drawing.Point(108, 3);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(56, 13);
            this.lblValue.TabIndex = 19;
            this.lblValue.Text = "Monitor Value";
            this.lblValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblValue.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UCDashMonitor_MouseUp);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.AutoSize = true;
            this.lblTitle.ContextMenuStrip = this.cxAdjust;
            this.lblTitle.Location = new System.Drawing.Point(3, 3);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(73, 13);
            this.lblTitle.TabIndex = 18;
            this.lblTitle.Text = "Monitor Name";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UCDashMonitor_MouseUp);
            // 
            // cxAdjust
            // 
            this.cxAdjust.Name = "cmAdjust";
            this.cxAdjust.Size = new System.Drawing.Size(61, 4);
            // 
            // UCDashMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.MaximumSize = new System.Drawing.Size(320, 20);
            this.MinimumSize = new System.Drawing.Size(320, 20);
            this.Name = "UCDashMonitor";
            this.Size = new System.Drawing.Size(320, 20);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UCDashMonitor_MouseUp);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        public UCDashMonitor()
            :base()
        {
            InitializeComponent();
            // This placeholder parameter gives the members below a myParam to work with when no
            // parameter is passed.
            OzParamMonitor tempParam = new OzParamMonitor(-1);
            tempParam.Name = "Data Name";
            tempParam.Value = "Init Value";
            this.Initialize(tempParam);
        }

        /// <summary>
        /// param must not be null, because Initialize reads its members straight away.
        /// </summary>
        public UCDashMonitor(OzParamMonitor param)
            :base()
        {
            InitializeComponent();
            this.Initialize(param);
        }

        private void Initialize(OzParamMonitor param)
        {
            // myParam must be set first, because every property below reads and writes through it.
            myParam = param;
            // Each instance takes the current counter value and advances it. UCIndex returns this
            // number; the counter only rises, so no live monitor's number is reused.
            myParam.DestinationId = lastId++;
            this.lblTitle.Text = this.myParam.Name;
            // MaxValue is set before DataValue, so a non-positive maximum has already become 1
            // when the bar percentage divides by it.
            this.MaxValue = param.MaxValue;
            this.DataValue = param.Value;
            // The label and bar are already drawn by this point. This step only sets the bar's
            // visibility and the label's width.
            this.ShowProgress = param.ShowProgress;

            // The items built below go into this new strip, which the right-click handler shows.
            cxAdjust = new ContextMenuStrip(this.components);

            // Each numbered item below parses its own Text in cxAdjDec_Click, so the text is the
            // value it applies.
            ToolStripMenuItem tempDD = new ToolStripMenuItem();
            tempDD.Text = "Decimal Places";

            ToolStripMenuItem tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "0";
            tempDD.DropDownItems.Add(tempItem);

            tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "1";
            tempDD.DropDownItems.Add(tempItem);

            tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "2";
            tempDD.DropDownItems.Add(tempItem);

            tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "3";
            tempDD.DropDownItems.Add(tempItem);

            tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "4";
            tempDD.DropDownItems.Add(tempItem);

            tempItem = new ToolStripMenuItem();
            tempItem.Click += new EventHandler(cxAdjDec_Click);
            tempItem.Text = "Other...";
            tempDD.DropDownItems.Add(tempItem);

            this.cxAdjust.Items.Add(tempDD);

            // "Maximum Value..." must stay at index 1, because the right-click handler shows or
            // hides Items[1] by position.
            tempDD = new ToolStripMenuItem();
            tempDD.Text = "Maximum Value...";
            tempDD.Click += new EventHandler(cxAdjMax_Click);
            this.cxAdjust.Items.Add(tempDD);

            tempDD = new ToolStripMenuItem();
            tempDD.Text = "Change Name...";
            tempDD.Click += new EventHandler(cxAdjName_Click);
            this.cxAdjust.Items.Add(tempDD);
        }


        /// <summary>
        /// Read-only, taken from the parameter's PID.
        /// </summary>
        public Int32 PId
        {
            get
            {
                return this.myParam.PID;
            }
        }
        public String DataName
        {
            get
            {
                return this.myParam.Name;
            }
            set
            {
                this.myParam.Name = value;
                this.lblTitle.Text = this.myParam.Name;
            }
        }
        /// <summary>
        /// The getter returns the formatted label text. The raw reading is in Parameter.Value.
        /// </summary>
        public String DataValue
        {
            get
            {
                return this.lblValue.Text;
            }
            set
            {
                try
                {
                    this.myParam.Value = value;
                    // -1 means no formatting, so the value is shown exactly as given.
                    if (this.myParam.DecimalPlaces != -1)
                    {
                        float number;
                        if (!float.TryParse(this.myParam.Value, out number))
                            this.lblValue.Text = this.myParam.Value;
                        else
                        {
                            String tempVal = this.myParam.Value;
                            // Places are cut off, not rounded. With 2 places, "3.14159" has 5
                            // digits after the point and becomes its first 4 characters, "3.14".
                            // With 0 places, "12.9" becomes "12".
                            if (this.myParam.DecimalPlaces == 0)
                            {
                                if (tempVal.IndexOf(".") != -1)
                                    tempVal = tempVal.Substring(0, tempVal.IndexOf("."));
                            }
                            else if (tempVal.Length - tempVal.IndexOf(".") - 1 > this.myParam.DecimalPlaces && tempVal.IndexOf(".") != -1)
                                tempVal = tempVal.Substring(0, tempVal.IndexOf(".") + this.myParam.DecimalPlaces + 1);
                            else if (tempVal.Length - tempVal.IndexOf(".") - 1 < this.myParam.DecimalPlaces && tempVal.IndexOf(".") != -1)
                            {
                                int count = this.myParam.DecimalPlaces - (tempVal.Length - tempVal.IndexOf(".") - 1);
                                for (int i = 0; i < count; i++)
                                    tempVal += "0";
                            }
                            else if (tempVal.IndexOf(".") == -1)
                            {
                                tempVal += ".";
                                for (int i = 0; i < this.myParam.DecimalPlaces; i++)
                                    tempVal += "0";
                            }

                            // Parses the formatted text again only to test whether it came out as
                            // zero.
                            float.TryParse(tempVal, out number);
                            // A negative value that formats to zero drops its sign. With 2 places,
                            // "-0.001" gives "-0.00", which is shown as "0.00".
                            if (number == 0 && tempVal.Substring(0, 1) == "-")
                                tempVal = tempVal.Substring(1);
                            this.lblValue.Text = tempVal;
                        }
                    }
                    else
                        this.lblValue.Text = this.myParam.Value;

                    // When the bar is hidden it is not updated, so it keeps its last percentage
                    // until a value arrives while it is shown.
                    if (this.ShowProgress)
                    {
                        // The bar uses the unformatted value as a percentage of MaxValue, made
                        // positive and capped at 100. With a max of 50, 37.5 gives 75 and -20
                        // gives 40.
                        float val = float.Parse(value);
                        // The cast drops the fraction. With a max of 3, a value of 1 gives 33.33
                        // and becomes 33.
                        int percentage = (int)(val / this.MaxValue * 100);

                        if (percentage < 0)
                            percentage *= -1;
                        if (percentage > 100)
                            percentage = 100;

                        // The 0 to 100 range matches the ProgressBar's default Minimum and
                        // Maximum.
                        this.progBar.Value = percentage;
                    }
                }
                catch (Exception)
                {
                    // A non-numeric value with the bar shown throws at the parse above. The
                    // parameter then holds "0" while the label keeps the text already set.
                    this.myParam.Value = "0";
                }
            }
        }
        public Boolean ShowProgress
        {
            get
            {
                return this.myParam.ShowProgress;
            }
            set
            {
                this.myParam.ShowProgress = value;
                this.progBar.Visible = this.myParam.ShowProgress;
                // Without the bar, the value label widens into the space the bar used.
                if (value == false)
                    this.lblValue.Width = 150;
                else
                    this.lblValue.Width = 56;

            }
        }
        public float MaxValue
        {
            get
            {
                return this.myParam.MaxValue;
            }
            set
            {
                // Non-positive maximums become 1, so the percentage above never divides by zero.
                if (value > 0)
                    this.myParam.MaxValue = value;
                else
                    this.myParam.MaxValue = 1;
            }
        }
        public Int32 UCIndex
        {
            get { return this.myParam.DestinationId; }
        }
        /// <summary>
        /// The progress bar is not recoloured.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                base.BackColor = value;
                this.panel1.BackColor = value;
                this.lblTitle.BackColor = value;
                this.lblValue.BackColor = value;
            }
        }
        public Int32 DecimalPlaces
        {
            get
            {
                return this.myParam.DecimalPlaces;
            }
            set 
            {
                // Values below -1 become 0. -1 itself is kept to mean raw display.
                this.myParam.DecimalPlaces = value >= -1 ? value : 0;
            }
        }
        public OzParamMonitor Parameter
        {
            get
            {
                return this.myParam;
            }
        }

        /// <summary>
        /// Items[1] is hidden when there is no bar, because the maximum only affects the bar.
        /// </summary>
        private void UCDashMonitor_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.ShowProgress)
                    this.cxAdjust.Items[1].Visible = true;
                else
                    this.cxAdjust.Items[1].Visible = false;
                this.cxAdjust.Show(this, e.Location);
            }
        }
        /// <summary>
        /// Items "0" to "4" parse straight to their number. "Other..." fails to parse and opens an
        /// input box instead.
        /// </summary>
        private void cxAdjDec_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            int result;
            if (Int32.TryParse(item.Text, out result))
            {
                this.DecimalPlaces = result;
            }
            else
            {
                string entry = InputBox.Show("Edit Monitor", "Enter Decimal Places", this.DecimalPlaces.ToString());
                if (Int32.TryParse(entry, out result))
                    this.DecimalPlaces = result;
                else
                    this.DecimalPlaces = -1;
            }

            // The raw reading, not the label text, is formatted again, so places cut off before
            // come back. For example, "3.14" set to 4 places becomes "3.1400".
            this.DataValue = this.myParam.Value;
        }
        private void cxAdjMax_Click(object sender, EventArgs e)
        {
            // The prompt starts with the current maximum, so accepting it unchanged applies the
            // same value again.
            string entry = InputBox.Show("Edit Monitor", "Enter Max Value", this.myParam.MaxValue.ToString());
            float max;
            // An unparsable entry leaves the maximum unchanged. A valid one redraws the bar
            // against the new maximum.
            if (float.TryParse(entry, out max))
            {
                this.MaxValue = max;
                // Reapplying the raw value recomputes the bar's percentage against the new
                // maximum.
                this.DataValue = this.myParam.Value;
            }
        }
        private void cxAdjName_Click(object sender, EventArgs e)
        {
            // The prompt starts with the current name.
            string result = InputBox.Show("Edit Monitor", "Enter Display Name", this.myParam.Name);
            // A null result leaves the name as it was.
            if (result != null)
            {
                // Does the same as the DataName setter: the parameter and the title label are
                // updated together.
                this.myParam.Name = result;
                this.lblTitle.Text = result;
            }
        }
    }
}
