/*
 * Shows a target's configuration parameters in a grid. The user can filter which ones appear, edit
 * new values within each row's min and max, and send read, write, reset and reload requests to the
 * device. Every outgoing request is built as a CONFIG OzProtocolMessage and handed to the
 * RequestHandler subscribers. Replies come back through UpdateValue into a locked queue, which the
 * update timer drains in GetParameters to refresh the matching rows. myConfig and the checked list
 * keep each parameter at the same index, while the grid holds only the rows currently shown,
 * matched to entries by PID whether the ID cell shows decimal or hex text. Start must run before
 * requests go out, and string tags on cbList and cbSelect mark changes made by code so their
 * handlers skip work meant for user clicks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using OzParameterLib;
using SelsaLin;
using SessionFileLib;
using SeldaNia.Classes;
using EnumExtensions;
using OzErrorsLib;

namespace SeldaNia
{
    public partial class ConfigForm : Form
    {
        // CONSTANTS
        private const ushort CFG_PW_ADDR = 0x305;
        /// <summary>
        /// The reset and reload register addresses are two and one below the password address.
        /// GetParameters sends replies from these three addresses to its message-box branch instead
        /// of to the parameter rows.
        /// </summary>
        private const ushort CFG_RESET_ADDR = CFG_PW_ADDR - 2;
        private const ushort CFG_RELOAD_ADDR = CFG_PW_ADDR - 1;
        // LOCAL DATA
        private String m_DeviceName = "";
        /// <summary>
        /// Taken from the static lastId counter in the constructor, so the first form gets 0.
        /// OnClosing and Dispose lower the counter again and clamp it at zero.
        /// </summary>
        private int myId;
        private static int lastId = 0;
        /// <summary>
        /// The single instance handed out by GetChildInstance.
        /// </summary>
        private static ConfigForm m_ConfigForm = null;
        /// <summary>
        /// This nested delegate returns bool and, inside this class, hides System.EventHandler.
        /// That is why the designer code spells out System.EventHandler for its own handlers.
        /// </summary>
        public delegate bool EventHandler(object sender, EventArgs e);
        private String myConfigFile;
        /// <summary>
        /// Replies queued by UpdateValue and drained by GetParameters on each timer tick; enqueue
        /// and dequeue both lock on the queue itself. It is cleared and set to null in Dispose.
        /// </summary>
        private Queue<OzParamConfig> toBeUpdated;
        /// <summary>
        /// Set by Start and cleared by Stop. While false, UpdateValue rejects replies and the read
        /// and write helpers return without sending anything.
        /// </summary>
        private bool isEnabled;
        /// <summary>
        /// GetParameters drops a reply whose DestinationId differs from this value.
        /// </summary>
        private int myDestId;
        /// <summary>
        /// Every loaded parameter, in the same order as the cbList items, so a list index is also
        /// an index here. The grid holds only the shown subset, in its own order.
        /// </summary>
        private List<OzParamConfig> myConfig;
        /// <summary>
        /// Every request this form sends goes through this delegate. The read and write helpers
        /// show an error box when no handler is attached, while reset and reload silently skip the
        /// send.
        /// </summary>
        private EventHandler myRequestDelegate;
        /// <summary>
        /// The cell value captured when an edit began. HexStringToObject and UpdateParameter fall
        /// back to it when the new text cannot be parsed.
        /// </summary>
        private object prevCellValue;


        /// <summary>
        /// Base constructor of this Child Form.
        /// </summary>        
        public ConfigForm()
        {
            // Initialize Components.            
            this.InitializeComponent();
            // A single click toggles the check mark, which drives cbList_SelectedIndexChanged to
            // show or hide the row.
            cbList.CheckOnClick = true;
            myId = lastId++;
            toBeUpdated = new Queue<OzParamConfig>();
            myConfig = new List<OzParamConfig>();
            // Write, Reset and Reload stay disabled until Start runs or a timer tick finds the
            // target connected.
            SetButtonStates(false);
        }

        /// <summary>
        /// Program Shutdown.
        /// </summary>
        ~ConfigForm()
        {
            // Runs without disposing, so lastId and the timer are left alone, but the queue is
            // still cleared and dropped.
            this.Dispose(false);
        }



        /// <summary>
        /// Gets the one and only instance of this Child Form. If no instance exists, a new one is created
        /// </summary>
        /// <returns>A reference to the form</returns>
        public static ConfigForm GetChildInstance()
        {
            // A disposed form cannot be shown again, so a fresh one replaces it; the new instance
            // has an empty configuration.
            if (m_ConfigForm == null || m_ConfigForm.IsDisposed)
            {
                m_ConfigForm = new ConfigForm();
            }
            return m_ConfigForm;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The form must be an MDI child of MainForm, or this cast fails.
            MainForm tmp = (MainForm)this.MdiParent;
            // Unless the main form itself is closing, the close is cancelled and the form only
            // hidden, so the instance keeps its configuration and queue for the next time it is
            // shown.
            if (!tmp.ParentClosingEvent)
            {
                e.Cancel = true;
                this.Visible = false;
            }
            else
            {
                // Lowered here and again in Dispose(true); the clamp keeps the counter from going
                // negative.
                if (--lastId < 0)
                {
                    lastId = 0;
                }
                base.OnClosing(e); 
                Dispose();
            }            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (--lastId < 0)
                {
                    lastId = 0;
                }
                // Stopping the timer keeps a later tick from draining a queue that is set to null
                // just below.
                tmrUpdate.Stop();
            }
            if (toBeUpdated != null)
            {
                toBeUpdated.Clear();
            }
            toBeUpdated = null;
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void ConfigForm_Resize(object sender, EventArgs e)
        {
            // Keeps the sort panel 3 pixels right of the data panel and stretches it to 18 pixels
            // short of the form's right edge. With pnData at left 12 and width 658, the panel
            // starts at 673; a form 846 wide then gives it a width of 155.
            pnlSort.Location = new Point((pnData.Width + pnData.Left + 3), pnlSort.Top);
            pnlSort.Width = (this.Width - 18 - pnlSort.Left);
            // Each of the three controls stretches to 12 pixels short of the group box edge. With
            // gbSort 147 wide and a left of 23, that gives 112, the designer width.
            txtHideFilter.Width = gbSort.Width - 12 - txtHideFilter.Left;
            txtShowFilter.Width = gbSort.Width - 12 - txtShowFilter.Left;
            cbList.Width = gbSort.Width - 12 - cbList.Left;
        }

        private void gbSort_Resize(object sender, EventArgs e)
        {
            // Pins the select-all box near the panel bottom and lets the list fill the gap above
            // it. With pnlSort.Bottom at 469 and a box height of 17, the box top is 469 - 34 - 3 =
            // 432, and the list height is 432 - 139 - 7 = 286.
            cbSelect.Location = new Point(cbSelect.Location.X, pnlSort.Bottom - 2 * cbSelect.Height - 3);
            cbList.Height = cbSelect.Top - cbList.Top - 7; 
        }

        private void ConfigForm_VisibleChanged(object sender, EventArgs e)
        {
            // Restarts reply polling and enables the device buttons only while the main form
            // reports this target as connected.
            tmrUpdate.Start();
            if (clsGlobal.g_MainForm.GetConnectionStatus(TargetName) == OzCommmsStatus.CONNECTED)
            {
                this.SetButtonStates(true);
            }
            else
            {
                this.SetButtonStates(false);
            }
        }

        /// <summary>
        /// Empties the parameter list, the checked list and the grid together so their indexes stay
        /// aligned. ConfigFile and the reply queue are left as they are.
        /// </summary>
        public void DeleteElements()
        {
            myConfig.Clear();
            cbList.Items.Clear();
            dgvConfig.Rows.Clear();
        }
        
        // GET VALUES
        public int Id
        {
            get
            {
                return myId;
            }
        }
        
        /// <summary>
        /// Forwards add and remove to myRequestDelegate, which every read, write, reset and reload
        /// request is sent through.
        /// </summary>
        public event EventHandler RequestHandler
        {
            add
            {
                myRequestDelegate += value;
            }
            remove
            {
                myRequestDelegate -= value;
            }
        }       

        /// <summary>
        /// Sets the device name and the window title
        /// </summary>
        public void Rename(String name)
        {
            // An empty name gives the plain title "Target Config"; either way the name is stored
            // and later used to route requests and look up the connection status.
            if (name.Length > 0)
            {
                this.Text = name + " : Target Config";
            }
            else
            {
                this.Text = "Target Config";
            }
            m_DeviceName = name;
        }

        public String TargetName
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
        /// Compared with each reply's DestinationId in GetParameters, so a reply for another
        /// destination with a matching PID is ignored.
        /// </summary>
        public int DestinationId
        {
            get
            {
                return myDestId;
            }
            set
            {
                myDestId = value;
            }
        }

        /// <summary>
        /// Filters live as the user types, but only while the matching radio button is selected.
        /// </summary>
        private void txtShowFilter_TextChanged(object sender, EventArgs e)
        {
            if (rbShowFilter.Checked)
            {
                RunFilter(true, txtShowFilter.Text);
            }
        }

        private void txtHideFilter_TextChanged(object sender, EventArgs e)
        {
            if (rbHideFilter.Checked)
            {
                RunFilter(false, txtHideFilter.Text);
            }
        }

        private void cbList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means nothing is selected, so there is nothing to show or hide.
            int id = cbList.SelectedIndex;
            if (id < 0)
            {
                return;
            }
            // The select-all box is refreshed only when the Tag is "user"; code that changes many
            // items sets another tag and refreshes once at the end.
            if (cbList.Tag.ToString() == "user")
            {
                UpdateAllCb();
            }
            // The list's check state decides whether the matching grid row is added or removed.
            if (cbList.GetItemChecked(id) == true)
            {
                ShowItem(id);                
            }
            else
            {
                HideItem(id);
            }
        }

        private void cbList_Click(object sender, EventArgs e)
        {
            // Any manual click in the list switches the filter mode to Custom, so the text filters
            // stop applying.
            rbCustom.Checked = true;
        }

        private void SetItemState(int index, bool visible)
        {
            if (visible)
            {
                ShowItem(index);
            }
            else
            {
                HideItem(index);
            }
        }

        /// <summary>
        /// Checks the list item, then looks for a grid row whose ID matches myConfig[index].PID. A
        /// hex ID cell is turned to decimal text first. If no row is found, one is built from the
        /// entry, styled, and given an ID in the current hex or decimal display. In every case a
        /// read of the parameter is requested afterwards.
        /// </summary>
        private void ShowItem(int index)
        {
            cbList.SetItemChecked(index, true);
            int rowNum = 0;
            String pidStr;
            int val;
            int rowNo;
            for (rowNum = 0; rowNum < dgvConfig.RowCount; rowNum++)
            {
                pidStr = dgvConfig.Rows[rowNum].Cells[dgColId.Index].Value.ToString();
                if (pidStr.Contains("x"))
                {
                    pidStr = HexStringToObject(pidStr).ToString();
                }
                if (myConfig[index].PID.ToString() == pidStr)
                {
                    break;
                }
            }
            // The loop runs to RowCount only when no row matched, so a shown parameter is never
            // added twice.
            if (rowNum >= dgvConfig.RowCount)
            {
                dgvConfig.Rows.Add(myConfig[index].ToArray());
                if (cmxHex.Checked)
                {
                    // New rows come from ToArray. In hex mode the ID text is parsed as decimal and
                    // rewritten, for example 32770 becomes "0x8002".
                    dgvConfig[dgColId.Index, dgvConfig.RowCount - 1].Value = DecToHexString(int.Parse(dgvConfig[dgColId.Index, dgvConfig.RowCount - 1].Value.ToString()));
                }
                else
                {
                    dgvConfig[dgColId.Index, dgvConfig.RowCount-1].Value = HexStringToObject(dgvConfig[dgColId.Index, dgvConfig.RowCount-1].Value.ToString());
                }
                // val + 1 is the target's value column, since the designer adds it straight after
                // the user's value column. A user value that differs from the target's is drawn in
                // red.
                val = dgColNewValue.Index;                
                rowNo = dgvConfig.Rows.Count - 1;
                if (myConfig[index].IsUpdated == -1)
                {
                    dgvConfig[dgColRealValue.Index, rowNo].Value = "---";
                }
                if (dgvConfig[val, rowNo].Value.ToString() != dgvConfig[val + 1, rowNo].Value.ToString())
                {
                    dgvConfig[val, rowNo].Style.ForeColor = Color.Red;
                }
                // IsUpdated is -1 for a parameter never read and 0 once a request is out. Both
                // keep the pale background until a successful reply sets it to 1.
                if (myConfig[index].IsUpdated < 1)
                {
                    dgvConfig[dgColRealValue.Index, rowNo].Style.BackColor = Color.PaleGoldenrod;
                }
                else
                {
                    dgvConfig[dgColRealValue.Index, rowNo].Style.BackColor = dgvConfig[val, rowNo].Style.BackColor;
                }
            }
            // Runs even when the row already existed, so re-showing a parameter refreshes it from
            // the device. ReadOne returns early while the form is not started.
            ReadOne(myConfig[index].PID.ToString());
        }

        /// <summary>
        /// Applies a show or hide filter to every parameter by setting its list check state, which
        /// adds or removes its grid row.
        /// </summary>
        private void RunFilter(bool showMatches, String filter)
        {
            if (myConfig == null)
            {
                return;
            }
            // Matching is a case-insensitive, trimmed substring test on Name or Description. For
            // example, with the filter "temp" in show mode, an entry named "MaxTemp" is shown and
            // the others are hidden; in hide mode the result is reversed. An empty filter shows
            // everything in both modes.
            for (int i = 0; i < myConfig.Count; i++)
            {
                if (filter.Length == 0)
                {
                    SetItemState(i, true);
                }
                else if (myConfig[i].Name.ToLower().Trim().Contains(filter.ToLower().Trim()) || myConfig[i].Description.ToLower().Trim().Contains(filter.ToLower().Trim()))
                {
                    SetItemState(i, showMatches);
                }
                else
                {
                    SetItemState(i, !showMatches);
                }
            }
            // The "ignore" tag stops cbSelect_CheckedChanged from re-applying the select-all state
            // to every item while UpdateAllCb changes the box.
            this.cbSelect.Tag = "ignore";
            UpdateAllCb();
            this.cbSelect.Tag = "user";
        }

        /// <summary>
        /// Unchecks the list item and removes the grid row with the same PID, if one is shown. A
        /// hidden parameter is left as it is.
        /// </summary>
        private void HideItem(int index)
        {
            cbList.SetItemChecked(index, false);
            int rowNum = 0;
            String pidStr;
            for (rowNum = 0; rowNum < dgvConfig.RowCount; rowNum++)
            {
                pidStr = dgvConfig.Rows[rowNum].Cells[dgColId.Index].Value.ToString();
                if (pidStr.Contains("x"))
                {
                    pidStr = HexStringToObject(pidStr).ToString();
                }
                if (myConfig[index].PID.ToString() == pidStr)
                {
                    break;
                }
            }
            if (rowNum < dgvConfig.RowCount)
            {
                // Removing the row raises RowsRemoved, which goes through dgvConfig.DeletedRows.
                dgvConfig.Rows.RemoveAt(rowNum);
            }
        }

        /// <summary>
        /// Sets the three-state select-all box from the list: none checked gives Unchecked, all
        /// checked gives Checked, and anything in between gives Indeterminate. With 3 of 10
        /// checked, for example, the box shows Indeterminate. An empty list gives Unchecked because
        /// the first test matches.
        /// </summary>
        private void UpdateAllCb()
        {
            this.cbSelect.Tag = "ignore";
            if (cbList.CheckedItems.Count == 0)
            {
                this.cbSelect.CheckState = CheckState.Unchecked;
            }
            else if (cbList.CheckedItems.Count == cbList.Items.Count)
            {
                this.cbSelect.CheckState = CheckState.Checked;
            }
            else
            {
                this.cbSelect.CheckState = CheckState.Indeterminate;
            }
            this.cbSelect.Tag = "user";
        }        


        /// <summary>
        /// Turns on the show text box and applies its filter at once.
        /// </summary>
        private void rbShowFilter_CheckedChanged(object sender, EventArgs e)
        {
            txtShowFilter.Enabled = true;
            txtHideFilter.Enabled = false;            
            if (rbShowFilter.Checked)
            {
                RunFilter(true, txtShowFilter.Text);
            }
        }

        private void rbHideFilter_CheckedChanged(object sender, EventArgs e)
        {
            txtShowFilter.Enabled = false;
            txtHideFilter.Enabled = true;
            if (rbHideFilter.Checked)
            {
                RunFilter(false, txtHideFilter.Text);
            }
        }

        /// <summary>
        /// Custom mode only disables both text boxes; the current rows stay as the last filter or
        /// user clicks left them.
        /// </summary>
        private void rbCustom_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCustom.Checked)
            {
                txtShowFilter.Enabled = false;
                txtHideFilter.Enabled = false;            
            }
        }

        /// <summary>
        /// Applies the select-all box to every list item unless the change came from code that
        /// tagged it "ignore". An Indeterminate state counts as hide.
        /// </summary>
        private void cbSelect_CheckedChanged(object sender, EventArgs e)
        {
            if (cbList.Items == null)
            {
                return;
            }
            if (cbSelect.Tag.ToString() != "ignore")
            {
                bool visible = cbSelect.Checked;
                if(cbSelect.CheckState == CheckState.Indeterminate)
                {
                    visible = false;
                }
                cbList.Tag = "ignore";
                int i;
                // All items but the last are set while cbList is tagged "ignore", and the last is
                // set after the tag returns to "user". With no items nothing runs, since i stays
                // 0; with one item only the final call runs.
                for (i = 0; i < cbList.Items.Count - 1; i++)
                {
                    SetItemState(i, visible);
                }
                cbList.Tag = "user";
                if (i < cbList.Items.Count)
                {
                    SetItemState(i, visible);
                }
                // Switching to Custom stops a text filter from overriding the manual choice.
                rbCustom.Checked = true;
            }
            // Leaves the tag at "user" after both user and code-driven changes, so the next click
            // is handled.
            cbSelect.Tag = "user";
        }

        /// <summary>
        /// Saves the whole parameter list, shown or hidden, in the .ozCfg format through
        /// ConfigFileHandler.
        /// </summary>
        private void bSave_Click(object sender, EventArgs e)
        {
            dlgSave.Title = "Save Target Congiguration to File";
            if (ConfigFile == null)
            {
                // Without a current file, the default name is built from the target name, with
                // spaces turned into underscores, plus "_config.ozCfg".
                dlgSave.FileName = this.TargetName.Replace(" ", "_") + "_config.ozCfg";
            }
            else
            {
                dlgSave.FileName = ConfigFile;
            }
            dlgSave.DefaultExt = "ozCfg";
            dlgSave.Filter = "OZCFG (Lorrario Corp Config) (*.ozCfg)|*.ozCfg";
            dlgSave.FilterIndex = 0;            
            if (dlgSave.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (dlgSave.FileName.Length == 0)
            {
                return;
            }
            Errors er = ConfigFileHandler.Write(dlgSave.FileName, myConfig);
            if(er.ErrExists)
            {
                clsGlobal.g_DebugLog.WriteLine("ConfigForm.SaveToFile Error: " + er.ToString());
                MessageBox.Show(er.ToString(), "Save File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The chosen path becomes ConfigFile even when the write reported an error.
            ConfigFile = dlgSave.FileName;
        }

        private void bLoad_Click(object sender, System.EventArgs e)
        {
            
            dlgOpen.DefaultExt = "ozCfg";
            dlgOpen.Filter = "OZCFG (Lorrario Corp Config) (*.ozCfg)|*.ozCfg";
            dlgOpen.FilterIndex = 0;
            dlgOpen.FileName = "";
            // The dialog starts in the program's own folder. FileName is cleared first so that
            // cancelling leaves it empty and the check below returns.
            dlgOpen.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            dlgOpen.Title = "Select Target Configuration File";
            dlgOpen.CheckFileExists = true;
            dlgOpen.ShowDialog();
            if (dlgOpen.FileName.Length == 0)
            {
                return;
            }
            // Loading already requests a read for each parameter while the form is started, and
            // ReadAll then requests them all again.
            LoadFromFile(dlgOpen.FileName);
            ReadAll();
        }

        /// <summary>
        /// Replaces the whole configuration with the file's parameters. On a read error it logs and
        /// reports the error and leaves the current configuration untouched.
        /// </summary>
        public void LoadFromFile(String fileName)
        {
            List<OzParamConfig> fileContents = null;
            Errors er = ConfigFileHandler.Read(fileName, ref fileContents);
            if (er.Id != OzErrors.NONE)
            {
                clsGlobal.g_DebugLog.WriteLine("ConfigForm.LoadFile Error: " + er.ToString());
                MessageBox.Show(er.ToString(), "Load File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.ConfigFile = fileName;
            // All three stores are cleared together so list indexes and myConfig indexes stay the
            // same when the entries are added again.
            myConfig.Clear();
            dgvConfig.Rows.Clear();
            cbList.Items.Clear();
            foreach (OzParamConfig e in fileContents)
            {
                AddConfigElement(e);
            }
        }

        /// <summary>
        /// Sends one read request for the parameter whose ID is given as decimal or "0x" text. The
        /// request goes out only if a shown row has that ID and its Access column contains "R".
        /// Afterwards the row stays read-only until GetParameters handles the reply.
        /// </summary>
        private void ReadOne(String pid)
        {
            if (myRequestDelegate == null) { MessageBox.Show("Read Event Handler not Set.", "Config Form", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            if (!isEnabled) { return; }
            String pidStr = pid;
            // pidStr holds the decimal form; for example "0x8002" becomes "32770". It is compared
            // with the number read from each row's ID cell and with each entry's PID.
            if (pid.Contains("x"))
            {
                pidStr = HexStringToObject(pid).ToString();
            } 
            foreach (DataGridViewRow v in dgvConfig.Rows)
            {
                if ((v.Cells[dgColId.Index].Value.ToString().ToLower() == pid.ToLower()) || (HexStringToObject(v.Cells[dgColId.Index].Value.ToString()).ToString() == pidStr))
                {
                    // A matching row without "R" access does not end the search, so later rows
                    // with the same ID are still checked.
                    if (v.Cells[dgColAccess.Index].Value.ToString().ToUpper().Contains("R"))
                    {
                        foreach (OzParamConfig tmpParam in myConfig)
                        {
                            if ((tmpParam.PID.ToString() == pid) || (tmpParam.PID.ToString() == pidStr))
                            {                                
                                OzProtocolMessage tmpMsg = new OzProtocolMessage();
                                tmpMsg.MessageType = OzProtocolMessageTypes.CONFIG;
                                OzParamConfig tmp = tmpParam;
                                // Every request is sent with the config read type, together with
                                // the current password.
                                tmp.Type = OzParameterTypes.CFG_RD;
                                tmp.Password = GetPassword();
                                tmpMsg.Parameters.Add(tmp);
                                myRequestDelegate(this, new MessageEventArgs(TargetName, tmpMsg));
                                // Marks the request as outstanding: IsUpdated 0, a pale target
                                // cell and a locked row until the reply arrives.
                                tmpParam.IsUpdated = 0;
                                v.Cells[dgColRealValue.Index].Style.BackColor = Color.PaleGoldenrod;
                                v.ReadOnly = true;
                                break;
                            }
                        }
                        break;                        
                   } 
                }
            }
        }

        /// <summary>
        /// Issues ReadOne for each shown row using its displayed ID text; hidden parameters are not
        /// read.
        /// </summary>
        private void ReadAll()
        {
            if (myRequestDelegate == null) { MessageBox.Show("Read Event Handler not Set.", "Config Form", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            if (!isEnabled) { return; }

            foreach (DataGridViewRow v in dgvConfig.Rows)
            {          
                ReadOne(v.Cells[dgColId.Index].Value.ToString());                    
            }
        }

        private void bWrite_Click(object sender, EventArgs e)
        {
            WriteAll();
        }

        /// <summary>
        /// Sends a write request for every shown row with this ID whose Access column contains "W",
        /// then turns the Reload button red to show that new values are waiting to be loaded.
        /// </summary>
        private void WriteOne(String pid)
        {
            if (myRequestDelegate == null) { MessageBox.Show("Read Event Handler not Set.", "Config Form", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            if (!isEnabled) { return; }
            String pidStr = pid;
            if (pid.Contains("x"))
            {
                pidStr = HexStringToObject(pid).ToString();
            }
            bool reloadActive = false;
            foreach (DataGridViewRow v in dgvConfig.Rows)
            {
                // The row ID is compared only as text, with the ID as given and with its decimal
                // form. WriteAll and CellEndEdit pass the displayed ID text, so their own rows
                // match.
                if ((v.Cells[dgColId.Index].Value.ToString().ToLower() == pid.ToLower()) || (v.Cells[dgColId.Index].Value.ToString().ToLower() == pidStr.ToLower()))
                {
                    if (v.Cells[dgColAccess.Index].Value.ToString().ToUpper().Contains("W"))
                    {
                        foreach(OzParamConfig tmpParam in myConfig)
                        {                            
                            if((tmpParam.PID.ToString() == pid) ||  (tmpParam.PID.ToString() == pidStr))
                            {
                                OzProtocolMessage tmpMsg = new OzProtocolMessage();
                                tmpMsg.MessageType = OzProtocolMessageTypes.CONFIG;
                                OzParamConfig tmp = tmpParam;
                                tmp.Type = OzParameterTypes.CFG_WR;
                                tmp.Password = GetPassword();
                                tmpMsg.Parameters.Add(tmp);
                                myRequestDelegate(this, new MessageEventArgs(TargetName, tmpMsg));
                                tmpParam.IsUpdated = 0;
                                // The outer loop does not stop at the first match, so every
                                // matching writable row sends a request.
                                reloadActive = true;
                                break;
                            }
                        }                        
                    }
                }            
            }
            if (reloadActive)
            {
                this.bReload.BackColor = Color.Red;
                this.bReload.ForeColor = Color.White;
            }
        }

        private void WriteAll()
        {
            if (myRequestDelegate == null) { MessageBox.Show("Read Event Handler not Set.", "Config Form", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            if (!isEnabled) { return; }
            foreach (DataGridViewRow v in dgvConfig.Rows)
            {
                WriteOne(v.Cells[dgColId.Index].Value.ToString());
            }
        }

        /// <summary>
        /// Asks the target to reset its configuration to defaults with the current password, then
        /// rereads every shown row. The button is passed as the sender, not the form.
        /// </summary>
        private void bReset_Click(object sender, System.EventArgs e)
        {
            OzProtocolMessage tmpMsg = new OzProtocolMessage();
            tmpMsg.MessageType = OzProtocolMessageTypes.CONFIG;
            OzParamConfig tmp;
          
            // The -1 argument builds an entry for no particular parameter; the request type alone
            // selects the reset.
            tmp = new OzParamConfig(-1);
            tmp.Type = OzParameterTypes.CFG_RESET;
            tmp.Password = GetPassword();
            tmpMsg.Parameters.Add(tmp);
            clsGlobal.g_DebugLog.WriteLine(TargetName + " config reset requested.");
            if (myRequestDelegate != null)
            {
                myRequestDelegate(sender, new MessageEventArgs(TargetName, tmpMsg));
            }
            // Blocks the UI thread for a second to give the target time before the reads are sent.
            Thread.Sleep(1000);            
            ReadAll();            
        }

        /// <summary>
        /// Asks the target to load the new values and reset, shows the rebooting label for five
        /// seconds, then rereads every row and returns the button to its normal colours.
        /// </summary>
        private void bReload_Click(object sender, System.EventArgs e)
        {
            OzProtocolMessage tmpMsg = new OzProtocolMessage();
            tmpMsg.MessageType = OzProtocolMessageTypes.CONFIG;
            OzParamConfig tmp;
          
            tmp = new OzParamConfig(-1);
            tmp.Type = OzParameterTypes.CFG_RELOAD;
            tmp.Password = GetPassword();
            tmpMsg.Parameters.Add(tmp);      
            clsGlobal.g_DebugLog.WriteLine(TargetName + " config reload requested.");
            if (myRequestDelegate != null)
            {                
                myRequestDelegate(sender, new MessageEventArgs(TargetName, tmpMsg));                    
            }
            // Update forces a repaint now, because the Sleep below blocks the UI thread and no
            // paint messages would run during it.
            this.lblRebooting.Visible = true;
            this.Update();
            Thread.Sleep(5000);
            this.lblRebooting.Visible = false;
            this.Update();
            ReadAll();
            this.bReload.BackColor = System.Drawing.SystemColors.Control;
            this.bReload.ForeColor = Color.Black;
        }

        /// <summary>
        /// Appends one parameter to myConfig, the grid and the checked list at the same index,
        /// shows it, and marks it as never read.
        /// </summary>
        public void AddConfigElement(OzParamConfig cfgElement)
        {
            if (myConfig == null)
            {
                myConfig = new List<OzParamConfig>();
            }
            // -1 means no reply has been seen; ShowItem, ReadOne and GetParameters move it to 0
            // and 1.
            cfgElement.IsUpdated = -1;
            myConfig.Add(cfgElement);
            dgvConfig.Rows.Add(cfgElement.ToArray());            
            cbList.Items.Add(cfgElement.Name);            
            // ShowItem finds the row just added, so no second row is created. It also checks the
            // list item and requests a read when the form is started.
            SetItemState(myConfig.Count - 1, true);
            // Styles the grid row at the new entry's index: the new value in red, and the target
            // value "---" on a pale background until a read reply arrives.
            this.dgvConfig.Rows[myConfig.Count - 1].Cells[dgColNewValue.Index].Style.ForeColor = Color.Red;
            this.dgvConfig.Rows[myConfig.Count - 1].Cells[dgColRealValue.Index].Style.BackColor = Color.PaleGoldenrod;
            this.dgvConfig.Rows[myConfig.Count - 1].Cells[dgColRealValue.Index].Value = "---";
            
            UpdateAllCb();
        }

        /// <summary>
        /// Keeps the checked list consistent when grid rows go away. Rows queued in
        /// dgvConfig.DeletedRows are unchecked by PID, and the mode switches to Custom.
        /// </summary>
        private void dgvConfig_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (dgvConfig.DeletedRows.Count > 0)
            {
                // Each removed row is unchecked in the list by PID. The ID cell may hold a number
                // or hex text.
                cbList.Tag = "deleted";
                while (dgvConfig.DeletedRows.Count > 0)
                {
                    DataGridViewRow rem = dgvConfig.DeletedRows.Dequeue();
                    // Cell 0 is the ID column; HexStringToObject accepts both the decimal and the
                    // "0x" form before the number is narrowed to ushort.
                    ushort pid = Convert.ToUInt16(HexStringToObject(rem.Cells[0].Value.ToString()));
                    for (ushort i = 0; i < myConfig.Count; i++)
                    {
                        if (myConfig[i].PID == pid)
                        {
                            // HideItem unchecks the list item and finds no row left to remove, so
                            // nothing is removed twice.
                            this.SetItemState(i, false);                           
                        }
                    }
                }
                this.rbCustom.Checked = true;
                cbList.Tag = "user";
                this.UpdateAllCb();
            }
        }

        /// <summary>
        /// A right click on the ID column, header included, opens the menu with the hex display
        /// toggle.
        /// </summary>
        private void dgvConfig_MouseUp(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                DataGridView.HitTestInfo hti = this.dgvConfig.HitTest(e.X, e.Y);
                if(hti.ColumnIndex == 0)
                {
                    cmxDgv.Show(dgvConfig, e.Location);
                }                
            }
        }

        private void cmxHex_CheckedChanged(object sender, EventArgs e)
        {
            // Column 0 is the ID column, so only IDs switch between decimal and hex; values follow
            // each parameter's ShowHex instead.
            ConvertColToHex(0, cmxHex.Checked);
        }

        /// <summary>
        /// When maximized, the Description column fills the spare width. In the normal state it
        /// fills once, the grid is laid out, and auto-size is dropped, so the column keeps that
        /// width but can be resized by hand. A minimized form changes nothing.
        /// </summary>
        private void dgvConfig_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                this.dgColFunc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            else if (this.WindowState == FormWindowState.Normal)
            {
                this.dgColFunc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                this.dgvConfig.Update();
                this.dgColFunc.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            }            
        }        

        /// <summary>
        /// Saves the value before editing so parsing code can fall back to it when the new text is
        /// unusable.
        /// </summary>
        private void dgvConfig_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0))
            {
                prevCellValue = dgvConfig[e.ColumnIndex, e.RowIndex].Value;
            }
        }

        /// <summary>
        /// After an edit of the user's value, converts the text using the row's data type, clamps
        /// it to the row's Min and Max with an error note, stores it in the parameter and writes it
        /// to the target. For example, with min 0 and max 100, entering 150 sets the cell to 100
        /// and shows "Value must be less than or equal to 100".
        /// </summary>
        private void dgvConfig_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0) && (dgvConfig.Columns[e.ColumnIndex].Index == dgColNewValue.Index))
            {
                object min;
                object max;
                if (dgvConfig[e.ColumnIndex, e.RowIndex].Value == null)
                {
                    return;
                }
                min = dgvConfig[dgColMin.Index, e.RowIndex].Value;
                max = dgvConfig[dgColMax.Index, e.RowIndex].Value;                
                String tn = dgvConfig[dgColDataType.Index, e.RowIndex].Value.ToString();
                OzDataTypes tmpType;
                object val = dgvConfig[e.ColumnIndex, e.RowIndex].Value;
                // A unit containing "Q" makes the value be handled as FLOAT32, whatever the Data
                // Type column says.
                if(dgvConfig[dgColUnit.Index,e.RowIndex].Value.ToString().ToUpper().Contains("Q"))
                {
                    tmpType = OzDataTypes.FLOAT32;
                }
                else
                {
                    tmpType = OzTypes.GetDataType(tn);
                }
                // Min and max go through the same typed conversion, so "0x" bounds compare
                // correctly with decimal input.
                val = HexStringToObject(tmpType, val.ToString());  
                min = HexStringToObject(tmpType, min.ToString());
                max = HexStringToObject(tmpType, max.ToString());
                
                if (OzTypes.IsLessThan(tmpType, val, min))
                {
                    dgvConfig.Rows[e.RowIndex].ErrorText = "Value must be greater than or equal to " + min.ToString();
                    dgvConfig[e.ColumnIndex, e.RowIndex].Value = min;

                }
                else
                    if (OzTypes.IsMoreThan(tmpType, val, max))
                    {
                        dgvConfig.Rows[e.RowIndex].ErrorText = "Value must be less than or equal to " + max.ToString();
                        dgvConfig[e.ColumnIndex, e.RowIndex].Value = max;
                    }
                    else
                    {
                        dgvConfig.Rows[e.RowIndex].ErrorText = String.Empty;
                    }

                // oldId keeps the displayed text for WriteOne's row search, while id is the
                // decimal form ushort.Parse needs.
                string id = dgvConfig[dgColId.Index, e.RowIndex].Value.ToString();
                string oldId = id;
                if (id.Contains("x"))
                {
                    id = HexStringToObject(id).ToString();
                }

                UpdateParameter(ushort.Parse(id), dgvConfig[dgColNewValue.Index, e.RowIndex].Value);
                WriteOne(oldId);
                // fix val if displayed as HEX -- will get better updated from device config event
                foreach(OzParamConfig o in myConfig)
                {
                    if ((o.PID.ToString() == id) && o.ShowHex)
                    {
                        dgvConfig[dgColNewValue.Index, e.RowIndex].Value = "0x" + o.NewValue_Int.ToString("X");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time a cell in the user's value column is validated, edited or not. It
        /// restores an empty cell from the target value, recolours it, normalises the text to a
        /// number, and stores it in the parameter.
        /// </summary>
        private void dgvConfig_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0) && (e.ColumnIndex == dgColNewValue.Index))
            {
                if (dgvConfig[e.ColumnIndex, e.RowIndex].Value == null)
                {
                    // The column to the right is the target's value, so clearing a cell resets it
                    // to what the device reports.
                    dgvConfig[e.ColumnIndex, e.RowIndex].Value = dgvConfig[e.ColumnIndex + 1, e.RowIndex].Value;
                }
                // The colour is chosen on the raw text, before the number conversion below.
                if (dgvConfig[e.ColumnIndex, e.RowIndex].Value.ToString() != dgvConfig[e.ColumnIndex + 1, e.RowIndex].Value.ToString())
                {
                    dgvConfig[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Red;
                }
                else
                {
                    dgvConfig[e.ColumnIndex, e.RowIndex].Style.ForeColor = Color.Black;
                }
                // Hex text becomes an int and decimal text becomes a decimal; text that is not a
                // number falls back to the value saved at edit start.
                dgvConfig[e.ColumnIndex, e.RowIndex].Value = HexStringToObject(dgvConfig[e.ColumnIndex, e.RowIndex].Value.ToString());

                string id = dgvConfig[dgColId.Index, e.RowIndex].Value.ToString();
                if (id.Contains("x"))
                {
                    id = HexStringToObject(id).ToString();
                }

                UpdateParameter(ushort.Parse(id), dgvConfig[e.ColumnIndex, e.RowIndex].Value);
                // fix val if displayed as HEX -- will get better updated from device config event
                foreach (OzParamConfig o in myConfig)
                {
                    if ((o.PID.ToString() == id) && o.ShowHex)
                    {
                        dgvConfig[dgColNewValue.Index, e.RowIndex].Value = "0x" + o.NewValue_Int.ToString("X");
                        break;
                    }
                }                
            }
        }

        /// <summary>
        /// Locks the user's value cell of any row whose last column, Access, lacks "W", so
        /// parameters that cannot be written cannot be edited.
        /// </summary>
        private void dgvConfig_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.ColumnIndex >= 0) && (e.RowIndex >= 0) && (dgvConfig.Columns[e.ColumnIndex].Name == "dgColNewValue"))
            {
                if (!dgvConfig[dgvConfig.Columns.Count - 1, e.RowIndex].Value.ToString().ToUpper().Contains("W"))
                {
                    dgvConfig[e.ColumnIndex, e.RowIndex].ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Queues a reply for the next timer tick. It returns false while the form is stopped, or
        /// when the parameter is not an OzParamConfig and the cast throws.
        /// </summary>
        public bool UpdateValue(OzParameter newVal)
        {
            try
            {
                if (isEnabled)
                {
                    lock (toBeUpdated) toBeUpdated.Enqueue((OzParamConfig)newVal);
                }
                else
                {
                    return false;
                }                
            }
            catch
            {
                return false;
            }            
            return true;
        }

        /// <summary>
        /// Stores an edited value in the first parameter with this PID. "0x" text sets
        /// NewValue_Int. Otherwise the text is parsed as a decimal in the current culture and
        /// stored as a float in NewValue, falling back to the saved previous value and then to 0.
        /// An empty value changes nothing.
        /// </summary>
        private void UpdateParameter(int pid, object value)
        {
            decimal d;
            if (value.ToString().Length > 0)
            {
                foreach (OzParamConfig p in myConfig)
                {
                    if (pid == p.PID)
                    {
                        if (value.ToString().ToLower().Contains("x"))
                        {
                            p.NewValue_Int = (int)HexStringToObject(value.ToString());
                            break;
                        }					
                        d = 0;
                        if (decimal.TryParse(value.ToString(), out d))
                        {
                            p.NewValue = (float)d;
                            break;
                        }
                        else
                        {
                            if (decimal.TryParse(prevCellValue.ToString(), out d))
                            {
                                p.NewValue = (float)d;
                                break;
                            }
                            else 
                            {
                                p.NewValue = 0;
                                break;
                            }
                        }
                    }                
                }
            }            
        }

        /// <summary>
        /// Linear search of myConfig for an entry with the same PID.
        /// </summary>
        public bool IsValidPID(OzParameter cfg)
        {
            bool val = false;
            foreach (OzParamConfig p in myConfig)
            {
                if (cfg.PID == p.PID)
                {
                    val = true;
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Drains the reply queue on the UI thread. Replies from addresses at or above 0x8000
        /// update the matching parameter and its shown row. The password, reset and reload
        /// addresses produce message boxes. Replies from other addresses are dropped.
        /// </summary>
        private void GetParameters()
        {
            while (toBeUpdated.Count > 0)
            {
                OzParamConfig func;
                lock (toBeUpdated) func = toBeUpdated.Dequeue();
                ushort pid = func.Register.Address;
                if (pid >= 0x8000)
                {                    
                    foreach (OzParamConfig o in myConfig)
                    {
                        if (o.PID == pid)
                        {
                            // A reply for another destination stops the search without touching
                            // the parameter.
                            if (func.DestinationId != this.DestinationId)
                            {
                                break;
                            }
                            // Only a successful reply copies the target value and sets IsUpdated
                            // to 1; a failure records its status and keeps the previous state.
                            if (func.Status != OzConfigStatus.SUCCESS)
                            {
                                o.Status = func.Status;
                            }
                            else
                            {
                                o.Status = OzConfigStatus.SUCCESS;
                                o.TargetValue_Int = func.TargetValue_Int;
                                o.IsUpdated = 1;
                            }
                            // find curresponding item
                            foreach (DataGridViewRow v in this.dgvConfig.Rows)
                            {
                                // Row IDs can be in hex display, so they are turned into decimal
                                // text before comparing with the PID. A parameter with no shown
                                // row gets no grid update.
                                string oid = v.Cells[0].Value.ToString();
                                if (oid.Contains("x"))
                                {
                                    oid = HexStringToObject(oid).ToString();
                                }                                
                                if (o.PID.ToString() == oid)
                                {                                    
                                    if (o.Status == OzConfigStatus.SUCCESS)
                                    {
                                        if (!o.ShowHex)
                                        {
                                            String newVal;
                                            newVal = o.NewValue.ToString();
                                            // Decimal text is cut to five digits after the point;
                                            // text in exponent form is left whole. For example
                                            // "1.23456789" has its point at 1, so 1 + 6 = 7
                                            // characters give "1.23456". Shorter text such as
                                            // "2.5" is kept as is.
                                            if (newVal.Contains(".") && !newVal.Contains("E"))
                                            {
                                                int actLen;
                                                if ((newVal.IndexOf(".") + 6) > newVal.Length)
                                                {
                                                    actLen = newVal.Length;
                                                }
                                                else
                                                {
                                                    actLen = newVal.IndexOf(".") + 6;
                                                }
                                                newVal = newVal.Substring(0, actLen);
                                            }
                                            v.Cells[dgColNewValue.Index].Value = newVal;
                                            // The target value keeps six decimals, so "1.23456789"
                                            // becomes "1.234567".
                                            newVal = o.TargetValue.ToString();
                                            if (newVal.Contains(".")  && !newVal.Contains("E"))
                                            {
                                                int actLen;
                                                if ((newVal.IndexOf(".") + 7) > newVal.Length)
                                                {
                                                    actLen = newVal.Length;
                                                }
                                                else
                                                {
                                                    actLen = newVal.IndexOf(".") + 7;
                                                }
                                                newVal = newVal.Substring(0, actLen);
                                            }
                                            v.Cells[dgColRealValue.Index].Value = newVal;
                                        }
                                        else
                                        {
                                            // Parameters flagged ShowHex display both values as
                                            // "0x" text built from the integer forms.
                                            string newVal = "0x" + o.NewValue_Int.ToString("X");
                                            v.Cells[dgColNewValue.Index].Value = newVal;
                                            newVal = "0x" + o.TargetValue_Int.ToString("X");
                                            v.Cells[dgColRealValue.Index].Value = newVal;
                                        }
                                        // The integer forms decide the red mark, so user and
                                        // target values that differ only in dropped decimals still
                                        // show as matching.
                                        if (o.NewValue_Int != o.TargetValue_Int)
                                        {
                                            v.Cells[dgColNewValue.Index].Style.ForeColor = Color.Red;
                                        }
                                        else
                                        {
                                            v.Cells[dgColNewValue.Index].Style.ForeColor = Color.Black;
                                        }                                        
                                        v.ErrorText = String.Empty;
                                    }
                                    else
                                    {                                        
                                        v.ErrorText = o.Status.ToDescription();                                        
                                    }
                                    dgvConfig.InvalidateRow(v.Index);
                                    // The pale background stays until a successful reply; a failed
                                    // reply leaves it, along with the status text as the row
                                    // error.
                                    if (o.IsUpdated == 1)
                                    {
                                        v.Cells[dgColRealValue.Index].Style.BackColor = v.Cells[dgColNewValue.Index].Style.BackColor;
                                    }
                                    else
                                    {
                                        v.Cells[dgColRealValue.Index].Style.BackColor = Color.PaleGoldenrod;
                                    }
                                    if (o.IsUpdated == -1)
                                    {
                                        v.Cells[dgColRealValue.Index].Value = "---";
                                    }
                                    // Releases the lock that ReadOne placed on the row when it
                                    // sent the request.
                                    v.ReadOnly = false;                                      
                                    break;
                                }                                
                            }
                            break;
                        }
                    }
                }
                else if ((pid == CFG_PW_ADDR) || (pid == CFG_RESET_ADDR) || (pid == CFG_RELOAD_ADDR))
                {
                     // A failed reply to any of the three special addresses shows a message chosen
                     // by address and is logged with the reply's MessageId.
                     if (func.Status != OzConfigStatus.SUCCESS)
                    {
                        // The message box is chosen by register address, like the branch above.
                        if (pid == CFG_PW_ADDR)
                        {
                            MessageBox.Show("Incorrect Password.", "Reset Failed.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (pid == CFG_RESET_ADDR)
                        {
                            MessageBox.Show("Error reseting Target: " + func.Status.ToDescription(), "Reset Failed.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (pid == CFG_RELOAD_ADDR)
                        {
                            MessageBox.Show("Error reloading Target: " + func.Status.ToDescription(), "Reload Failed.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        clsGlobal.g_DebugLog.WriteLine(TargetName + ": Config Error for PID: " + func.MessageId.ToString() + " - " + func.Status.ToDescription());
                    }
                    else
                    {
                        // A successful reset marks every target value as stale and turns Reload
                        // red, since the defaults only take effect after a reload. A successful
                        // password reply does nothing.
                        if (pid == CFG_RESET_ADDR)
                        {
                            foreach (DataGridViewRow r in dgvConfig.Rows)
                            {
                                r.Cells["dgColRealValue"].Style.BackColor = Color.PaleGoldenrod;
                            }
                            MessageBox.Show("Reset successful.", "Config Reset", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.bReload.BackColor = Color.Red;
                            this.bReload.ForeColor = Color.White;
                        }
                        else if (pid == CFG_RELOAD_ADDR)
                        {
                            MessageBox.Show("Reload successful.", "Config Reload", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.bReload.BackColor = System.Drawing.SystemColors.Control;
                            this.bReload.ForeColor = Color.Black;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Write, Reload and Reset depend on the connection; file loading and saving stay
        /// enabled.
        /// </summary>
        public void SetButtonStates(bool enabled)
        {
            if (enabled)
            {
                this.bWrite.Enabled = true;
                this.bReload.Enabled = true;
                this.bReset.Enabled = true;
            }
            else
            {
                this.bWrite.Enabled = false;
                this.bReload.Enabled = false;
                this.bReset.Enabled = false;
            }
        }
        /// <summary>
        /// Enables sending and receiving for this target, then reads every shown parameter. It
        /// always returns true.
        /// </summary>
        public bool Start()
        {
            isEnabled = true;		
            // Replies queued before Start are dropped. UpdateValue refuses new ones until
            // isEnabled is true, so this queue should already be empty.
            toBeUpdated.Clear();
            tmrUpdate.Start();				
            this.SetButtonStates(true);
            // Blocks the calling thread for a second before the first reads are sent.
            Thread.Sleep(1000);
            ReadAll();		
            return true;
        }

        public bool Stop()
        {            
            // Returns false without doing anything when the form is already stopped.
            if (isEnabled)
            {
                this.SetButtonStates(false);
                isEnabled = false;		 
                // Stopping finishes in the background. The worker waits until the queue is empty,
                // and the timer is stopped only after that. The timer keeps draining the queue
                // meanwhile. A worker still busy from an earlier Stop does this job.
                if (!bgStop.IsBusy)
                {
                    bgStop.RunWorkerAsync();
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles queued replies first, then syncs the device buttons with the connection state.
        /// This runs on every tick, so the buttons follow the connection even after Start has
        /// enabled them.
        /// </summary>
        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            GetParameters();
            if (clsGlobal.g_MainForm.GetConnectionStatus(TargetName) == OzCommmsStatus.CONNECTED)
            {
                this.SetButtonStates(true);
            }
            else
            {
                this.SetButtonStates(false);
            }
        }

        /// <summary>
        /// Runs on a worker thread and polls once per timer interval until the tick handler has
        /// emptied the queue. It takes no lock and touches no controls.
        /// </summary>
        private void bgStop_DoWork(object sender, DoWorkEventArgs e)
        {
            while (toBeUpdated.Count > 0)
            {
                Thread.Sleep(tmrUpdate.Interval);
            }
        }

        private void bgStop_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A Start since the Stop keeps the timer running.
            if (!isEnabled)
            {
                tmrUpdate.Stop();
            }
        }

		/// <summary>
		/// Converts cell text to a number for the given data type. "0x" text becomes an int for
		/// UINT16, INT32 and ENUM16, and a uint for the other types. Other text becomes a decimal,
		/// read with invariant culture and any number style. For example, "0xFF" with UINT16 gives
		/// int 255 and "12.5" gives 12.5m. Bad hex digits make Parse throw. Text that is not a
		/// number converts the value saved at edit start instead.
		/// </summary>
		private object HexStringToObject(OzDataTypes myType, string hex)
		{
			Object o;
			if (hex.ToLower().Contains("x"))
			{
				// Everything after the first "x", in either case, is the hex part; "0X1f" reads as
				// 31.
				string newHex = hex.Substring(hex.ToLower().IndexOf("x") + 1);			
				switch (myType)
				{
					case OzDataTypes.UINT16:
						{
						   o = int.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.INT32:
						{
						   o = int.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.UINT8R0:
						{
						   o = uint.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.UINT8R3:
						{
						   o = uint.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.ENUM16:
						{
						   o = int.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.INT8R0:
						{
						   o = uint.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					case OzDataTypes.INT8R3:
						{
						   o = uint.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
					default:
						{
						   o = uint.Parse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier);
						   break;
						}
				}
			}
			else
			{
				decimal dec;
				if (decimal.TryParse(hex, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out dec))
				{
					o = dec;
				}
				else
				{
					o = HexStringToObject(prevCellValue.ToString());
				}
			}		
			return o;
		}

        /// <summary>
        /// Like the typed overload, but hex text always becomes an int and, when it does not parse,
        /// the raw value saved at edit start is returned unconverted. For example "0x1F" gives 31
        /// and "32770" gives 32770m.
        /// </summary>
        private Object HexStringToObject(String hex)
        {
            Object o;
            if (hex.ToLower().Contains("x"))
            {
                string newHex = hex.Substring(hex.ToLower().IndexOf("x") + 1);
                int i;
                if (int.TryParse(newHex, System.Globalization.NumberStyles.AllowHexSpecifier, null, out i))
                {
                    o = i;
                }
                else
                {
                    o = prevCellValue;
                }                
            }
            else
            {
                decimal dec;
                if (decimal.TryParse(hex, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out dec))
                {
                    o = dec;					
                }
                else
                {                    
                    o = HexStringToObject(prevCellValue.ToString());
                }
            }
            return o;
        }
        /// <summary>
        /// Setting the path updates the file label with the file name only, in red and with a log
        /// line when the file does not exist.
        /// </summary>
        public String ConfigFile
        {
            get
            {
                return myConfigFile;
            }
            set
            {
                myConfigFile = value;
                lblFile.ForeColor = Color.Black;
                if (!File.Exists(myConfigFile))
                {
                    clsGlobal.g_DebugLog.WriteLine("ConfigForm.ConfigFile \"" + myConfigFile + "\" does not exist.");
                    lblFile.ForeColor = Color.Red;
                }
                FileInfo fileInfo = new FileInfo(myConfigFile);
                this.lblFile.Text = fileInfo.Name;
            }
        }

        /// <summary>
        /// Reading the password also rewrites the text box through GetPassword; setting it shows
        /// the number as hex digits, so 0x1234 appears as "1234".
        /// </summary>
        public uint Password
        {
            get
            {
                return GetPassword();
            }
            set
            {
                this.txtPw.Text = value.ToString("X");
            }
        }

        /// <summary>
        /// Packs the current file, parameter list and password for the session. The list is shared
        /// by reference, so later changes in this form are visible through the returned object.
        /// </summary>
        public ConfigSetup GetSessionConfig()
        {
            ConfigSetup cfg = new ConfigSetup();
            cfg.configFile = ConfigFile;
            // cfg.parms and myConfig point to the same list.
            cfg.parms = myConfig;
            cfg.password = GetPassword();
            return cfg;
        }

        /// <summary>
        /// Reads the password text as hex. Any character that is not a hex digit becomes '0', and
        /// the cleaned text is written back to the box. An empty box gives 0.
        /// </summary>
        private uint GetPassword()
        {            
            if (txtPw.Text.Length == 0)
            {
                return 0;
            }

			String pwText = txtPw.Text;
			char tchar;
			String pwTextUpper = pwText.ToUpper();
			for (int stidx = 0; stidx < pwTextUpper.Length; stidx ++)
			{
				tchar = pwTextUpper[stidx];
				if ((tchar != 'A') &&
					(tchar != 'B') &&
					(tchar != 'C') &&
					(tchar != 'D') &&
					(tchar != 'E') &&
					(tchar != 'F') &&
					(tchar != '0') &&
					(tchar != '1') &&
					(tchar != '2') &&
					(tchar != '3') &&
					(tchar != '4') &&
					(tchar != '5') &&
					(tchar != '6') &&
					(tchar != '7') &&
					(tchar != '8') &&
					(tchar != '9'))
				{
					// Each replacement uppercases the whole text, so once a bad character is found
					// the box shows uppercase. For example "12g4" becomes "1204", read as 0x1204 =
					// 4612, while a valid "ab" stays lowercase and reads as 171.
					pwText = pwText.ToUpper().Replace(tchar, '0');
				}
			}	
			txtPw.Text = pwText;
			pwText = "0x" + pwText ;
            // Parsing the uint from the decimal text of the int result keeps the hex conversion in
            // one place.
            return uint.Parse(HexStringToObject(pwText).ToString());
        }
        /// <summary>
        /// Formats an int as "0x" followed by uppercase hex digits, for example 255 gives "0xFF".
        /// </summary>
        private String DecToHexString(int val)
        {
            String hexVal = "0x";
            hexVal = hexVal + val.ToString("X");
            return hexVal;
        }

        /// <summary>
        /// Switches one column of every grid row between decimal and hex text. Going to hex needs
        /// decimal integer text in each cell, since int.Parse is used; going back uses
        /// HexStringToObject.
        /// </summary>
        private void ConvertColToHex(int colIndex, bool useHex)
        {
            for (int i = 0; i < dgvConfig.Rows.Count; i++)
            {
                if (useHex)
                {
                    dgvConfig[colIndex, i].Value = DecToHexString(int.Parse(dgvConfig[colIndex, i].Value.ToString()));
                }
                else
                {
                    dgvConfig[colIndex, i].Value = HexStringToObject(dgvConfig[colIndex, i].Value.ToString());
                }
            }
        }
    }
}
