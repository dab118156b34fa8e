#region Comment Block
/****************************************************************************
 *  Filename:  CommsForm.cs
 *
 *  Description: Form to allow the user to connect/disconnect from the CAN
 *               network. Also how to setup all the network options.
 *
 ***************************************************************************/
#endregion

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Ports;
using System.ComponentModel;
using OzCanDriverLib;
using OzErrorsLib;
using SelsaLin;
using SeldaNia.Classes;
using System.Linq;
using SessionFileLib;
using EnumExtensions;


namespace SeldaNia
{
    public partial class CommsForm : Form
    {
        #region Private Class Data
        // Communications form singleton object
        private static CommsForm m_CommsForm;

        public delegate void EventHandler(Object sender, EventArgs e);

        private EventHandler TargetChangedDelegate;
        private EventHandler TargetAddedDelegate;
        private EventHandler TargetDeletedDelegate;
        private EventHandler TargetConnectDelegate;
        private EventHandler TargetDisconDelegate;
        private EventHandler ProductChangedDelegate;
        
        private int myId;
        private List<AvailBusses> myBusses;

        // List of user controls for comms
        public List<UCComms> myTargets;

        /// <summary>
        /// Shared by every instance: it is incremented when a form is built and decremented when
        /// one is disposed, with a floor of zero.
        /// </summary>
        private static int lastId = 0;
        #endregion

        #region Public Class Methods
        /// <summary>
        /// This function is used to return an instance of the CommsForm object.
        /// </summary>
        /// <returns>Instance of the CommsForm object</returns>
        public static CommsForm GetChildInstance()
        {
            // If no object has been created, or the object has been disposed
            if (m_CommsForm == null || m_CommsForm.IsDisposed)
            {
                // A disposed singleton is replaced by a new form, so any targets held by the old
                // form are lost.
                m_CommsForm = new CommsForm();
                GC.Collect();
            }
            return m_CommsForm;
        }

        /// <summary>
        /// Constructor for the CommsForm
        /// </summary>
        public CommsForm()
        {
            // Initialize the form and it's various components
            InitializeComponent();

            
            // If this is the first time accessing the form
            if (tabDevs.TabCount == 0)
            {
                // Instantiate the target list object
                myTargets = new List<UCComms>();
            }

            // Post-increment: the first form gets id 0.
            myId = lastId++;

            // Check the system for all available comms interfaces 
            GetDeviceList();
        }

        /// <summary>
        /// Deconstructor for the CommsForm
        /// </summary>
        ~CommsForm()
        {
            // On the finalizer thread only the base form's own release runs; controls, the id
            // count and the singleton are left alone.
            Dispose(false);
        }

        /// <summary>
        /// This function controls the different methods of closing the form.
        /// Whether the program is just closing, or its destroying itself.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Verify that the intercomms call to close come from teh parent or save call to close the bootstrap form.
            MainForm myOwner = (MainForm)MdiParent;
            // Closing by the user only hides the form so the targets and their state survive. The
            // form is disposed only when MainForm reports that it is closing itself. This cast
            // throws if the form has no MDI parent.
            if (!myOwner.ParentClosingEvent)
            {
                e.Cancel = true;
                Visible = false;
            }
            else
            {
                base.OnClosing(e);
                Dispose();
            }         
        }

        /// <summary>
        /// This function handle all clsoing actions for the comm form.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Decrement static id count
            if (disposing && --lastId < 0)
            {
                lastId = 0;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            
            // Clearing the singleton makes the next GetChildInstance build a fresh form.
            if (disposing)
                m_CommsForm = null;
        }
        
        // Event handling for new tab created by user
        public event EventHandler TargetChanged
        {
            add { TargetChangedDelegate += value; }
            remove { TargetChangedDelegate -= value; }
        }

        // Event handling for new tab created by user
        public event EventHandler TargetAdded
        {
            add { TargetAddedDelegate += value; }
            remove { TargetAddedDelegate -= value; }
        }

