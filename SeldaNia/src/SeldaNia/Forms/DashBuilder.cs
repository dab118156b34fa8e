/*
 * A dialog for editing a dashboard's parameter list: the user can tick existing parameters to
 * remove and can define one new Fault, Monitor or Control parameter. The constructor lists the
 * given parameters in order and works out the next free PID. Picking a category in cbTypes fills
 * cbParm with the matching enum types and switches the value fields on or off. Delete or Add fills
 * the result and closes the dialog, and the caller then reads DeleteList and AddParameter, each of
 * which stays null when that action was not taken.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OzParameterLib;
using EnumExtensions;

namespace SeldaNia.Forms
{
    public partial class DashBuilder : Form
    {

        /// <summary>
        /// The caller's list. Item i in cblDelete is the name of myDashParms[i], because the
        /// constructor adds names in list order, and Delete_Click relies on this index match.
        /// </summary>
        List<OzParameter> myDashParms;
        List<OzParameter> myDelList;
        OzParameter myAddParm;
        int nextPid;
        /// <summary>
        /// Every enum value, used both to filter the cbParm choices and to map a chosen description
        /// back to its enum value.
        /// </summary>
        List<OzParameterTypes> myParmTypes;

        public DashBuilder(List<OzParameter> parms)
        {
            InitializeComponent();
            myDelList = null;
            myAddParm = null;
            myDashParms = parms;

            // nextPid becomes one more than the largest PID present; for example PIDs 2, 7 and 3
            // give 8, and an empty list gives 0.
            int maxPid = -1;
            foreach (OzParameter p in parms)
            {
                cblDelete.Items.Add(p.Name);
                if (p.PID > maxPid)
                {
                    maxPid = p.PID;
                }
            }
            nextPid = (maxPid == -1 ? 0 : maxPid + 1);
            myParmTypes = new List<OzParameterTypes>();

            foreach (OzParameterTypes pt in Enum.GetValues(typeof(OzParameterTypes)))
            {
                myParmTypes.Add(pt);
            }

            // These three strings are compared literally in cbTypes_SelectedIndexChanged and
            // bAdd_Click, so a rename must change every place.
            cbTypes.Items.Add("Fault");
            cbTypes.Items.Add("Monitor");
            cbTypes.Items.Add("Control");
        }


        /// <summary>
        /// Null unless Delete was clicked with at least one item checked.
        /// </summary>
        public List<OzParameter> DeleteList
        {
            get { return myDelList; }
        }
        /// <summary>
        /// Null unless Add was clicked while a category was selected.
        /// </summary>
        public OzParameter AddParameter
        {
            get { return myAddParm; }
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < cblDelete.Items.Count; i++)
            {
                if (cblDelete.GetItemChecked(i))
                {
                    if (myDelList == null)
                    {
                        myDelList = new List<OzParameter>();
                    }
                    myDelList.Add(myDashParms[i]);
                }
            }
            // Closing a modal dialog leaves it undisposed; the caller reads DeleteList and
            // AddParameter afterwards (hiding it instead leaves Mono's owner disabled).
            this.Close();
        }

        private void cbTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selection = cbTypes.Items[cbTypes.SelectedIndex].ToString();
            if (selection == "Fault")
            {
                cbParm.Items.Clear();

                foreach (OzParameterTypes pt in myParmTypes)
                {
                    // A bit test, so any enum value carrying all FAULT bits qualifies, FAULT
                    // itself included.
                    if ((pt & OzParameterTypes.FAULT) == OzParameterTypes.FAULT)
                    {
                        cbParm.Items.Add(pt.ToDescription());
                    }
                }
                // Setting index 0 raises cbParm_SelectedIndexChanged, which overwrites txtName;
                // this needs at least one matching type in the list.
                cbParm.SelectedIndex = 0;
                pnlMon.Enabled = false;
            }
            else if (selection == "Monitor")
            {
                cbParm.Items.Clear();
                
                foreach (OzParameterTypes pt in myParmTypes)
                {
                    // Monitor types are the values numerically below FAULT plus any with the MEAS
                    // or VER bits.
                    if ((pt < OzParameterTypes.FAULT ||
                        ((pt & OzParameterTypes.MEAS) == OzParameterTypes.MEAS) ||
                        ((pt & OzParameterTypes.VER) == OzParameterTypes.VER)))
                    {
                        cbParm.Items.Add(pt.ToDescription());
                    }
                }
                cbParm.SelectedIndex = 0;
                pnlMon.Enabled = true;
                cbProg.Enabled = true;
                txtInit.Enabled = true;
                // Monitors read only the value, the maximum and the progress option, so the other
                // fields are disabled.
                txtMin.Enabled = false;
                txtMax.Enabled = true;
                txtBut.Enabled = false;
                udDec.Enabled = false;
                udStep.Enabled = false;
            }
            else if (selection == "Control")
            {
                cbParm.Items.Clear();

                foreach (OzParameterTypes pt in myParmTypes)
                {
                    if ((pt & OzParameterTypes.CMD) == OzParameterTypes.CMD)
                    {
                        cbParm.Items.Add(pt.ToDescription());
                    }
                }
                cbParm.SelectedIndex = 0;
                pnlMon.Enabled = true;
                cbProg.Enabled = false;
                txtInit.Enabled = true;
                txtMin.Enabled = true;
                txtMax.Enabled = true;
                txtBut.Enabled = true;
                udDec.Enabled = true;
                udStep.Enabled = true;
            }
        }

        private void bAdd_Click(object sender, EventArgs e)
        {
            // If no category is selected, nothing is built and the dialog just closes, so
            // AddParameter stays null.
            int parmType = cbTypes.SelectedIndex;
            if (parmType != -1)
            {
                if (cbTypes.Items[parmType].ToString() == "Fault")
                {
                    AddFault();
                }
                else if (cbTypes.Items[parmType].ToString() == "Monitor")
                {
                    AddMonitor();
                }
                else if (cbTypes.Items[parmType].ToString() == "Control")
                {
                    AddControl();
                }
            }

            this.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AddFault()
        {
            OzParamFault parm = new OzParamFault(nextPid);

            parm.Name = txtName.Text.Trim();

            // The description shown is mapped back to the enum value that has the same
            // ToDescription text; the first match in enum order wins, and Type keeps its default
            // if nothing matches.
            string pt = cbParm.Items[cbParm.SelectedIndex].ToString();
            foreach (OzParameterTypes type in myParmTypes)
            {
                if (pt == type.ToDescription())
                {
                    parm.Type = type;
                    break;
                }
            }

            myAddParm = parm;

        }

        private void AddMonitor()
        {
            OzParamMonitor parm = new OzParamMonitor(nextPid);

            parm.Name = txtName.Text.Trim();

            string pt = cbParm.Items[cbParm.SelectedIndex].ToString();
            foreach (OzParameterTypes type in myParmTypes)
            {
                if (pt == type.ToDescription())
                {
                    parm.Type = type;
                    break;
                }
            }
            parm.ShowProgress = cbProg.Checked;

            // An empty value becomes "0"; other text is stored untrimmed.
            if (txtInit.Text.Length == 0)
            {
                parm.Value = "0";
            }
            else
            {
                parm.Value = txtInit.Text;
            }

            int max;
            // Text that is not an integer falls back to 100; for example "12.5" fails TryParse and
            // gives 100.
            if (Int32.TryParse(txtMax.Text, out max))
            {
                parm.MaxValue = max;
            }
            else
            {
                parm.MaxValue = 100;
            }

            myAddParm = parm;
        }

        private void AddControl()
        {
            OzParamControl parm = new OzParamControl(nextPid);

            parm.Name = txtName.Text.Trim();

            string pt = cbParm.Items[cbParm.SelectedIndex].ToString();
            foreach (OzParameterTypes type in myParmTypes)
            {
                if (pt == type.ToDescription())
                {
                    parm.Type = type;
                    break;
                }
            }
            
            string[] values;
            if (txtInit.Text.Length == 0)
            {
                parm.Value = "0";
            }
            else
            {
                // A comma-separated entry such as "1, 2,3" fills Values with trimmed "1", "2" and
                // "3", while a single entry goes to Value untrimmed.
                values = txtInit.Text.Split(',');
                if (values.Length == 1)
                {
                    parm.Value = values[0];
                }
                else
                {
                    parm.Values.Clear();
                    foreach (string v in values)
                    {
                        parm.Values.Add(v.Trim());
                    }
                }

            }

            // Empty button text is stored as null and not as an empty string.
            if (txtBut.Text.Length == 0)
            {
                parm.ButtonText = null;
            }
            else
            {
                parm.ButtonText = txtBut.Text;
            }

            int val;
            if (Int32.TryParse(txtMax.Text, out val))
            {
                parm.MaximumValue = val;
            }
            else
            {
                parm.MaximumValue = 100;
            }

            // val is reused; a minimum that is not an integer falls back to 0.
            if (Int32.TryParse(txtMin.Text, out val))
            {
                parm.MinimumValue = val;
            }
            else
            {
                parm.MinimumValue = 0;
            }

            parm.DecimalPlaces = (int)udDec.Value;
            parm.StepSize = udStep.Value;

            myAddParm = parm;
        }

        private void cbParm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The name defaults to the chosen type's description and can be edited before Add.
            txtName.Text = cbParm.Items[cbParm.SelectedIndex].ToString();
        }

        private void udDec_ValueChanged(object sender, EventArgs e)
        {
            udStep.DecimalPlaces = (int)udDec.Value;
            // The step control shows as many decimals as chosen and steps by 10 to the minus that
            // count; for example 2 decimal places give an increment of 0.01.
            udStep.Increment = Convert.ToDecimal(1 / Math.Pow(10, (double)udDec.Value));
        }

    }
}
