/*
 * A WinForms panel for choosing a product, a communication bus with its baud rate, and a protocol
 * client with its target and source ids. The host fills it through ProductTypes, ProtocolTypes and
 * AddBus, and each added CommsBus sits in myBusses at the same index as its name in the bus combo
 * box. Selecting a bus rebuilds the protocol, id and baud controls from that bus; selecting a
 * protocol shows that client's ids. Editing an id or the baud rate writes straight back into the
 * selected client or bus. Connect, disconnect, product and target-name changes reach the host
 * through four events, and IsConnected locks or unlocks the inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelsaLin;
using SessionFileLib;
using SeldaNia.Classes;
using OzErrorsLib;
using EnumExtensions;
using OzCanDriverLib; // for CAN bit rates

namespace SeldaNia
{
    public class UCComms : UserControl
    {
        // for delegates
        public delegate void EventHandler(object sender, EventArgs e);
        /// <summary>
        /// Each event keeps its handlers in a private delegate field, which the control handlers
        /// below call directly. Inside this class the name EventHandler means the nested delegate,
        /// so the designer code spells out System.EventHandler.
        /// </summary>
        public event EventHandler TargetChanged
        {
            add { TargetChangedDelegate += value; }
            remove { TargetChangedDelegate -= value; }
        }
        public event EventHandler ConnectClicked
        {
            add { ConnectDelegate += value; }
            remove { ConnectDelegate -= value; }
        }
        public event EventHandler DisconnectClicked
        {
            add { DisconnectDelegate += value; }
            remove { DisconnectDelegate -= value; }
        }
        /// <summary>
        /// Raised with ProductChangeEventArgs, which carry this panel's Id and the newly selected
        /// product, after the panel's busses have been cleared.
        /// </summary>
        public event EventHandler ProductChanged
        {
            add { ProductChangedDelegate += value; }
            remove { ProductChangedDelegate -= value; }
        }

        // end of delegates

        static int lastId = 0;

        #region Class variables
        /// <summary>
        /// Starts as the next value of the shared static counter but can be overwritten through Id.
        /// </summary>
        private int myId;         
        private OzCommmsStatus conStatus;
        
        /// <summary>
        /// Parallel to cbBus.Items: entry i is the bus whose name is item i. The protocol, id and
        /// baud handlers all index this list with the bus combo's index.
        /// </summary>
        private List<CommsBus> myBusses;
        /// <summary>
        /// Combo index of the product last acted on. cbProdId_SelectedIndexChanged compares against
        /// it to react only to a real change of product.
        /// </summary>
        int lastIndex = -1;

        private EventHandler TargetChangedDelegate = null;
        private EventHandler ConnectDelegate = null;
        private EventHandler DisconnectDelegate = null;
        private EventHandler ProductChangedDelegate = null;

        /// <summary>
        /// Same order as cbProdId.Items, so the combo's selected index picks the product here.
        /// </summary>
        OzProductIds[] myProducts;

        OzProtocolTypes[] myProtocols;
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnButtons;
        private System.Windows.Forms.Button bDisconnect;
        private System.Windows.Forms.Button bCon;
        private System.Windows.Forms.Panel pnProtocol;
        private System.Windows.Forms.ComboBox cbProtocol;
        private System.Windows.Forms.Label lblProtocol;
        private System.Windows.Forms.Panel pnPhys;
        private System.Windows.Forms.ComboBox cbBaud;
        private System.Windows.Forms.Label lblBaud;
        private System.Windows.Forms.Label lblBus;
        private System.Windows.Forms.ComboBox cbBus;
        private System.Windows.Forms.TextBox txtTarId;
        private System.Windows.Forms.Label lblDest;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox txtTarName;
        private System.Windows.Forms.Label lblTarName;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.ComboBox cbProdId;
        private System.Windows.Forms.TextBox txtSource;
        private System.Windows.Forms.Label lblSource;
        #endregion

        #region Constructors and Destructors

        public UCComms()
        {
            InitializeComponent();

            // Post-increment: the first panel gets id 0, the second 1, and so on.
            myId = lastId++;;
            myBusses = new List<CommsBus>();

            // Empty arrays rather than null, so the ProductTypes, ProtocolTypes and SelProductType
            // loops and lookups work before the host fills them.
            myProducts = new OzProductIds[0];

            myProtocols = new OzProtocolTypes[0];

        }

        ~UCComms()
        {
            Dispose(false);
        }

        /// <summary>
        /// Every instance takes the next id from the shared counter in the constructor. None is
        /// handed back here, so a live panel's id is never given out again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (myBusses != null)
            {
                myBusses.Clear();
            }
            myBusses = null;
            myProducts = null;
            myProtocols = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /*
         * public int Id
         * 
         * Allows the setting and retrieving of the UCComms Id
         * 
         */
        public int Id
        {
            get
            {
                return myId;
            }
            set
            {
                myId = value;
            }
        }

        /* 
         * public OzCommmsStatus IsConnected
         * 
         * Allows the setting and retrieving of the connection status 
         * 
         */
        public OzCommmsStatus IsConnected
        {
            get
            {
                return conStatus;
            }
            // Any status other than CONNECTED is stored as DISCONNECTED, so the getter only ever
            // returns one of those two once it has been set.
            set
            {
                this.conStatus = value;
                if(conStatus == OzCommmsStatus.CONNECTED)
                {                    
                  enableControls(false);                    
                }
                else
                {
                    this.conStatus = OzCommmsStatus.DISCONNECTED;
                    enableControls(true);                    
                }
            }
        }

        /* 
         * public string TargetName
         * 
         * Allows the setting and retrieving of the target name.
         * 
         */
        public string TargetName
        {
            get
            {
                return this.txtTarName.Text;
            }
            // Writing the box raises txtTarName_TextChanged when the text differs, so setting this
            // property also fires TargetChanged.
            set
            {
                this.txtTarName.Text = value;
            }
        }
        /// <summary>
        /// Read through GetId, so "0x1F" in the box comes back as "31"; the setter writes the raw
        /// text, which runs txtSource_TextChanged.
        /// </summary>
        public string SourceId
        {
            get
            {
                return GetId(txtSource.Text);
            }
            set
            {
                txtSource.Text = value;
            }
        }
        public string TargetId
        {
            get
            {
                return GetId(txtTarId.Text);
            }
            set
            {
                this.txtTarId.Text = value;
            }
        }

        /// <summary>
        /// Normalises an id typed in the boxes to a decimal string. Any 'x' or 'X' marks the text
        /// as hex: "0x1F" becomes "31", and a bare "0x" becomes "0". Text with no 'x' is returned
        /// unchanged and read as decimal later, so "10" means ten, not sixteen. Empty text gives
        /// "0". Text that is not hex after an 'x' is returned as typed, so it does not parse later.
        /// </summary>
        private string GetId(string origId)
        {
            string strId = origId;
            if (strId.Contains("x") || strId.Contains("X"))
            {
                // Every 'x' is removed wherever it sits, not just a leading prefix: "1x2" becomes
                // "12" and parses as hex 0x12, giving "18".
                strId = strId.Replace("0x", "");
                strId = strId.Replace("0X", "");
                strId = strId.Replace("x", "");
                strId = strId.Replace("X", "");
                if (strId.Length == 0)
                {
                    strId = "0";
                }
                else
                {
                    int hexId;
                    // HexNumber parses into a signed int, so eight digits with the top bit set
                    // come out negative: "0xFFFFFFFF" gives "-1".
                    if (int.TryParse(strId, System.Globalization.NumberStyles.HexNumber, null, out hexId))
                    {
                        strId = hexId.ToString();
                    }
                    else
                    {
                        strId = origId;
                    }
                }
            }
            // Catches empty text that had no 'x' at all, so an empty box reads as "0".
            if (strId.Length == 0)
            {
                strId = "0";
            }
            return strId;
        }


        public OzProductIdsEnum SelProductType
        {
            get
            {
               // Relies on ProductTypes having filled the combo in myProducts order; with nothing
               // selected the result is NONE.
               if (cbProdId.SelectedIndex >= 0)
               {
                  return myProducts[cbProdId.SelectedIndex].Id;
               }
               else
               {
                  return OzProductIdsEnum.NONE;
               }
            }
            set
            {
                int i;

                for(i=0; i < myProducts.Length; i++)
                {
                    if(myProducts[i].Id == value)
                    {
                        // lastIndex is updated before the text is set. When the text selects the
                        // matching item, cbProdId_SelectedIndexChanged sees no change from
                        // lastIndex, so setting the product from code neither clears the busses
                        // nor raises ProductChanged.
                        lastIndex = i;
                        cbProdId.Text = myProducts[i].Description;
                        break;
                    }
                }
            }

        }
        public OzProductIds[] ProductTypes
        {
            get
            {
                return myProducts;
            }
            // An empty array is ignored and the previous list and combo items are kept. Otherwise
            // the combo is refilled in array order so indexes line up.
            set
            {
                OzProductIds[] prodTypes = value;
                if (prodTypes.Length > 0)
                {
                    this.cbProdId.Items.Clear();
                    foreach (OzProductIds type in prodTypes)
                    {
                        this.cbProdId.Items.Add(type.Description);
                    }
                    myProducts = value;
                }
            }
        }
        public int BusCount
        {
            get
            {
                return cbBus.Items.Count;
            }

        }
        public int SelectedBusIndex
        {
            get
            {
                // Clamps into range: with three busses and nothing selected it returns 0. It
                // returns -1 only when the bus list is empty, because 0 is then clamped to Count -
                // 1.
                int ind = cbBus.SelectedIndex;
                if(ind < 0)
                {
                    ind = 0;
                
                }
                if(ind >= cbBus.Items.Count)
                {
                    ind = cbBus.Items.Count - 1;
                }
                return ind;
            }
            set
            {
                // Values past the end select the last bus; negative values do nothing.
                int ind = value;
                if (ind >= cbBus.Items.Count)
                {
                    ind = cbBus.Items.Count - 1;
                }
                if (ind >= 0)
                {
                    this.cbBus.SelectedIndex = ind;
                    // The combo box raises its change event only when the index actually changes.
                    // This call rebuilds the protocol, id and baud controls even when the same bus
                    // is chosen again.
                    BusChanged();
                }
            }
        }
        public int SelProtocolIndex
        {
            get
            {
                // Same clamping as SelectedBusIndex: -1 only when the protocol combo is empty.
                int ind = cbProtocol.SelectedIndex;
                if (ind < 0)
                {
                    ind = 0;

                }
                if (ind >= cbProtocol.Items.Count)
                {
                    ind = cbProtocol.Items.Count - 1;
                }
                return ind;

            }
            set
            {
                int ind = value;
                if (ind >= cbProtocol.Items.Count)
                {
                    ind = cbProtocol.Items.Count - 1;
                }
                if (ind >= 0)
                {
                    // If the index changes, cbProtocol_SelectedIndexChanged has already written
                    // the ids; writing them again here covers an unchanged index. The id text
                    // handlers see values equal to the stored ones and do not re-initialise the
                    // client.
                    this.cbProtocol.SelectedIndex = ind;
                    int busInd = SelectedBusIndex;
                    int protInd = cbProtocol.SelectedIndex;

                    // busInd is -1 when no bus exists, which skips the id lookup even though the
                    // protocol combo may hold entries from ProtocolTypes.
                    if (busInd >= 0 && protInd >= 0)
                    {
                        // Ids are shown as hex with a 0x prefix, e.g. a target of 31 shows as
                        // "0x1F"; GetId turns this back into "31".
                        this.txtTarId.Text = "0x" + myBusses[busInd].Clients[protInd].TargetId.ToString("X");
                        this.txtSource.Text = "0x" + myBusses[busInd].Clients[protInd].SourceId.ToString("X");
                    }
                }
            }
        }
        public OzProtocolTypes[] ProtocolTypes
        {
            get
            {
                return myProtocols;
            }
            set
            {
                // As with ProductTypes, an empty array leaves the current list untouched.
                if(value.Length > 0)
                {
                    this.cbProtocol.Items.Clear();
                    foreach (OzProtocolTypes type in value)
                    {
                        this.cbProtocol.Items.Add(type.ToDescription());
                    }
                    myProtocols = value;
                }
            }
        }
        public OzProtocolTypes ProtocolType 
        {
            get
            {
                // Indexes myProtocols with the protocol combo's position, so it depends on the
                // combo holding the entries in myProtocols order.
                return myProtocols[cbProtocol.SelectedIndex];
            }
            set
            {
                for (int i = 0; i < myProtocols.Length; i++)
                {
                    if (myProtocols[i] == value)
                    {
                        cbProtocol.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        public int ProtocolId
        {
            get
            {
                try
                {
                    // Any failure, such as an empty bus list or a bus with no clients, is logged
                    // and reported as -1 instead of being thrown.
                    return myBusses[SelectedBusIndex < 0 ? 0 : SelectedBusIndex].Clients[SelProtocolIndex < 0 ? 0 : SelProtocolIndex].Id;
                }
                catch (System.Exception ex)
                {
                    clsGlobal.g_DebugLog.WriteLine("UCComms.ProtocolId: " + ex.Message);
                    return -1;
                }
            }
        }

        public int SelectedBaudIndex
        {
            get
            {
                // Unlike the bus and protocol indexes this is not clamped and is -1 when no baud
                // rate is selected.
                return cbBaud.SelectedIndex;
            }
        }

        #endregion

        #region Subroutines and Functions

        /*
         * Name: private void txtTarName_TextChanged(object sender, EventArgs e)
         * 
         * Description: called when text is updated in the target name box. It 
         * raises the TargetChanged event
         * 
         */
        private void txtTarName_TextChanged(object sender, EventArgs e)
        {
            if (TargetChangedDelegate != null)
            {
                TargetChangedDelegate(sender, e);
            }
        }

        private void bCon_Click(object sender, EventArgs e)
        {
            // SelectedBusIndex is -1 only when the bus combo is empty, so both tests catch the
            // case where no bus has been added.
            if (SelectedBusIndex == -1 || cbBus.Items.Count == 0)
            {
                MessageBox.Show("No busses found. Please Connect a device, then re-select product type", "No Devices found", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            else
            {
                // The panel itself is passed as sender so the host can read its settings and Id.
                if (ConnectDelegate != null) ConnectDelegate(this, e);
            }
        }

        private void bDisconnect_Click(object sender, EventArgs e)
        {
            if (DisconnectDelegate != null) DisconnectDelegate(this, e);
        }

        private void PopulateBaudList(int speedIndex, OzCommTypes busType)
        {
            cbBaud.Items.Clear();
            // Every bus type other than SERIAL_PORT gets the CAN bit rates. Entries follow
            // Enum.GetValues order, so a stored speed index is a position in that list.
            if (busType != OzCommTypes.SERIAL_PORT)
            {
                foreach (OzCanBitRate br in System.Enum.GetValues(typeof(OzCanBitRate)))
                {
                    this.cbBaud.Items.Add(br.ToDescription());
                }
            }
            else
            {
                // Serial port list
                foreach (OzSerBaudRates br in System.Enum.GetValues(typeof(OzSerBaudRates)))
                {
                    this.cbBaud.Items.Add(br.ToDescription());
                }

            }
            // Selecting an entry raises cbBaud_SelectedIndexChanged, which writes the index back
            // into the selected bus's BusSpeed; a negative speed selects the first rate.
            if (speedIndex >= 0)
            {
                this.cbBaud.SelectedIndex = speedIndex;
            }
            else
            {
                this.cbBaud.SelectedIndex = 0;
            }
        }
        public void SetSpeedIndex(int speedIndex)
        {
            // Only acts when at least one bus exists, since SelectedBusIndex is otherwise -1.
            if (this.SelectedBusIndex >= 0)
            {
                PopulateBaudList(speedIndex, this.myBusses[this.SelectedBusIndex].BusType);
            }
        }
        /// <summary>
        /// Used by IsConnected: the inputs and Connect take isEnabled, while Disconnect takes its
        /// opposite, so only one of the two buttons is usable at a time.
        /// </summary>
        private void enableControls(bool isEnabled)
        {
            txtSource.Enabled = isEnabled;
            txtTarId.Enabled = isEnabled;
            cbBaud.Enabled = isEnabled;
            cbBus.Enabled = isEnabled;
            cbProdId.Enabled = isEnabled;
            cbProtocol.Enabled = isEnabled;
            bCon.Enabled = isEnabled;
            bDisconnect.Enabled = !isEnabled;
        }

        /*
         * name: cbBus_SelectedIndexChanged(object sender, EventArgs e)
         * desc: called when the user changes the bus drop down box. It updates the
         * protocol, id and baud rate controls for the selected bus
         * 
         */
        private void cbBus_SelectedIndexChanged(object sender, EventArgs e)
        {
            BusChanged();
        }

        /// <summary>
        /// Rebuilds the protocol list, ids and baud list for the selected bus. The protocol index
        /// is kept across busses, or the last client is chosen where the new bus has fewer. With no
        /// busses everything is disabled and cleared. The warning box appears only while the panel
        /// is visible, so filling the panel before it is shown does not pop it up.
        /// </summary>
        private void BusChanged()
        {
            // Read before the protocol combo is cleared, so the protocol position chosen on the
            // previous bus carries over.
            int busInd = SelectedBusIndex < 0 ? 0 : SelectedBusIndex;
            int protInd = SelProtocolIndex < 0 ? 0 : SelProtocolIndex;

            if (cbBus.Items.Count == 0)
            {
                cbProtocol.Enabled = false;
                cbBaud.Enabled = false;
                txtSource.Enabled = false;
                txtTarId.Enabled = false;
                cbBaud.Items.Clear();
                cbProtocol.Items.Clear();
                if (this.Visible)
                {
                    MessageBox.Show("No communication devices found for:\n" + SelProductType.ToDescription() + ".", "Device Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    clsGlobal.g_DebugLog.WriteLine("UCComms.BusChanged: no devices found for " + SelProductType.ToDescription());
                }
            }
            else
            {
                cbProtocol.Enabled = true;
                cbBaud.Enabled = true;
                txtSource.Enabled = true;
                txtTarId.Enabled = true;
                cbProtocol.Items.Clear();
                // Clears any typed or left-over text that Items.Clear does not remove.
                cbProtocol.Text = "";
                foreach (CommsProtocol prot in myBusses[busInd].Clients)
                {
                    this.cbProtocol.Items.Add(prot.ProtocolType.ToDescription());
                }
                // Clamps the carried-over index: index 2 on a bus with two clients becomes 1. A
                // bus with no clients gives -1, which leaves nothing selected.
                if (protInd >= myBusses[busInd].Clients.Count)
                {
                    protInd = myBusses[busInd].Clients.Count - 1;
                }
                // A changed index raises cbProtocol_SelectedIndexChanged, which also writes the
                // ids; the lines below write them in any case.
                cbProtocol.SelectedIndex = protInd;
                if (myBusses[busInd].Clients.Count > 0)
                {
                    this.txtTarId.Text = "0x" + myBusses[busInd].Clients[protInd].TargetId.ToString("X");
                    this.txtSource.Text = "0x" + myBusses[busInd].Clients[protInd].SourceId.ToString("X");
                }
                else
                {
                    // Placeholder ids shown when the bus has no clients. Nothing is stored, and
                    // the text handlers skip a missing bus or client.
                    this.txtTarId.Text = "0x01";
                    this.txtSource.Text = "0x00";
                }
                // Restores this bus's saved baud index into the refilled list.
                PopulateBaudList(myBusses[busInd].BusSpeed, myBusses[busInd].BusType);
            }
        }

        /*
         * Name: private void cbProtocol_SelectedIndexChanged(object sender, EventArgs e)
         * 
         * Description: this subroutine is called when the user changes the protocol drop 
         * down list. it shows the target and source ids of the selected protocol
         * 
         */
        private void cbProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indexes the bus and client directly, so it expects the protocol combo to hold the
            // selected bus's clients, as BusChanged arranges.
            int protInd = SelProtocolIndex < 0 ? 0 : SelProtocolIndex;
            int busInd = SelectedBusIndex < 0 ? 0 : SelectedBusIndex;

            this.txtTarId.Text = "0x" + myBusses[busInd].Clients[protInd].TargetId.ToString("X");
            this.txtSource.Text = "0x" + myBusses[busInd].Clients[protInd].SourceId.ToString("X");
        }

        /*
         * Name: private void cbProdId_SelectedIndexChanged(object sender, EventArgs e)
         * 
         * Description: this subroutine is called when the user changes the product ID drop
         * down list. it clears the busses and raises the ProductChanged event
         * 
         */
        private void cbProdId_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-selecting the same product, or a selection made through SelProductType, does
            // nothing.
            if (lastIndex != cbProdId.SelectedIndex)
            {
                if (ProductChangedDelegate != null)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // The busses of the previous product are dropped before the host is told, so a
                    // handler can add the new product's busses with AddBus into an empty panel.
                    ClearBusses();
                    ProductChangedDelegate(this, new ProductChangeEventArgs(this.Id, this.SelProductType));
                    this.Cursor = Cursors.Default;
                }
                // Updated even with no subscriber, so a later return to this product is still seen
                // as no change.
                lastIndex = cbProdId.SelectedIndex;
            }
        }

        /// <summary>
        /// Runs for every text change, including ids written by BusChanged or the protocol
        /// handlers. Comparing with the stored value means only a real edit re-initialises the
        /// client. Typing "0x" first gives "0", and text that is not a number leaves the client
        /// as it was.
        /// </summary>
        private void txtTarId_TextChanged(object sender, EventArgs e)
        {
            int protInd = SelProtocolIndex < 0 ? 0 : SelProtocolIndex;
            int busInd = SelectedBusIndex < 0 ? 0 : SelectedBusIndex;
            int tarId, srcId;
            if (busInd >= myBusses.Count || protInd >= myBusses[busInd].Clients.Count || !int.TryParse(TargetId, out tarId) || !int.TryParse(SourceId, out srcId))
            {
                return;
            }
            // Only a change of target re-initialises the client, keeping the client's Parameters
            // and taking the source id from the other box.
            if (tarId != myBusses[busInd].Clients[protInd].TargetId)
            {
                myBusses[busInd].Clients[protInd].Init(srcId, tarId, myBusses[busInd].Clients[protInd].Parameters);
            }
        }

        /// <summary>
        /// Mirror of txtTarId_TextChanged: only a change of source id re-initialises the client,
        /// with the target taken from the other box.
        /// </summary>
        private void txtSource_TextChanged(object sender, EventArgs e)
        {
            int protInd = SelProtocolIndex < 0 ? 0 : SelProtocolIndex;
            int busInd = SelectedBusIndex < 0 ? 0 : SelectedBusIndex;
            int srcId, tarId;
            if (busInd >= myBusses.Count || protInd >= myBusses[busInd].Clients.Count || !int.TryParse(SourceId, out srcId) || !int.TryParse(TargetId, out tarId))
            {
                return;
            }
            if (srcId != myBusses[busInd].Clients[protInd].SourceId)
            {
                myBusses[busInd].Clients[protInd].Init(srcId, tarId, myBusses[busInd].Clients[protInd].Parameters);
            }
        }

        /// <summary>
        /// Stores the combo position, not a rate, as the bus speed; PopulateBaudList later uses it
        /// to reselect the same entry.
        /// </summary>
        private void cbBaud_SelectedIndexChanged(object sender, EventArgs e)
        {
            int busInd = SelectedBusIndex < 0 ? 0 : SelectedBusIndex;
            int speedInd = cbBaud.SelectedIndex < 0 ? 0 : cbBaud.SelectedIndex;
            myBusses[busInd].BusSpeed = speedInd;
        }

        /// <summary>
        /// Returns a default Errors on success, ALREADY_EXISTS when this panel already has a bus of
        /// the incoming name, and NOT_FOUND when no free bus of the same type is available.
        /// </summary>
        public Errors AddBus(CommsBus bus)
        {
            Errors ret = new Errors();

            foreach (CommsBus tmpBus in myBusses)
            {
                if (tmpBus.BusName == bus.BusName)
                {
                    return new Errors(OzErrors.ALREADY_EXISTS, "UCComms.AddBus already has " + bus.BusName + ".");
                }
            }
            bool match = false;
            bool taken = false;
            // The incoming name is replaced by the first available bus of the same type not yet
            // used by this panel. With serial ports COM1 and COM2 available and COM1 already
            // added, the bus becomes COM2.
            foreach (AvailBusses bs in clsGlobal.g_MainForm.myComForm.AvailableBusses)
            {
                if (bus.BusType == bs.type)
                {
                    taken = false;
                    foreach (CommsBus bu in myBusses)
                    {
                        if (bu.BusName == bs.name)
                        {
                            taken = true;
                        }
                    }
                    if (!taken)
                    {
                        bus.BusName = bs.name;
                        match = true;
                        break;
                    }
                }
            }
            if (!match)
            {
                return new Errors(OzErrors.NOT_FOUND, "UCComms.AddBus: " + bus.BusName + " is not available");
            }

            // A bus with no clients gets one for each valid protocol of every loaded product that
            // supports this bus type, each initialised with source id 1 and target id 0. The break
            // stops after the first matching bus type, so a protocol is added once per product.
            if (bus.Clients.Count == 0)
            {
                foreach (ProductData prodData in ProductFileHandler.Products)
                {
                    foreach (OzProtocolTypes protType in prodData.ValidProtocols)
                    {
                        CommsProtocol protTemp = CommsProtocol.GetType(protType);
                        foreach (OzCommTypes busType in protTemp.ValidBusTypes)
                        {
                            if (busType == bus.BusType)
                            {
                                protTemp.CommsBusName = bus.BusName;
                                protTemp.Init(1, 0, null);
                                bus.Clients.Add(protTemp);
                                break;
                            }
                        }
                    }
                }
            }
            // The bus and its name are appended together so that myBusses and cbBus.Items keep the
            // same indexes. Adding an item does not change the bus selection, so BusChanged does
            // not run here.
            myBusses.Add(bus);
            this.cbBus.Items.Add(bus.BusName);
            foreach (CommsProtocol prot in bus.Clients)
            {
                // Protocol names are appended to whatever the combo already holds; BusChanged
                // later replaces them with the selected bus's clients.
                this.cbProtocol.Items.Add(prot.ProtocolType.ToDescription());
            }

            return ret;
        }
        /// <summary>
        /// Empties the bus list and all three combo boxes together so their indexes stay matched.
        /// </summary>
        public void ClearBusses()
        {
            this.myBusses.Clear();
            this.cbBus.Items.Clear();
            this.cbBus.Text = "";
            this.cbBaud.Items.Clear();
            this.cbBaud.Text = "";
            this.cbProtocol.Items.Clear();
            this.cbProtocol.Text = "";
        }
        public List<CommsBus> GetBusses()
        {
            // The panel's own list, so changes made by the caller show up in the panel.
            return this.myBusses;
        }
        /// <summary>
        /// Returns a new CommsBus with the same name, type, speed and settings. Its Clients list is
        /// new, but the entries are the same protocol objects, so changing a client through it
        /// changes the panel's client.
        /// </summary>
        public CommsBus GetBus(int busInd)
        {
            CommsBus bus = new CommsBus(this.myBusses[busInd].BusName, this.myBusses[busInd].BusType);
            bus.BusSpeed = this.myBusses[busInd].BusSpeed;
            bus.BusSettings = this.myBusses[busInd].BusSettings;
            foreach(CommsProtocol prot in this.myBusses[busInd].Clients)
            {
                bus.Clients.Add(prot);
            }
            return bus ;
        }
        public CommsProtocol GetProtocol(int busInd, int protInd)
        {
            // The panel's own client object; an index out of range throws from the list indexer.
            return this.myBusses[busInd].Clients[protInd];
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls and wires their events. Disconnect starts disabled, matching the
        /// panel's initial disconnected state.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnButtons = new System.Windows.Forms.Panel();
            this.bDisconnect = new System.Windows.Forms.Button();
            this.bCon = new System.Windows.Forms.Button();
            this.pnProtocol = new System.Windows.Forms.Panel();
            this.txtSource = new System.Windows.Forms.TextBox();
            this.lblSource = new System.Windows.Forms.Label();
            this.txtTarId = new System.Windows.Forms.TextBox();
            this.lblDest = new System.Windows.Forms.Label();
            this.cbProtocol = new System.Windows.Forms.ComboBox();
            this.lblProtocol = new System.Windows.Forms.Label();
            this.pnPhys = new System.Windows.Forms.Panel();
            this.cbBaud = new System.Windows.Forms.ComboBox();
            this.lblBaud = new System.Windows.Forms.Label();
            this.lblBus = new System.Windows.Forms.Label();
            this.cbBus = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtTarName = new System.Windows.Forms.TextBox();
            this.lblTarName = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.cbProdId = new System.Windows.Forms.ComboBox();
            this.pnButtons.SuspendLayout();
            this.pnProtocol.SuspendLayout();
            this.pnPhys.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnButtons
            // 
            this.pnButtons.Controls.Add(this.bDisconnect);
            this.pnButtons.Controls.Add(this.bCon);
            this.pnButtons.Location = new System.Drawing.Point(3, 221);
            this.pnButtons.Name = "pnButtons";
            this.pnButtons.Size = new System.Drawing.Size(279, 31);
            this.pnButtons.TabIndex = 5;
            // 
            // bDisconnect
            // 
            this.bDisconnect.Enabled = false;
            this.bDisconnect.Location = new System.Drawing.Point(194, 3);
            this.bDisconnect.Name = "bDisconnect";
            this.bDisconnect.Size = new System.Drawing.Size(75, 23);
            this.bDisconnect.TabIndex = 1;
            this.bDisconnect.Text = "Disconnect";
            this.bDisconnect.UseVisualStyleBackColor = true;
            this.bDisconnect.Click += new System.EventHandler(this.bDisconnect_Click);
            // 
            // bCon
            // 
            this.bCon.Location = new System.Drawing.Point(113, 3);
            this.bCon.Name = "bCon";
            this.bCon.Size = new System.Drawing.Size(75, 23);
            this.bCon.TabIndex = 0;
            this.bCon.Text = "Connect";
            this.bCon.UseVisualStyleBackColor = true;
            this.bCon.Click += new System.EventHandler(this.bCon_Click);
            // 
            // pnProtocol
            // 
            this.pnProtocol.Controls.Add(this.txtSource);
            this.pnProtocol.Controls.Add(this.lblSource);
            this.pnProtocol.Controls.Add(this.txtTarId);
            this.pnProtocol.Controls.Add(this.lblDest);
            this.pnProtocol.Controls.Add(this.cbProtocol);
            this.pnProtocol.Controls.Add(this.lblProtocol);
            this.pnProtocol.Location = new System.Drawing.Point(3, 127);
            this.pnProtocol.Name = "pnProtocol";
            this.pnProtocol.Size = new System.Drawing.Size(279, 94);
            this.pnProtocol.TabIndex = 4;
            // 
            // txtSource
            // 
            this.txtSource.Location = new System.Drawing.Point(113, 65);
            this.txtSource.Name = "txtSource";
            this.txtSource.Size = new System.Drawing.Size(156, 20);
            this.txtSource.TabIndex = 9;
            this.txtSource.TextChanged += new System.EventHandler(this.txtSource_TextChanged);
            // 
            // lblSource
            // 
            this.lblSource.AutoSize = true;
            this.lblSource.Location = new System.Drawing.Point(13, 65);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new System.Drawing.Size(56, 13);
            this.lblSource.TabIndex = 8;
            this.lblSource.Text = "Source Id:";
            // 
            // txtTarId
            // 
            this.txtTarId.Location = new System.Drawing.Point(113, 37);
            this.txtTarId.Name = "txtTarId";
            this.txtTarId.Size = new System.Drawing.Size(156, 20);
            this.txtTarId.TabIndex = 7;
            this.txtTarId.TextChanged += new System.EventHandler(this.txtTarId_TextChanged);
            // 
            // lblDest
            // 
            this.lblDest.AutoSize = true;
            this.lblDest.Location = new System.Drawing.Point(13, 37);
            this.lblDest.Name = "lblDest";
            this.lblDest.Size = new System.Drawing.Size(53, 13);
            this.lblDest.TabIndex = 6;
            this.lblDest.Text = "Target Id:";
            // 
            // cbProtocol
            // 
            this.cbProtocol.FormattingEnabled = true;
            this.cbProtocol.Location = new System.Drawing.Point(113, 8);
            this.cbProtocol.Name = "cbProtocol";
            this.cbProtocol.Size = new System.Drawing.Size(156, 21);
            this.cbProtocol.TabIndex = 5;
            this.cbProtocol.SelectedIndexChanged += new System.EventHandler(this.cbProtocol_SelectedIndexChanged);
            // 
            // lblProtocol
            // 
            this.lblProtocol.AutoSize = true;
            this.lblProtocol.Location = new System.Drawing.Point(13, 10);
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.Size = new System.Drawing.Size(49, 13);
            this.lblProtocol.TabIndex = 4;
            this.lblProtocol.Text = "Protocol:";
            // 
            // pnPhys
            // 
            this.pnPhys.Controls.Add(this.cbBaud);
            this.pnPhys.Controls.Add(this.lblBaud);
            this.pnPhys.Controls.Add(this.lblBus);
            this.pnPhys.Controls.Add(this.cbBus);
            this.pnPhys.Location = new System.Drawing.Point(3, 65);
            this.pnPhys.Name = "pnPhys";
            this.pnPhys.Size = new System.Drawing.Size(279, 62);
            this.pnPhys.TabIndex = 3;
            // 
            // cbBaud
            // 
            this.cbBaud.FormattingEnabled = true;
            this.cbBaud.Location = new System.Drawing.Point(113, 34);
            this.cbBaud.Name = "cbBaud";
            this.cbBaud.Size = new System.Drawing.Size(156, 21);
            this.cbBaud.TabIndex = 3;
            this.cbBaud.SelectedIndexChanged += new System.EventHandler(this.cbBaud_SelectedIndexChanged);
            // 
            // lblBaud
            // 
            this.lblBaud.AutoSize = true;
            this.lblBaud.Location = new System.Drawing.Point(13, 36);
            this.lblBaud.Name = "lblBaud";
            this.lblBaud.Size = new System.Drawing.Size(61, 13);
            this.lblBaud.TabIndex = 2;
            this.lblBaud.Text = "Baud Rate:";
            // 
            // lblBus
            // 
            this.lblBus.AutoSize = true;
            this.lblBus.Location = new System.Drawing.Point(13, 10);
            this.lblBus.Name = "lblBus";
            this.lblBus.Size = new System.Drawing.Size(76, 13);
            this.lblBus.TabIndex = 1;
            this.lblBus.Text = "Port Selection:";
            // 
            // cbBus
            // 
            this.cbBus.FormattingEnabled = true;
            this.cbBus.Location = new System.Drawing.Point(113, 7);
            this.cbBus.Name = "cbBus";
            this.cbBus.Size = new System.Drawing.Size(156, 21);
            this.cbBus.TabIndex = 0;
            this.cbBus.SelectedIndexChanged += new System.EventHandler(this.cbBus_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtTarName);
            this.panel1.Controls.Add(this.lblTarName);
            this.panel1.Controls.Add(this.lblProduct);
            this.panel1.Controls.Add(this.cbProdId);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(279, 62);
            this.panel1.TabIndex = 4;
            // 
            // txtTarName
            // 
            this.txtTarName.Location = new System.Drawing.Point(113, 36);
            this.txtTarName.Name = "txtTarName";
            this.txtTarName.Size = new System.Drawing.Size(156, 20);
            this.txtTarName.TabIndex = 8;
            this.txtTarName.TextChanged += new System.EventHandler(this.txtTarName_TextChanged);
            // 
            // lblTarName
            // 
            this.lblTarName.AutoSize = true;
            this.lblTarName.Location = new System.Drawing.Point(13, 36);
            this.lblTarName.Name = "lblTarName";
            this.lblTarName.Size = new System.Drawing.Size(72, 13);
            this.lblTarName.TabIndex = 2;
            this.lblTarName.Text = "Target Name:";
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Location = new System.Drawing.Point(13, 10);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(71, 13);
            this.lblProduct.TabIndex = 1;
            this.lblProduct.Text = "Product Type";
            // 
            // cbProdId
            // 
            this.cbProdId.FormattingEnabled = true;
            this.cbProdId.Location = new System.Drawing.Point(113, 7);
            this.cbProdId.Name = "cbProdId";
            this.cbProdId.Size = new System.Drawing.Size(156, 21);
            this.cbProdId.TabIndex = 0;
            this.cbProdId.SelectedIndexChanged += new System.EventHandler(this.cbProdId_SelectedIndexChanged);
            // 
            // UCComms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnButtons);
            this.Controls.Add(this.pnProtocol);
            this.Controls.Add(this.pnPhys);
            this.Name = "UCComms";
            this.Size = new System.Drawing.Size(287, 257);
            this.pnButtons.ResumeLayout(false);
            this.pnProtocol.ResumeLayout(false);
            this.pnProtocol.PerformLayout();
            this.pnPhys.ResumeLayout(false);
            this.pnPhys.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
