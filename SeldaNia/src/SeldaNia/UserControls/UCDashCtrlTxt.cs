using System;
using System.Globalization;
using System.Windows.Forms;

using OzParameterLib;

namespace SeldaNia.UserControls
{
    /// <summary>
    /// Control row for a typed number kept within the parameter's MinimumValue..MaximumValue,
    /// stepping by StepSize and shown with DecimalPlaces. The number is stored in Parameter.Value
    /// as invariant text with exactly DecimalPlaces decimals, for example "700" or "12.5".
    /// </summary>
    public class UCDashCtrlTxt : UCDashCtrl
    {
        private NumericUpDown nudValue;

        public UCDashCtrlTxt(OzParamControl param)
            : base(param)
        {
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.nudValue.Name = "nudValue";

            int places = param.DecimalPlaces;
            if (places < 0)
                places = 0;
            else if (places > 10)
                places = 10;
            this.nudValue.DecimalPlaces = places;

            // Bounds given the wrong way round are swapped rather than refused.
            decimal min = Math.Min(param.MinimumValue, param.MaximumValue);
            decimal max = Math.Max(param.MinimumValue, param.MaximumValue);
            this.nudValue.Minimum = min;
            this.nudValue.Maximum = max;

            this.nudValue.Increment = (param.StepSize > 0) ? param.StepSize : 1;

            // The starting value is the parameter's Value. When it is missing, not a number or
            // out of range, the row shows the nearest valid number and the parameter is given
            // that number, so what is shown is what will be sent.
            decimal start;
            bool valid = TryParse(param.Value, out start);
            if (!valid)
                start = min;
            if (start < min)
            {
                start = min;
                valid = false;
            }
            else if (start > max)
            {
                start = max;
                valid = false;
            }
            this.nudValue.Value = start;
            if (!valid)
            {
                StoreValue();
            }

            // Wired after the initial value, so showing the row changes nothing.
            this.nudValue.ValueChanged += new System.EventHandler(this.nudValue_ValueChanged);
            SetEntry(this.nudValue);
        }

        private static bool TryParse(string text, out decimal value)
        {
            value = 0;
            if (text == null)
                return false;
            return decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || decimal.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        protected override void StoreValue()
        {
            // Reading Value also takes in text the user typed but has not confirmed yet.
            decimal value = this.nudValue.Value;
            this.Parameter.Value = value.ToString("F" + this.nudValue.DecimalPlaces.ToString(CultureInfo.InvariantCulture),
                                                  CultureInfo.InvariantCulture);
        }

        private void nudValue_ValueChanged(object sender, EventArgs e)
        {
            StoreValue();
        }
    }
}