        // Event handling for deleted tab by user
        public event EventHandler TargetDeleted
        {
            add { TargetDeletedDelegate += value; }
            remove { TargetDeletedDelegate -= value; }
        }

        public event EventHandler TargetConnected
        {
            add { TargetConnectDelegate += value; }
            remove { TargetConnectDelegate -= value; }
        }

        public event EventHandler TargetDisconnected
        {
            add { TargetDisconDelegate += value; }
            remove { TargetDisconDelegate -= value; }
        }

        public event EventHandler ProductChanged
        {
            add { ProductChangedDelegate += value; }
            remove { ProductChangedDelegate -= value; }
        }

        /// <summary>
        /// This public method creates a new tab and target in the form..
        /// </summary>
        /// <param name="tabName">Name of the tab/target</param>
        public void newTargetTab(string tabName)
        {
            // This needs at least one product to have been loaded. If the product list is empty or
            // was never read, indexing it throws.
            newTargetTab(tabName, ProductFileHandler.Products[0].Type, 0, 0, 0, 0, 0);
        }
        /// <summary>
        /// This public method creates a new tab and target in the form with the specified
        /// bus, protocol and speed selections.
        /// </summary>
        /// <param name="tabName">Name of the tab/target</param>
        /// <param name="selBus">Index of selected bus</param>
        /// <param name="selProt">Index of selected protocol</param>
        /// <param name="selSpd">Index of selected speed</param>
        public void newTargetTab(string tabName, OzProductIds prodId, int selBus, int selProt, int selSpd, int targetId, int sourceId)
        {
            // The bus, protocol, speed and id arguments are accepted but are not applied to the
            // new control here.
            TabPage newPg = new TabPage(tabName);
            UCComms uc = new UCComms();

            // Set the local identifier
            uc.TargetName = tabName;

            // Setup event handling with user control
            uc.TargetChanged += new UCComms.EventHandler(uc_TargetChanged);
            uc.ConnectClicked += new UCComms.EventHandler(newUc_ConnectClicked);
            uc.DisconnectClicked += new UCComms.EventHandler(newUc_DisconnectClicked);
            uc.ProductChanged += new UCComms.EventHandler(newUc_ProductChanged);

            // Every target control is given a snapshot of the product types as they stand at
            // creation time.
            OzProductIds[] prodTypes = new OzProductIds[ProductFileHandler.Products.Count];
            for (int i = 0; i < prodTypes.Length; i++)
            {
                prodTypes[i] = ProductFileHandler.Products[i].Type;
            }
            uc.ProductTypes = prodTypes;

            // Set display defaults
            uc.Id = this.tabDevs.TabCount;

            // Add control to tab
            newPg.Controls.Add(uc);

            // Add tab page
            tabDevs.TabPages.Add(newPg);

            // Add uc to target list
            myTargets.Add(uc);
            
            // Enable deleting of targets
            if (tabDevs.TabPages.Count >= 2)
            {
                // Deleting is allowed only while two or more targets exist, so the form always
                // keeps at least one.
                bDel.Enabled = true;
            }
            else
            {
                bDel.Enabled = false;
            }


        }
        
        #endregion

        // Public readonly properties
        public int Id
        {
            get { return myId; }
        }

        public List<AvailBusses> AvailableBusses
        {
            get { return myBusses; }
        }

