using System;
using System.Windows.Forms;

using OzParameterLib;

namespace SeldaNia.UserControls
{
    /// <summary>
    /// Control row offering a choice among the parameter's Values in a drop-down list. An entry
    /// "Name~n" is listed as Name (the parameter's Value then gives n); any other entry is listed
    /// as it is. The choice is kept in Parameter.SelectedIndex.
    /// </summary>
    public class UCDashCtrlCb : UCDashCtrl
    {
        private ComboBox cbValue;

        public UCDashCtrlCb(OzParamControl param)
            : base(param)
        {
            this.cbValue = new System.Windows.Forms.ComboBox();
            this.cbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbValue.FormattingEnabled = true;
            this.cbValue.Name = "cbValue";

            foreach (string entry in param.Values)
            {
                this.cbValue.Items.Add(DisplayName(entry));
            }

            if (this.cbValue.Items.Count > 0)
            {
                int index = param.SelectedIndex;
                if (index < 0)
                    index = 0;
                else if (index >= this.cbValue.Items.Count)
                    index = this.cbValue.Items.Count - 1;
                this.cbValue.SelectedIndex = index;
            }

            // Wired after the initial selection, so showing the row changes nothing.
            this.cbValue.SelectedIndexChanged += new System.EventHandler(this.cbValue_SelectedIndexChanged);
            SetEntry(this.cbValue);
        }

        /// <summary>
        /// The text shown for one Values entry: the part before the first '~', or the part after
        /// it when that is empty.
        /// </summary>
        private static string DisplayName(string entry)
        {
            if (entry == null)
                return "";

            int sep = entry.IndexOf('~');
            if (sep < 0)
                return entry;
            if (sep > 0)
                return entry.Substring(0, sep);
            return entry.Substring(1);
        }

        protected override void StoreValue()
        {
            if (this.cbValue.SelectedIndex >= 0)
            {
                this.Parameter.SelectedIndex = this.cbValue.SelectedIndex;
            }
        }

        private void cbValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            StoreValue();
        }
    }
}
