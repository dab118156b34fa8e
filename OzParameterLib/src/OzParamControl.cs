/*
 * Holds a control parameter whose value is picked from a list of strings, along with button text
 * and numeric-entry settings: decimal places, step and range. Value reads and writes go through
 * the list and SelectedIndex. With one entry that entry is the value; otherwise the selected entry
 * is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OzParameterLib
{
    public class OzParamControl : OzParameter
    {
        private List<String> values;
        private String buttonText;
        private int selIndex;
        private int decPlaces;
        private Decimal incr;
        private Decimal minValue, maxValue;

        public OzParamControl(int pId) : base(pId)
        {
            values = new List<string>();
            // The list needs an entry before Value is set below, because that setter writes
            // values[0].
            values.Add(null);

            Value = null;
            ButtonText = null;
            SelectedIndex = 0;
            DecimalPlaces = 0;
            StepSize = 1;
            MinimumValue = 0;
            MaximumValue = 100;
        }

        public String Value
        {
            get
            {
                String str;

                if (values.Count == 1)
                {
                    str = values[0];
                }
                else
                {
                    str = values[selIndex];
                }

                // Only the text after the first tilde is returned, and Split('~')[1] stops at the
                // next tilde, so "a~b~c" yields "b".
                if (str != null && str.Contains('~'))
                    str = str.Split('~')[1];

                return str;
            }
            set
            {
                // This matches raw entries, tilde and all, so setting "b" does not select an entry
                // "a~b". With duplicate entries the first match wins.
                for (int i = 0; i < values.Count; i++)
                {
                    if (value == values[i])
                    {
                        SelectedIndex = i;
                        break;
                    }
                }

                // A single-entry list, or one whose first entry is still null, takes the value as
                // free text: it overwrites entry 0 and the selection returns to 0.
                if (values.Count == 1 || values[0] == null)
                {
                    values[0] = value;
                    SelectedIndex = 0; ;
                }
            }
        }

        /// <summary>
        /// Replacing the list does not re-clamp SelectedIndex, so set it again after assigning a
        /// shorter list.
        /// </summary>
        public List<String> Values
        {
            get { return values; }
            set { values = value; }
        }

        public String ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; }
        }

        public int SelectedIndex
        {
            get { return selIndex; }
            set
            {
                // Clamps into 0..Count-1: with three entries, 5 becomes 2 and -1 becomes 0.
                if (value >= this.Values.Count)
                {
                    selIndex = values.Count - 1;
                }
                else if (value < 0)
                {
                    selIndex = 0;
                }
                else
                {
                    selIndex = value;
                }
            }
        }

        public int DecimalPlaces
        {
            get { return decPlaces; }
            set { decPlaces = value; }
        }

        public Decimal StepSize
        {
            get { return incr; }
            set { incr = value; }
        }

        public Decimal MinimumValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public Decimal MaximumValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }
    }
}