        #region Private Methods
        /// <summary>
        /// This method iterates through the system ports list to
        /// find all busses available on the system.
        /// </summary>
        private void GetDeviceList()
        {
            myBusses = new List<AvailBusses>();


            //Look for Can devices
            GetCanDevs();

            // Look for serial devices
            GetSerialDevices();


            // Test if no busses found
            if (myBusses.Count == 0)
            {
                // The method returns here, so the connection status stays ERROR until a later
                // refresh finds a device.
                MessageBox.Show("No communication devices found.", "Device Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                clsGlobal.g_MainForm.SetConnectionStatus(SelsaLin.OzCommmsStatus.ERROR);
                clsGlobal.g_DebugLog.WriteLine("CommsForm.GetDeviceList: no devices found.");
                return;
            }

            // Set the comms status to indicate no boot load connected

            OzCommmsStatus tmpStatus = SelsaLin.OzCommmsStatus.DISCONNECTED;
            // This reports DISCONNECTED only when every target is in the DISCONNECTED state.
            // With no targets, or with a target connected, the status is left unchanged.
            foreach (UCComms uc in myTargets)
            {
                if (uc.IsConnected != OzCommmsStatus.DISCONNECTED)
                {
                    tmpStatus = uc.IsConnected;
                    break;
                }
            }
            if (myTargets.Count > 0 && tmpStatus == OzCommmsStatus.DISCONNECTED)
                clsGlobal.g_MainForm.SetConnectionStatus(tmpStatus);
        }

        /// <summary>
        /// This method is used to find all the CAN busses currently in the computer.
        /// </summary>
        private void GetCanDevs()
        {
            AvailBusses rec_bus; 

            // Populate with available CAN devices
            List<OzCanChanDesc> devs = CanDriver.FindAllDevices("Lorrario PCC");

            // For each CAN bus found add to list of busses
            for (int i = 0; i < devs.Count; i++)
            {
                rec_bus = new AvailBusses();
                rec_bus.name = devs[i].devName;

                // Adapters of any other device type are ignored and are not offered as busses.
                switch (devs[i].devType)
                {
                    case OzCanDriverLib.OzCanDeviceType.VECTOR:
                        rec_bus.type = OzCommTypes.VECTOR_CAN;
                        myBusses.Add(rec_bus);
                        break;
                    case OzCanDriverLib.OzCanDeviceType.SOFTING:
                        rec_bus.type = OzCommTypes.SOFTING_CAN;
                        myBusses.Add(rec_bus);
                        break;
                    case OzCanDriverLib.OzCanDeviceType.PEAK:
                        rec_bus.type = OzCommTypes.PEAK_CAN;
                        myBusses.Add(rec_bus);
                        break;
                    default:
                        break;
                }
            }                
        }

        /// <summary>
        /// This method is used to find all the SERIAL ports in the computer.
        /// </summary>
        private void GetSerialDevices()
        {
            // Instantiate variables
            string[] ports = null;

            // Get available serial ports
            try
            {
                ports = SerialPort.GetPortNames();

                AvailBusses devs;
                // AvailBusses is a value type: each Add stores a copy, so reusing one variable
                // still gives each entry its own port name.
                devs.type = OzCommTypes.SERIAL_PORT;
                foreach (string str in ports)
                {
                    devs.name = str;
                    myBusses.Add(devs);
                }

            }
            catch (Exception ex)
            {
                // A failure to list the serial ports is only logged, so the CAN busses found
                // earlier are still offered.
                clsGlobal.g_DebugLog.WriteLine("CommsForm.GetSerialDevices: " + ex.Message);
            }
        }

        /// <summary>
        /// This method handles the creation of the new tab/target.
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {
            // Local string declarations
            string tabName;

            // Create tab name
            tabName = "Device " + (tabDevs.TabCount + 1).ToString();

            // Change the mouse cursor to wait icon
            this.UseWaitCursor = true;
            // Forces a repaint so the wait cursor shows before the synchronous work that follows.
            this.Update();

            // Handle tab name duplications
            int next = tabDevs.TabCount + 1;
            for (int i = 0; i < tabDevs.TabPages.Count; i++)
            {
                if (tabDevs.TabPages[i].Text == tabName)
                {
                    // The number goes up and every tab is checked again. For example, if the tabs
                    // are "Device 1" and "Device 3" after a delete, a new tab becomes "Device 3"
                    // and is then renamed "Device 4".
                    tabName = "Device " + (++next).ToString();
                    i = -1;
                }
            }

            // Make the new target
            newTargetTab(tabName);

            // call event handler, to add a new datatable for the new target in the mdiparent's devicelist
            if (TargetAddedDelegate != null)
            {
                // The tab name, not the form, is passed as the sender, so handlers must read it as
                // a string.
                TargetAddedDelegate(tabName, e);
            }

            

            // Enable removing tabs
            if (tabDevs.TabPages.Count >= 2)
            {
                bDel.Enabled = true;
            }
            else
            {
                bDel.Enabled = false;
            }

              

            // Restore mouse cursor to default
            this.UseWaitCursor = false;
            this.Update();
        }

        /// <summary>
        /// Handle deleting of tab
        /// </summary>
        private void bDel_Click(object sender, EventArgs e)
        {
            // Do nothing if only one tab
            if (tabDevs.TabPages.Count == 1)
            {
                // The last remaining target can never be deleted.
                return;
            }

            // create a copy of target list for input box
            string[] targetNames = new string[tabDevs.TabCount];
            for (int i = 0; i < tabDevs.TabCount; i++)
            {
                targetNames[i] = tabDevs.TabPages[i].Text;
            }

            // Ask the user for a target to delete
            int selected = InputBox.Show("Delete Target", "Choose Target:", targetNames);
            // -1 means the input box was cancelled. Any other value is used as an index into both
            // the tab pages and myTargets, which must stay in the same order.
            if (selected != -1)
            {
                string targetName = myTargets[selected].TargetName;

                // Delete that target; disposing the page removes it and disposes its comms control,
                // so no finalizer disposes that control later on the finalizer thread.
                tabDevs.TabPages[selected].Dispose();
                // Tab pages and myTargets are removed at the same index so they stay in parallel.
                // The later controls are renumbered so each Id is again its tab position.
                myTargets.RemoveAt(selected);
                for (int i = selected; i < myTargets.Count; i++)
                    myTargets[i].Id = i;

                // raise the event that the target was deleted
                if (TargetDeletedDelegate != null)
                {
                    TargetDeletedDelegate(targetName, e);
                }
            }

            // if after deleting only one tab/target remains
            // the disable the delete option with only the one tab
            if (tabDevs.TabPages.Count == 1)
            {
                bDel.Enabled = false;
            }
        }

        /// <summary>
        /// This method handles the user changing the name of the device
        /// in the user control. This will then be updated in the tab display 
        /// of the universal comms form.
        /// </summary>
        /// <param name="sender">UC Textbox of user control</param>
        /// <param name="e">Event arguments</param>
        private void uc_TargetChanged(object sender, EventArgs e)
        {
            // Get the user control calling this event
            TextBox txtBox = (TextBox)sender;
            // This relies on the layout of the user control: the TextBox sits inside a Panel that
            // sits directly on the UCComms. Any other sender throws here.
            Panel pnl = (Panel)txtBox.Parent;
            UCComms uc = (UCComms)pnl.Parent;

            // Locate the user control in the list of controls
            for (int i = 0; i < myTargets.Count; i++)
            {
                // If the iterated user control is the same as the one calling
                // change the tab name to the new name from the UC/target
                if (uc.Equals(myTargets[i]))
                {
                    // Change the comms form tab to the new name
                    tabDevs.TabPages[i].Text = myTargets[i].TargetName;

                    // Tag holds the index, so the handler can find which target was renamed.
                    tabDevs.TabPages[i].Tag = i;
                    // execute this event on my parent
                    if (TargetChangedDelegate != null)
                    {
                        TargetChangedDelegate(tabDevs.TabPages[i], e);
                    }

                }
            }
        }

        private void newUc_ConnectClicked(object sender, EventArgs e)
        {
            if (TargetConnectDelegate != null)
            {
                TargetConnectDelegate(sender, e);
            }
        }

        public Errors ConnectBus(UCComms comms)
        {
            Errors err = new Errors();

            // Both CAN ids must be entered as numbers before any bus or protocol objects are
            // touched.
            int srcId, tarId;
            if (!int.TryParse(comms.SourceId, out srcId) ||
                !int.TryParse(comms.TargetId, out tarId))
            {
                err = new OzErrorsLib.Errors(OzErrorsLib.OzErrors.NO_SID_OR_TID, null);
            }
            else
            {
                // Create bus as closed
                CommsBus bus = comms.GetBus(comms.SelectedBusIndex);
                // The selected baud index itself is stored as BusSpeed, not a rate worked out from
                // it.
                bus.BusSpeed = comms.SelectedBaudIndex;


                // Create new protocol manager to handle packet transfer between client and GUI
                // This is still a placeholder for different communications handling
                CommsProtocol prot = bus.Clients[comms.SelProtocolIndex];
                // The protocol's bus name is taken from the same selected bus.
                prot.CommsBusName = comms.GetBus(comms.SelectedBusIndex).BusName;

                // Define the CAN id filtering
                err = prot.Init(
                    srcId,
                    tarId,
                    clsGlobal.g_MainForm.GetParametersForTarget(comms.TargetName)
                    );

                // If protocol init fails, the bus's client list is left untouched and no worker is
                // started.
                if (err.ErrExists)
                {
                    return err;
                }


                // We actually need to clear the selected protocol from existing configs
                bus.Clients.Clear();
                // The bus is left holding only the selected protocol, so the worker sets up just
                // that one client.
                bus.Clients.Add(prot);

                // Open the bus background workera
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(bgConnect_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgConnect_RunWorkerCompleted);

                // Write out indication connection occurred
                clsGlobal.g_DebugLog.WriteLine(comms.TargetName+" connecting...");
                clsGlobal.g_DebugLog.WriteLine("Opening " + bus.BusName);

                // Show connecting to the user
                clsGlobal.g_MainForm.SetConnectionStatus(OzCommmsStatus.CONNECTING);
                // The control is marked as connected before the open completes. The completion
                // handler sets it back to DISCONNECTED if the worker reports an error.
                comms.IsConnected = OzCommmsStatus.CONNECTED;

                // Call an immediate update to thevisuals
                clsGlobal.g_MainForm.Update();
                this.Update();

                // The bus object itself is handed to the worker; the completion handler finds the
                // owning control by the protocol in the bus's client list.
                worker.RunWorkerAsync(bus);

            }
            return err;
        }

        private void newUc_DisconnectClicked(object sender, EventArgs e)
        {
            
            if (TargetDisconDelegate != null)
            {
                TargetDisconDelegate(sender, e);
            }
        }

        private void newUc_ProductChanged(object sender, EventArgs e)
        {
            ProductChangeEventArgs pe = (ProductChangeEventArgs)e;
            // The index is compared with <=, so an index equal to the count also triggers a
            // rescan. The rescan rebuilds myBusses for every target.
            if (pe.TargetIndex <= myTargets.Count)
            {
                GetDeviceList();
            }

            if (ProductChangedDelegate != null)
            {
                ProductChangedDelegate(sender, e);
            }
        }
        /// <summary>
        /// This method handles the connect to bus operation in a background thread.
        /// Added protocol handling.
        /// </summary>
        private void bgConnect_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the bus Object
            CommsBus bus = (CommsBus)e.Argument;
            Errors err = new Errors();

            // Local variable declarations
            bool busIsInUse = false;
            // The array holds the same bus reference that is passed to AddBus by ref. If AddBus
            // replaces the bus, slot 0 still holds the original.
            object[] ErrorArgs = new object[] { bus, err };

            // Add bus (this needs to be in a seperate thread also)
            err = clsGlobal.g_CommsManager.AddBus(ref bus);
            // A bus that is already registered is not treated as a failure here; it only affects
            // whether the bus is opened later.
            if (err.Id == OzErrors.BUS_NAME_IN_USE)
            {
                busIsInUse = true;
                clsGlobal.g_DebugLog.WriteLine("CommsForm.Connect: " + bus.BusName + "in use");
            }
            
            // For all valid protocol managers
            for (int i = 0; i < bus.Clients.Count; i++)
            {
                // Get the protocol manager
                CommsProtocol prot = bus.Clients[i];

                // Send to comms manager for initialization
                err = clsGlobal.g_CommsManager.AddProtocol(ref prot);
                // PROTOCOL_IN_USE is accepted as success. Any other error stops the work at once
                // and is reported through Result.
                if (err.Id != OzErrors.NONE && err.Id != OzErrors.PROTOCOL_IN_USE)
                {
                    // Return bus error
                    ErrorArgs[1] = err;
                    e.Result = ErrorArgs;
                    return;
                }
            }
            // Clients[0] always exists here, because ConnectBus leaves exactly one client on the
            // bus.
            clsGlobal.g_DebugLog.WriteLine("Protocol: " + bus.Clients[0].ProtocolType.ToDescription() + " initialized.");
            // All protocol managers have been received

            // Request open bus
            if (busIsInUse == false || bus.IsOpen == false)
            {
                // A bus that is already registered and already open is not opened again; slot 1
                // then still holds the original empty error.
                err = clsGlobal.g_CommsManager.OpenBus(bus.BusName);

                // Send up any errors
                ErrorArgs[1] = err;
            }
            
            
            e.Result = ErrorArgs;
        }

