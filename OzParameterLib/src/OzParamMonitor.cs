/*
 * Holds a monitored value as text, plus a progress flag, a maximum and a decimal-place count. It
 * starts at "0" with maximum 100 and progress off.
 */
namespace OzParameterLib
{
    public class OzParamMonitor : OzParameter
    {
        private string myValue;
        private bool showProgress;
        private float maxValue;
        private int decimalPlaces;

        public OzParamMonitor(int pId) : base(pId)
        {
            Value = "0";

            ShowProgress = false;
            MaxValue = 100;
            // Set through the field rather than the property, so DecimalPlaces reads -1 until a
            // caller assigns it.
            decimalPlaces = -1;
        }

        public bool ShowProgress
        {
            get { return showProgress; }
            set { showProgress = value; }
        }

        public string Value
        {
            get { return myValue; }
            set { myValue = value; }
        }

        public float MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }
    }
}
