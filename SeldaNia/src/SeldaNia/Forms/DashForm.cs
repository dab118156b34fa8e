/*
 * Dashboard child window for one target device, showing fault indicators, monitor readouts,
 * control rows and version information. Parameter rows are added through AddFault, AddMonitor and
 * AddControl, or through the builder dialog opened with F11, and are stacked vertically in three
 * group boxes; ResizeFrames then fits the panels around them and locks the window size. Incoming
 * parameters are passed to UpdateValue, queued, and drained on upTimer ticks, which route each one
 * to the matching row only when its DestinationId equals this form's. Outgoing commands (fault
 * reset, control actions, version memory reads) are built as OzProtocolMessage objects and raised
 * through ControlButtonClick together with TargetName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using OzParameterLib;
using SelsaLin;

using SeldaNia.Classes;
using SeldaNia.UserControls;
using EnumExtensions;

using SessionFileLib;

namespace SeldaNia.Forms
{
    public partial class DashForm : Form
	{
        /// <summary>
        /// Version entries for the target; an entry whose addr is still negative is skipped by
        /// bVers_Click, and one whose addr is -1 is skipped by GetVersionInfo and GetSessionConfig.
        /// </summary>
        private List<VersionFields> myVersion;

        /// <summary>
        /// One version item: type chooses which version string it fills in bVers_Click, addr is the
        /// parameter id requested by GetVersionInfo and matched by SetVersionValue, and value and
        /// updated are set when a reply arrives.
        /// </summary>
        public class VersionFields
        {
            public VersionTypes type;
            public int addr;
            public string value;
            public string name;
            public bool updated;

            /// <summary>
            /// addr of -1 marks the entry as unassigned; type keeps the enum default SERIAL_NUMBER
            /// until set.
            /// </summary>
            public VersionFields()
            {
                addr = -1;
                value = null;
                name = null;
                updated = false;
            }
        };

        /// <summary>
        /// GetSessionConfig writes these numeric values into OzParamConfig.Password, so changing
        /// the order changes what exported version entries mean.
        /// </summary>
        public enum VersionTypes
        {
            [EnumDescription("Serial Number")]
            SERIAL_NUMBER = 0,
            [EnumDescription("DSP Minor Revision")]
            DSP_MINOR,
            [EnumDescription("DSP Major Revision")]
            DSP_MAJOR,
            [EnumDescription("FPGA Minor Revision")]
            FPGA_MINOR,
            [EnumDescription("FPGA Major Revision")]
            FPGA_MAJOR,
            [EnumDescription("Non-volatile Minor Revision")]
            NV_MINOR,
            [EnumDescription("Non-volatile Major Revision")]
            NV_MAJOR,
            [EnumDescription("HW Revision")]
            HW_REV,
            [EnumDescription("Product Type")]
            PRODUCT_TYPE,
        };

		//*****************************************
		//              Singleton code
		//*****************************************
		private static DashForm m_DashForm;
        /// <summary>
        /// Taken from the shared lastId counter when the form is constructed and exposed through
        /// Id.
        /// </summary>
        private int myId;
        /// <summary>
        /// Shared by all instances: each constructor takes the current value and increments it, and
        /// Dispose(true) decrements it, never below 0.
        /// </summary>
        private static int lastId = 0;
        /// <summary>
        /// Filled by UpdateValue and drained by upTimer_Tick; Enqueue and Dequeue are done under a
        /// lock on the queue itself. Dispose sets it to null.
        /// </summary>
        private Queue<OzParameter> toBeUpdated;
        /// <summary>
        /// Incoming faults, monitors and configs from other units are ignored unless their
        /// DestinationId equals this value.
        /// </summary>
        private int myDestId;

        /// <summary>
        /// Each list holds the rows of one group box in top-to-bottom order; positions are always
        /// computed from the last element, so list order must match the on-screen order.
        /// </summary>
        List<UCDashFault> myFaults;
        List<UCDashMonitor> myMonitors;
        List<UCDashCtrl> myControls;

        /// <summary>
        /// Nested delegate that hides System.EventHandler inside this class; ControlButtonClick
        /// uses this type, while the designer code names System.EventHandler in full.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);
        private EventHandler ControlButtonDelegate;
        /// <summary>
        /// Every outgoing message leaves through this event as MessageEventArgs carrying
        /// TargetName; with no subscriber, the commands are built and then dropped.
        /// </summary>
        public event EventHandler ControlButtonClick
        {
            add { ControlButtonDelegate += value; }
            remove { ControlButtonDelegate -= value; }
        }
        /// <summary>
        /// Set only through Rename, so the window title and TargetName stay in step.
        /// </summary>
        private string m_DeviceName="";   //The device that is associated with this dashboard

		/// <summary>
		/// versionCounter starts at 100 here, but Load resets it to 0, so version polling starts
		/// early once the form is shown.
		/// </summary>
		public DashForm()
		{
            InitializeComponent();

            // The first form gets id 0, the next 1, and so on.
            myId = lastId++;

            //version checking flags
            versionCounter = 100;
            toBeUpdated = new Queue<OzParameter>();

            myControls = new List<UCDashCtrl>();
            myFaults = new List<UCDashFault>();
            myMonitors = new List<UCDashMonitor>();
            myVersion = new List<VersionFields>();
		}
        public int Id
        {
            get { return myId; }
        }

        // Destructor
        ~DashForm()
		{
			// Finalizer path passes false, so lastId is not decremented and components are not
			// disposed here.
			Dispose(false);
		}

		/// <summary>
		/// A function to ensure that there is only one instance running in the application
		/// during runtime
		/// </summary>
		/// <returns></returns>
		public static DashForm GetChildInstance()
		{
			// A disposed instance is replaced with a new one; the constructor is still public, so
			// only callers of this method share the instance.
			if( (m_DashForm == null) || ( m_DashForm.IsDisposed ))
			{
				m_DashForm = new DashForm();
			}
			return m_DashForm;
		}

        /// <summary>
        /// F11 opens the builder modally; the key is still passed on to the base handler
        /// afterwards.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if(keyData == Keys.F11)
            {
                OpenBuilder();
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// A function to handle closing of the form
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The form must be an MDI child of a MainForm. Unless the parent itself is closing,
            // the close is cancelled and the form is only hidden, so its rows and settings survive
            // for reuse.
            MainForm parent = (MainForm)MdiParent;
            if( parent.ParentClosingEvent == false)
            {
                this.upTimer.Stop();
                e.Cancel = true;
                this.Visible = false;
                return;
            }
            base.OnClosing(e);
            // Reached only when the parent is closing, so the form is disposed right after the
            // normal closing handling.
            Dispose();
        }

        /// <summary>
        /// A function to ensure that the unmanaged resoureces are properly disposed
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // lastId is decremented only for an explicit Dispose(true), and clamped at 0 so it
            // cannot go negative.
            try
            {
                //Decrement the ID counter so no ids are skipped
                if (disposing && --lastId < 0)
                    lastId = 0;

                // Clearing and nulling the queue drops any updates not yet drained by the timer.
                if(toBeUpdated != null)
                    this.toBeUpdated.Clear();

                toBeUpdated = null;

                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Lays out the frames for the rows added before the form was first shown.
        /// </summary>
        private void DashForm_Load(object sender, EventArgs e)
        {
            //Reset the parameter vs line length
            this.ResizeFrames();

            // With the counter at 0, the first tick that has queued data only moves it to -1, and
            // the second such tick sends the version request.
            this.versionCounter = 0;
            upTimer.Start();
        }

        /// <summary>
        /// The timer runs only while the form is visible; because UpdateValue queues data only
        /// while the timer is enabled, a hidden dashboard discards incoming updates.
        /// </summary>
        private void DashForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.versionCounter = 0;
                this.upTimer.Start();
            }
            else
                this.upTimer.Stop();

            SetButtonStates();
        }

        /// <summary>
        /// Sizes the three panels from their contents, equalises the left and right column bottoms,
        /// then fixes the form size. Depends on the reset button being child 0 of gbFaults and on
        /// rows being added in ascending Y order.
        /// </summary>
        private void ResizeFrames()
        {
            // Min and max are loosened first (a 0,0 maximum means no limit) so the Height and
            // Width changes below are not clamped by the previous fixed size.
            this.MinimumSize = new System.Drawing.Size(this.Width, 0);
            this.MaximumSize = new System.Drawing.Size(0, 0);


            //Fault Panel
            int maxY = pnFaults.Location.Y;
            // First estimate only: panel top plus the children's heights. It is overwritten below
            // whenever gbFaults has any children.
            foreach (Control c in gbFaults.Controls)
            {
                maxY += c.Height;
            }
            pnFaults.Height = maxY + 15;

            //resize the faults group box
            if (gbFaults.Controls.Count == 1)
            {
                // A single child is the reset button alone, meaning there are no faults, so the
                // faults column is hidden and the monitor panel moves into its spot.
                pnFaults.Visible = false;
                pnlMonitor.Location = pnFaults.Location;
            }
            else if (gbFaults.Controls.Count > 0)
            {
                pnFaults.Visible = true;
                // Child 0 is the reset button, added first by InitializeComponent and kept under
                // the last fault by AddFault, so the panel ends 5 pixels below it.
                pnFaults.Height = gbFaults.Controls[0].Bottom + 5;
            }

            //calculate the new height for the pnMonitor panel
            if (gbStatus.Controls.Count > 0)
            {
                // The last child is the lowest row, so the panel ends 2 pixels below it.
                pnlMonitor.Height = gbStatus.Controls[gbStatus.Controls.Count - 1].Bottom + 2;
            }
            else
            {
                // With no monitors, the status panel is hidden and the control panel takes over
                // its position.
                pnlMonitor.Visible = false;
                pnlControl.Location = pnlMonitor.Location;
            }

            //calculate the new height for the pnControl panel
            if (gbControl.Controls.Count > 0)
            {
                pnlControl.Height = gbControl.Controls[gbControl.Controls.Count - 1].Bottom + 2;
            }
            else
            {
                pnlControl.Visible = false;
            }

            //lay out the two panels
            Point temp = pnlMonitor.Location;
            // Stacks the control panel 5 pixels under a visible monitor panel; for example, a
            // monitor panel at Y 9 with height 100 puts the control panel at Y 114.
            if (pnlMonitor.Visible)
            {
                temp.Y = pnlMonitor.Bottom + 5;
                pnlControl.Location = temp;
            }

            //resize the left panel if necessary
            if (pnFaults.Bottom < pnlControl.Bottom)
            {
                // Stretches the faults column to the bottom of the right column, then moves the
                // reset button down. For example, with pnFaults.Bottom 300 and both buttons 23
                // high, the button goes to Y 300 - 23 - 20 - 23 = 234.
                pnFaults.Height += pnlControl.Bottom - pnFaults.Bottom;

                //move the group bax to fill the space
                Point newPos = bReset.Location;
                newPos.Y = pnFaults.Bottom - bReset.Height - 20 - bVers.Height;
                bReset.Location = newPos;
            }

            //resize the right panel if necessary
            else
            {
                // Otherwise the control panel is stretched so both columns end at the same Y; this
                // adds zero when they already match.
                pnlControl.Height += pnFaults.Bottom - pnlControl.Bottom;
            }

            //Set the size of the top level frame
            int width = pnlControl.Right + 10;
            maxY = pnFaults.Bottom + 40;

            // Setting the minimum equal to the maximum stops the user from resizing the window.
            this.MinimumSize = new System.Drawing.Size(width, maxY);
            this.MaximumSize = this.MinimumSize;
            this.Width = width;
            this.Height = maxY;
        }

        /// <summary>
        /// Reorder the faults after a delete
        /// </summary>
        private void ReorderFaults()
        {
            // Closes the gap left by deleted faults. Rows are normally spaced by their height
            // minus 2, so the first row whose distance from the previous one is larger marks where
            // a row was removed, and every row from there on is repositioned.
            int prevY = 1;

            //Find the first fault that is placed not in
            //order
            int i;
            // For example, with rows 20 high at Y 19, 37 and 55, deleting the middle one leaves 19
            // and 55; 55 - 19 = 36 is more than 18, so the scan stops at index 1 and that row
            // moves to 37.
            for (i = 0; i < myFaults.Count; i++)
            {
                if (myFaults[i].Location.Y - prevY > (myFaults[i].Height - 2))
                {
                    break;
                }
                prevY = myFaults[i].Location.Y;
            }

            //of there is any out of place, lets reorder
            if (i < myFaults.Count)
            {
                // Index 0 goes back to the same starting point AddFault uses; each later row goes
                // one step below its predecessor, overlapping it by 2 pixels.
                for (int j = i; j < myFaults.Count; j++)
                {
                    if (j == 0)
                    {
                        myFaults[j].Location = new Point(2, 19);
                    }
                    else
                    {
                        Point tempPoint = myFaults[j - 1].Location;                        
                        tempPoint.Y += myFaults[j].Height-2;
                        myFaults[j].Location = tempPoint;
                    }
                }
            }

            //Reset the reset button
            if (myFaults.Count > 0)
            {
                // Puts the reset button 5 pixels below the last fault, as AddFault does; with no
                // faults left, it is not moved.
                Point bPoint = myFaults[myFaults.Count - 1].Location;
                bPoint.Y += myFaults[myFaults.Count - 1].Height + 5;
                bPoint.X = 10;
                bReset.Location = bPoint;
            }
        }

        /// <summary>
        /// Same gap-closing scan as ReorderFaults, with the first row at Y 13 inside the status
        /// group box.
        /// </summary>
        private void ReorderMonitors()
        {
            int prevY = 1;

            //Find the first fault that is placed not in
            //order
            int i;
            // A row is out of place once its distance from the previous row exceeds its own height
            // minus 2.
            for (i = 0; i < myMonitors.Count; i++)
            {
                if (myMonitors[i].Location.Y - prevY > (myMonitors[i].Height - 2))
                {
                    break;
                }
                prevY = myMonitors[i].Location.Y;
            }

            //of there is any out of place, lets reorder
            if (i < myMonitors.Count)
            {
                for (int j = i; j < myMonitors.Count; j++)
                {
                    if (j == 0)
                    {
                        myMonitors[j].Location = new Point(2, 13);
                    }
                    else
                    {
                        Point tempPoint = myMonitors[j - 1].Location;
                        tempPoint.Y += myMonitors[j].Height - 2;
                        myMonitors[j].Location = tempPoint;
                    }
                }
            }

            //Recolor the monitors
            for (i = 0; i < myMonitors.Count; i++)
            {
                // Rows are recoloured after removal: even indexes use the system Control colour
                // and odd indexes LightGray, the same pattern AddMonitor applies.
                if (i % 2 == 0)
                {
                    myMonitors[i].BackColor = Color.FromName("Control");
                }
                else
                {
                    myMonitors[i].BackColor = Color.LightGray;
                }
            }
        }

        /// <summary>
        /// Same gap-closing scan as ReorderMonitors, applied to the control rows.
        /// </summary>
        private void ReorderControls()
        {            
            int prevY = 1;

            //Find the first fault that is placed not in
            //order
            int i;
            for (i = 0; i < myControls.Count; i++)
            {
                if (myControls[i].Location.Y - prevY > (myControls[i].Height - 2))
                {
                    break;
                }
                prevY = myControls[i].Location.Y;
            }

            //of there is any out of place, lets reorder
            if (i < myControls.Count)
            {
                // Rows from the first gap onward are restacked, starting at (2, 13) when the gap
                // is at index 0.
                for (int j = i; j < myControls.Count; j++)
                {
                    if (j == 0)
                    {
                        myControls[j].Location = new Point(2, 13);
                    }
                    else
                    {
                        Point tempPoint = myControls[j - 1].Location;
                        tempPoint.Y += myControls[j].Height - 2;
                        myControls[j].Location = tempPoint;
                    }
                }
            }

            //Recolor the controls
            for (i = 0; i < myControls.Count; i++)
            {
                // Recolouring here strictly alternates by index; it does not repeat the MessageId
                // grouping that AddGenericControl applies when rows are added.
                if (i % 2 == 0)
                {
                    myControls[i].BackColor = Color.FromName("Control");
                }
                else
                {
                    myControls[i].BackColor = Color.LightGray;
                }
            }
        }
        /// <summary>
        /// Sends a COMMAND message holding a single CMD_RESET_FAULTS parameter with id -1,
        /// addressed by TargetName.
        /// </summary>
        private void bReset_Click(object sender, EventArgs e)
        {
            OzProtocolMessage msg = new OzProtocolMessage();
            msg.MessageType = OzProtocolMessageTypes.COMMAND;

            OzParamControl rst = new OzParamControl(-1);
            rst.Type = OzParameterTypes.CMD_RESET_FAULTS;
            msg.Parameters.Add(rst);

            if (ControlButtonDelegate != null)
            {
                //send the request
                ControlButtonDelegate(sender, new MessageEventArgs(this.TargetName,msg));
            }
        }

        private void control_ActionButton(object sender, EventArgs e)
        {
            // Raised by a row's action button; ParameterId identifies the row that was clicked.
            DashControlEventArgs args = (DashControlEventArgs)e;

            //Build a command message
            OzProtocolMessage msg = new OzProtocolMessage();
            msg.MessageType = OzProtocolMessageTypes.COMMAND;

            // The -1 id acts as a not-found marker, checked after the search below.
            OzParamControl ctrl = new OzParamControl(-1);
            foreach (UCDashCtrl c in myControls)
            {
                //Find the button that sent the event
                if (c.PId == args.ParameterId)
                {
                    ctrl = c.Parameter;
                    break;
                }
            }
            
            //Pull the appropriate parameter from the list by id and set the value and type accordingly
            if (ctrl.PID == -1)
            {
                clsGlobal.g_DebugLog.WriteLine("Can not locate parameter " + args.ParameterId + " for " + TargetName);
                return;
            }
            
            // Values for parameters with decimal places always carry a decimal point, e.g. "5" is
            // sent as "5.0".
            if (ctrl.DecimalPlaces > 0)
            {
                if (!ctrl.Value.Contains("."))
                {
                    ctrl.Value += ".0";
                }
            }

            // Every row with the same MessageId as the clicked one, including the clicked one,
            // goes into the same message, so one button sends its whole group as a single command.
            foreach (UCDashCtrl control in myControls)
            {
                if (control.Parameter.MessageId == ctrl.MessageId)
                {
                    msg.Parameters.Add(control.Parameter);//Add the control
                }
            }

            if (ControlButtonDelegate != null)
            {
                //send the request
                ControlButtonDelegate(sender, new MessageEventArgs(this.TargetName,msg));
            }
        }

        /// <summary>
        /// An empty name gives the plain "Dashboard" title; the name is stored as TargetName either
        /// way.
        /// </summary>
        public void Rename(string name)
        {
            if(name.Length > 0)
                this.Text = name + " : Dashboard";
            else
                this.Text = "Dashboard";
            m_DeviceName = name;
        }
        /// <summary>
        /// Setting the property goes through Rename, so the window title follows the new name.
        /// </summary>
        public string TargetName
        {
            get
            {
                return m_DeviceName;
            }
            set
            {
                Rename(value);
            }
        }

        /// <summary>
        /// The setter stores the given list itself, so later changes by the caller to that list are
        /// seen here.
        /// </summary>
        public List<VersionFields> VersionData
        {
            get
            {
                return myVersion;
            }
            set
            {
                myVersion = value;
            }
        }

        /// <summary>
        /// Compared against the DestinationId of incoming faults, monitors and configs to filter
        /// out other units.
        /// </summary>
        public int DestinationId
        {
            get { return myDestId; }
            set { myDestId = value; }
        }
        /// <summary>
        /// Removes every row while keeping the lists and the group box children in step. Layout is
        /// not recalculated here.
        /// </summary>
        public void DeleteParameters()
        {
            //Clear the faults
            myFaults.Clear();
            // The loop stops at index 1, so only the first child of gbFaults, the reset button,
            // is kept.
            for (int i = gbFaults.Controls.Count - 1; i > 0; i--)
                gbFaults.Controls.RemoveAt(i);

            //clear the monitor
            myMonitors.Clear();
            // The status and control group boxes hold only rows, so they are cleared entirely.
            gbStatus.Controls.Clear();

            myControls.Clear();
            gbControl.Controls.Clear();
        }

        /// <summary>
        /// Appends a fault row below the last one and moves the reset button under it.
        /// </summary>
        public void AddFault(OzParamFault fault)
        {
            if (myFaults == null)
            {
                myFaults = new List<UCDashFault>();
            }
            UCDashFault newFault = new UCDashFault(fault);
            
            // The first row sits at (2, 19); each later row goes one new-row height minus 2 below
            // the previous row, e.g. 19, 37, 55 for rows 20 high.
            Point temp = new Point(2,19);
            if (myFaults.Count > 0)
            {
                temp = myFaults[myFaults.Count - 1].Location;
                temp.Y += (newFault.Size.Height-2);
            }
            newFault.Location = temp;

            //Remember the input
            myFaults.Add(newFault);

            //display the thing
            gbFaults.Controls.Add(newFault);

            //Move the reset button below the last fault
            temp.Y += myFaults[myFaults.Count - 1].Height + 5;
            // With the last row at Y 55 and 20 high, the reset button lands at (10, 80).
            temp.X = 10;
            this.bReset.Location = temp;

        }

        /// <summary>
        /// Appends a monitor row below the last one, starting at (2, 13) and using the same
        /// overlapping-by-2 spacing as faults.
        /// </summary>
        public void AddMonitor(OzParamMonitor mon)
        {
            if (myMonitors == null)
            {
                myMonitors = new List<UCDashMonitor>();
            }
            UCDashMonitor newMon = new UCDashMonitor(mon);

            Point temp = new Point(2, 13);
            if (myMonitors.Count > 0)
            {
                temp = myMonitors[myMonitors.Count - 1].Location;
                temp.Y += (newMon.Size.Height-2);
            }

            newMon.Location = temp;
            // The new row gets index Count, so odd indexes become LightGray, matching the pattern
            // in ReorderMonitors.
            if (((myMonitors.Count + 1) % 2) == 0)
                newMon.BackColor = Color.LightGray; 

            myMonitors.Add(newMon);
            gbStatus.Controls.Add(newMon);
        }

        /// <summary>
        /// More than one value, or a single value containing "~", makes a combo-box row; otherwise
        /// a text row is made. The action button is wired only when ButtonText is set.
        /// </summary>
        public void AddControl(OzParamControl ctrl)
        {
            if (myControls == null)
            {
                myControls = new List<UCDashCtrl>();
            }

            UCDashCtrlCb newCtrl;
            //This control is a combo box
            if (ctrl.Values.Count > 1)
            {
                newCtrl = new UCDashCtrlCb(ctrl);
                if(ctrl.ButtonText != null)
                    newCtrl.ActionButton += new UCDashCtrl.EventHandler(control_ActionButton);
                AddGenericControl(newCtrl);
            }
            //this might still be a combo
            else
            {
                // A single value containing "~" is still treated as a list and gets a combo box.
                if (ctrl.Values[0].Contains("~"))
                {
                    newCtrl = new UCDashCtrlCb(ctrl);
                    if (ctrl.ButtonText != null)
                        newCtrl.ActionButton += new UCDashCtrl.EventHandler(control_ActionButton);
                    AddGenericControl(newCtrl);
                }
                //looks like a text one
                else
                {
                    UCDashCtrlTxt newTxtCtrl = new UCDashCtrlTxt(ctrl);

                    if (ctrl.ButtonText != null)
                        newTxtCtrl.ActionButton += new UCDashCtrl.EventHandler(control_ActionButton);
                    AddGenericControl(newTxtCtrl);
                }
            }
        }

        /// <summary>
        /// Positions a new control row under the last one and picks its background so consecutive
        /// rows with the same MessageId share a colour.
        /// </summary>
        private void AddGenericControl(UCDashCtrl newCon)
        {
            if (myControls == null)
            {
                myControls = new List<UCDashCtrl>();
            }

            //Figure out where to put the next control
            int index = (myControls.Count > 0) ? (myControls.Count - 1) : 0;

            // Starting point for the first row; later rows go one row height minus 2 below the
            // previous one.
            Point pos = new Point(2, 13);

            if (myControls.Count > 0)
            {
                // Same MessageId as the row above means same colour; otherwise LightGray if the
                // row above was not LightGray, else the default. For example, ids A, A, B, C give
                // default, default, LightGray, default.
                pos = myControls[index].Location;
                pos.Y += newCon.Size.Height - 2;

                //These controls send the same command, lets align the background color
                if (newCon.Parameter.MessageId == myControls[index].Parameter.MessageId)
                    newCon.BackColor = myControls[index].BackColor;
                else if(myControls[index].BackColor != Color.LightGray)
                    newCon.BackColor = Color.LightGray;
            }

            newCon.Location = pos;
            myControls.Add(newCon);
            gbControl.Controls.Add(newCon);


        }

        /// <summary>
        /// May be called for every received parameter; anything queued is handled on the next timer
        /// tick.
        /// </summary>
        public void UpdateValue(OzParameter parm)
        {
            //dump the parameter into the queue
            try
            {
                //Start saving them when the timer is started
                if (upTimer.Enabled && toBeUpdated.Count < 1023)
                {
                    // Entries are accepted only while the timer is enabled, i.e. while the form is
                    // visible, and while fewer than 1023 are queued.
                    lock (toBeUpdated) this.toBeUpdated.Enqueue(parm);
                }
                else
                {
                    // If the form is hidden or 1023 entries are already waiting, every pending
                    // update is dropped, not just the new one.
                    this.toBeUpdated.Clear();
                }
            }
            catch
            {
                clsGlobal.g_DebugLog.WriteLine("DashForm.UpdateValue: " + this.TargetName + " queue full.");
            }
 
        }

        /// <summary>
        /// Returns true when at least one fault row with the parameter's PID was updated.
        /// </summary>
        private bool SetFaultStatus(OzParamFault fault)
        {
            bool found = false;
            OzParamFaultStatus faultVal = OzParamFaultStatus.OZ_FAULT_NOT_CONNECTED;


            lock (this)
            {
                //Based upon the received fault update the representation
                foreach (UCDashFault f in myFaults)
                {
                    // On the first row whose id matches, a fault from another unit makes the
                    // method return false immediately.
                    if (f.PId == fault.PID)
                    {
                        faultVal = fault.Status;

                        //we have faults of the same Id from both units.
                        //set sure we are updating the correct one
                        if (fault.DestinationId != this.DestinationId)
                            return false;

                        // Every row with a matching id gets the new status, since the loop does
                        // not stop after a match.
                        f.Status = faultVal;
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Updates only the first monitor row with a matching id; false means no row matched or the
        /// data belongs to another unit.
        /// </summary>
        private bool SetMonitorValue(OzParamMonitor mon)
        {

            foreach (UCDashMonitor m in myMonitors)
            {
                if (m.PId == mon.PID)
                {
                    try
                    {
                        //we have data from multiple units in here. Only post
                        //the data for our target unit
                        if (mon.DestinationId != this.DestinationId)
                            return false;
                        
                        // If setting the value throws, the error is logged and the search
                        // continues with the remaining rows.
                        m.DataValue = mon.Value; 

                        return true;
                    }
                    catch (Exception e)
                    {
                        clsGlobal.g_DebugLog.WriteLine(e.Message);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the reply's integer value as a decimal string in the first version entry whose
        /// addr matches, and marks it updated.
        /// </summary>
        private bool SetVersionValue(OzParamConfig cfg)
        {
            foreach (VersionFields version in myVersion)
            {
                if (version.addr == cfg.PID)
                {
                    //We have version info for other units in here... If this isn't
                    //our unit lets not post this info
                    if (cfg.DestinationId != this.DestinationId)
                        return false;

                    version.value = cfg.TargetValue_Int.ToString();
                    version.updated = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects version strings by type and joins each major/minor pair into "major.minor"; for
        /// example, DSP major "3" and minor "12" give "3.12".
        /// </summary>
        private void bVers_Click(object sender, EventArgs e)
        {
            string prodString = null;  //String representation of the product type
            string serialString = null;  //Target specific serial number
            string hwString = null;          //hw revision
            string dspString = null;          //combination of major/minor dsp revs
            string dspMajor = null;
            string dspMinor = null;
            string fpgaString = null;
            string fpgaMajor = null;
            string fpgaMinor = null;
            string nvString = null;
            string nvMajor = null;
            string nvMinor = null;

            // If two entries share a type, the later one wins; entries whose value has not arrived
            // yet pass null through.
            foreach (VersionFields version in myVersion)
            {
                // Entries with a negative addr were never assigned and are skipped.
                if (version.addr < 0) 
                    continue;
                
                switch (version.type)
                {
                    case VersionTypes.HW_REV:
                        hwString = version.value;
                        break;

                    case VersionTypes.SERIAL_NUMBER:
                        serialString = version.value;
                        break;

                    case VersionTypes.DSP_MAJOR:
                        dspMajor = version.value;
                        break;

                    case VersionTypes.DSP_MINOR:
                        dspMinor = version.value;
                        break;

                    case VersionTypes.FPGA_MAJOR:
                        fpgaMajor = version.value;
                        break;

                    case VersionTypes.FPGA_MINOR:
                        fpgaMinor = version.value;
                        break;

                    case VersionTypes.NV_MAJOR:
                        nvMajor = version.value;
                        break;

                    case VersionTypes.NV_MINOR:
                        nvMinor = version.value;
                        break;

                    case VersionTypes.PRODUCT_TYPE:
                        prodString = version.value;
                        break;
                }
            }            

            // If only one half of a pair is known, that half is shown alone; if neither is known,
            // null is passed to VersionForm.
            if (dspMajor != null)
            {
                dspString = dspMajor;
                if (dspMinor != null)
                    dspString += "." + dspMinor;
            }
            else if (dspMinor != null)
            {
                dspString = dspMinor;
            }

            if (fpgaMajor != null)
            {
                fpgaString = fpgaMajor;
                if (fpgaMinor != null)
                    fpgaString += "." + fpgaMinor;
            }
            else if (fpgaMinor != null)
            {
                fpgaString = fpgaMinor;
            }

            if (nvMajor != null)
            {
                nvString = nvMajor;
                if (nvMinor != null)
                    nvString += "." + nvMinor;
            }
            else if (nvMinor != null)
            {
                nvString = nvMinor;
            }

            VersionForm.Show(TargetName, prodString, serialString, dspString, fpgaString,nvString, hwString);
        }
        /// <summary>
        /// Sends one MEMORY_MAP message per assigned version entry, each holding a single MEM_RD
        /// request for that address.
        /// </summary>
        public void GetVersionInfo()
        {
            // bVers is disabled by SetButtonStates when the target is not connected, so no
            // requests go out then.
            if (bVers.Enabled == false)
            {
                return;
            }   
            
            //construct the outgoing message
            OzProtocolMessage msg = new OzProtocolMessage();              
            msg.MessageType = OzProtocolMessageTypes.MEMORY_MAP;

            //iterate through our versions
            foreach (VersionFields version in myVersion)
            {
                // Unassigned entries (addr -1) are not requested.
                if (version.addr == -1)
                    continue;

                OzParamConfig val = new OzParamConfig(version.addr);
                val.Type = OzParameterTypes.MEM_RD;
                val.Password = 0;   //This way we ensure that no existing conf param with
                                    //the same ID gets overwritten

                msg.Parameters.Add(val);
                if (ControlButtonDelegate != null)
                {
                    ControlButtonDelegate(this, new MessageEventArgs(this.TargetName,msg));
                }
                // The same message object is emptied before the next entry is added, so each
                // raised message carries exactly one read request.
                msg.Parameters.Clear();
            }
        }

        /// <summary>
        /// Counts down only on ticks that find queued data; it is reset to 100 after each version
        /// request and to 0 whenever the form is shown.
        /// </summary>
        private int versionCounter;
        /// <summary>
        /// Runs every 10 milliseconds while the form is visible and drains the whole queue on the
        /// UI thread.
        /// </summary>
        private void upTimer_Tick(object sender, EventArgs e)
        {            
            // With nothing queued, the tick does nothing, so version polling advances only while
            // data is arriving.
            if (toBeUpdated.Count == 0)
                return;

            // Compares the value before decrementing: starting from 100, ticks see 100 down to 0,
            // and the 102nd tick with data sees -1 and requests versions.
            if (versionCounter-- < 0)
            {
                GetVersionInfo();
                versionCounter = 100;
            }
            // Instances with id -1 are used only for their runtime types in the exact-type checks
            // below.
            OzParamFault iniFault = new OzParamFault(-1);
            OzParamMonitor iniMon = new OzParamMonitor(-1);
            OzParamConfig iniCon = new OzParamConfig(-1);

            //Loop through the parameters
            while (toBeUpdated.Count > 0)
            {
                OzParameter data;
                // Only the dequeue is locked, so UpdateValue can keep enqueuing while earlier
                // items are being applied.
                lock (toBeUpdated) data = toBeUpdated.Dequeue();

                if (data == null) continue;

                // Dispatch compares exact runtime types, so subclasses of these parameter types
                // fall through every branch.
                if (data.GetType() == iniFault.GetType() && SetFaultStatus((OzParamFault)data))
                {
                    //nothing to do
                }
                else if (data.GetType() == iniMon.GetType() && SetMonitorValue((OzParamMonitor)data))
                {
                    //nothing to do
                }
                else if (data.GetType() == iniCon.GetType())
                {
                    SetVersionValue((OzParamConfig)data);
                }
            }

            // Refreshes the enabled state of the buttons after each tick that handled data.
            SetButtonStates();
        }

        /// <summary>
        /// Enables or disables the reset, version and row action buttons together, based on
        /// MainForm's connection status for TargetName.
        /// </summary>
        public void SetButtonStates()
        {
            //Toggle the buttons
            if (clsGlobal.g_MainForm.GetConnectionStatus(this.TargetName) == OzCommmsStatus.CONNECTED)
            {
                bReset.Enabled = true;
                bVers.Enabled = true;

                // The count check skips the loop when the control box is empty; myControls holds
                // the same rows as gbControl.
                if (gbControl.Controls.Count > 0)
                {
                    foreach (UCDashCtrl user in myControls)
                    {
                        user.ButtonEnabled = true;
                    }
                }
            }
            else
            {

                bReset.Enabled = false;
                bVers.Enabled = false;

                if (gbControl.Controls.Count > 0)
                {
                    foreach (UCDashCtrl user in myControls)
                    {
                        user.ButtonEnabled = false;
                    }
                }
            }

        }

        /// <summary>
        /// Copies the rows' parameters in display order for saving; version entries keep only
        /// address, type and name, not the value received.
        /// </summary>
        public DashboardSetup GetSessionConfig()
        {
            DashboardSetup result = new DashboardSetup();

            result.faults = new List<OzParamFault>();
            foreach (UCDashFault f in myFaults)
            {
                result.faults.Add(f.Parameter);
            }

            result.monitors = new List<OzParamMonitor>();
            foreach (UCDashMonitor m in myMonitors)
            {
                result.monitors.Add(m.Parameter);
            }

            result.controls = new List<OzParamControl>();
            foreach (UCDashCtrl c in myControls)
            {
                result.controls.Add(c.Parameter);
            }

            // Unassigned version entries (addr -1) are left out of the saved setup.
            result.versions = new List<OzParamConfig>();
            OzParamConfig p;
            foreach (VersionFields v in myVersion)
            {
                if (v.addr == -1)
                    continue;

                p = new OzParamConfig(v.addr);
                // The version type travels in Password as its numeric enum value.
                p.Password = (uint)v.type;
                p.Name = v.name;
                result.versions.Add(p);
            }
            return result;
        }

        /// <summary>
        /// Shows the builder modally with every current parameter, then applies either the one
        /// added parameter or the delete list it returns, and lays out the frames again.
        /// </summary>
        private void OpenBuilder()
        {
            // Passed in faults, controls, monitors order.
            List<OzParameter> existing = new List<OzParameter>();
            foreach(UCDashFault f in myFaults)
            {
                existing.Add(f.Parameter);
            }
            foreach (UCDashCtrl c in myControls)
            {
                existing.Add(c.Parameter);
            }
            foreach(UCDashMonitor m in myMonitors)
            {
                existing.Add(m.Parameter);
            }
            // ShowDialog blocks until the builder closes; its AddParameter and DeleteList are read
            // afterwards.
            DashBuilder frm = new DashBuilder(existing);
            frm.ShowDialog();

            if ( frm != null )
			{                
                //We are adding something
                if (frm.AddParameter != null)
                {
                    // Routed by exact runtime type, as in upTimer_Tick.
                    if (frm.AddParameter.GetType() == new OzParamFault(-1).GetType())
                    {
                        AddFault((OzParamFault)frm.AddParameter);
                    }
                    else if (frm.AddParameter.GetType() == new OzParamMonitor(-1).GetType())
                    {
                        AddMonitor((OzParamMonitor)frm.AddParameter);
                    }
                    else if (frm.AddParameter.GetType() == new OzParamControl(-1).GetType())
                    {
                        AddControl((OzParamControl)frm.AddParameter);
                    }
                    this.ResizeFrames();
                }                
                //we are deleting something
                else if (frm.DeleteList != null)
                {
                    // If AddParameter is set, the DeleteList is not processed at all.
                    foreach (OzParameter p in frm.DeleteList)
                    {
                        if (p.GetType() == new OzParamFault(-1).GetType())
                        {
                            // Iterates backwards so RemoveAt does not shift rows still to be
                            // checked; every row with the matching PID is removed.
                            for (int i = myFaults.Count - 1; i >= 0; i--)
                            {
                                if (p.PID == myFaults[i].Parameter.PID)
                                {
                                    gbFaults.Controls.Remove(myFaults[i]);
                                    myFaults.RemoveAt(i);
                                }
                            }
                            // Closes the gap in the faults column and moves the reset button up.
                            this.ReorderFaults();
                        }
                        else if (p.GetType() == new OzParamMonitor(-1).GetType())
                        {
                            for (int i = myMonitors.Count - 1; i >= 0; i--)
                            {
                                if (p.PID == myMonitors[i].Parameter.PID)
                                {
                                    gbStatus.Controls.Remove(myMonitors[i]);
                                    myMonitors.RemoveAt(i);
                                }
                            }
                            this.ReorderMonitors();
                        }
                        else if (p.GetType() == new OzParamControl(-1).GetType())
                        {
                            for (int i = myControls.Count - 1; i >= 0; i--)
                            {
                                if (p.PID == myControls[i].Parameter.PID)
                                {
                                    gbControl.Controls.Remove(myControls[i]);
                                    myControls.RemoveAt(i);
                                }
                            }
                            this.ReorderControls();
                        }
                    }
                    // Repaints before and after ResizeFrames so the removed rows and the new
                    // layout are drawn immediately.
                    this.Update();

                    this.ResizeFrames();
                    this.Update();
                }
                
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // once its results have been read.
            frm.Dispose();
        }
    }
}