        /// <summary>
        /// This method handles the open bus return value.
        /// </summary>
        private void bgConnect_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Get the function inputs
                object[] ErrorArgs = (object[])e.Result;
                // Result is always the two-item array from DoWork. An exception thrown inside
                // DoWork leaves Result unreadable and throws here, into the catch below.
                CommsBus bus = (CommsBus)ErrorArgs[0];
                Errors err = (Errors)ErrorArgs[1];

                UCComms uc = null;
                // find the uc with the target selection
                for(int ucc = 0;ucc < myTargets.Count;ucc++)
                {
                    for (int i = 0; i < myTargets[ucc].BusCount; i++)
                    {
                        // GetBus returns a new bus with a new Id on every call, so the control is
                        // found by the protocol object it handed to ConnectBus instead.
                        if (myTargets[ucc].GetBusses()[i].Clients.Contains(bus.Clients[0]))
                        {
                            uc = myTargets[ucc];
                        }
                    }
                }

                // If error returned from worker
                if (err.ErrExists)
                {
                    // Write out indication connection occurred
                    clsGlobal.g_DebugLog.WriteLine("Could not open " + bus.BusName);
                    clsGlobal.g_DebugLog.WriteLine("Error: " + err.ToString());

                    // Show not connected to the user
                    clsGlobal.g_MainForm.SetConnectionStatus(OzCommmsStatus.ERROR);

                    // Send a message
                    MessageBox.Show(err.ToString(), "Bus Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The control can be gone if its target was deleted while the connection was
                    // in progress.
                    if (uc != null)
                    {
                        uc.IsConnected = OzCommmsStatus.DISCONNECTED;
                    }
                }
                else
                {
                    // Write out indication connection occurred
                    clsGlobal.g_DebugLog.WriteLine(bus.BusName + " opened.");

                    // Show connected to the user
                    clsGlobal.g_MainForm.SetConnectionStatus(OzCommmsStatus.CONNECTED);

                    if (uc != null)
                    {
                        uc.IsConnected = OzCommmsStatus.CONNECTED;
                    }
                }

                clsGlobal.g_MainForm.Update();
                this.Update();
            }
            catch (Exception ex)
            {
                clsGlobal.g_DebugLog.WriteLine("CommsForm.ConnectComplete: " + ex.Message);
                clsGlobal.g_MainForm.SetConnectionStatus(OzCommmsStatus.ERROR);
            }
        }
        
        /// <summary>
        /// The index must be valid for myTargets; no range check is done.
        /// </summary>
        public CommsSetup GetSessionConfig(int targetIndex)
        {
            CommsSetup cSetup = new CommsSetup();
            cSetup.selBus = myTargets[targetIndex].SelectedBusIndex;
            cSetup.selProtocol = myTargets[targetIndex].SelProtocolIndex;
            cSetup.busses = myTargets[targetIndex].GetBusses();
           
            return cSetup;
        }
        
#endregion

        private void bindingSource1_CurrentChanged(object sender, EventArgs e)
        {

        }

        private void bindingSource2_CurrentChanged(object sender, EventArgs e)
        {

        }


    }
} // END CommsForm.cs
