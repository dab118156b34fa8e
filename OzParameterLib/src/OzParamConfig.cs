/*
 * Holds one configurable parameter's settings (new and target values, default and limits, units,
 * access level, status, password) and turns them into an eleven-column row through ToArray. Values
 * are stored as floats. The _Int properties and the hex columns convert to and from fixed-point
 * integers, using a Q count read from the Units text: GetQValue scales up and GetFloatValue scales
 * down. Both conversions read Units on every call, so changing Units changes how every integer
 * view of the stored floats is read and written.
 */
using System;
using System.Linq;
using EnumExtensions;

namespace OzParameterLib
{
    public class OzParamConfig : OzParameter
    {
        private Register myReg;
        private OzAccessLevel myAccessType;
        /// <summary>
        /// The constructor never sets this, so it starts at the enum's zero value, U16, until
        /// DataType is assigned.
        /// </summary>
        private OzDataTypes myDataType;

        private string myName, 
                        myDesc,
                        myUnits;
        /// <summary>
        /// myNewValue backs NewValue and myRealValue backs TargetValue; both hold the scaled-down
        /// float, never the raw Q integer.
        /// </summary>
        private float   myNewValue,
                        myRealValue,
                        myDefValue,
                        myMinValue,
                        myMaxValue;
        
        
        private OzConfigDisplay myDisplay;
        private OzConfigStatus myStatus;

        private uint myPassword;

        private bool showHex;

        private int isUpdated;

        public OzParamConfig(int pId)
            : base(pId)
        {
            myName = "Parameter " + pId;
            myAccessType = OzAccessLevel.READ_ONLY;
            myPassword = 0;

            myDefValue = 0;
            myMaxValue = 0;
            myMinValue = 0;
            myNewValue = 0;
            myRealValue = 0;
            myUnits = "Units";
            myDesc = "Description";

            myStatus = OzConfigStatus.SUCCESS;
            myDisplay = OzConfigDisplay.ALL;

            // The cast keeps only the low 16 bits of the PID in an unchecked context, so a PID of
            // 65537 becomes 1.
            myReg = new Register(Register.ModifierType.READ, 0, (ushort)pId);

            showHex = false;
            isUpdated = -1;
        }

        public Object[] ToArray()
        {
            // The column order is fixed: PID, type text, name, description, new, target, units,
            // default, min, max, access text. Positions 4, 5, 7, 8 and 9 are the ones ShowHex
            // rewrites.
            Object[] items = new Object[11];

            items[0] = PID;
            items[1] = DataType.ToDescription();
            items[2] = Name;
            items[3] = Description;
            items[4] = NewValue;
            items[5] = TargetValue;
            items[6] = Units;
            items[7] = DefaultValue;
            items[8] = MinValue;
            items[9] = MaxValue;
            items[10] = AccessLevel.ToDescription();

            // Hex text comes from the int after scaling, so a negative value prints in two's
            // complement: -1 shows as 0xFFFFFFFF.
            if (ShowHex)
            {
                // All five values go through Q scaling before hex formatting. With Units "Q8", a
                // new value or a max of 1.5 shows as 0x180.
                string hexStr = "0x" + NewValue_Int.ToString("X");
                items[4] = hexStr;
                hexStr = "0x" + TargetValue_Int.ToString("X");
                items[5] = hexStr;
                hexStr = "0x" + GetQValue(DefaultValue).ToString("X");
                items[7] = hexStr;
                hexStr = "0x" + GetQValue(MinValue).ToString("X");
                items[8] = hexStr;
                hexStr = "0x" + GetQValue(MaxValue).ToString("X");
                items[9] = hexStr;
            }

            return items;
        }

        public Register Register
        {
            get { return myReg; }
        }

        public float NewValue
        {
            get { return myNewValue; }
            set { myNewValue = value; }
        }
        /// <summary>
        /// Reads scale the stored float up by 2^Q and truncate. Writes take a raw integer and scale
        /// it down before storing, so only the float is kept.
        /// </summary>
        public int NewValue_Int
        {
            get { return GetQValue(myNewValue); }
            set
            {
                int intValue;

                // For S16 the input is narrowed to 16 bits and sign-extended, so 65535 becomes -1
                // and, with Units "Q4", is stored as -0.0625. Every other type passes the integer
                // through unchanged.
                if (DataType == OzDataTypes.S16)
                {
                    intValue = (short)(value);
                }
                else if (DataType == OzDataTypes.S32)
                {
                    intValue = value;
                }
                else
                {
                    intValue = value;
                }

                myNewValue = GetFloatValue(intValue);
            }
        }

        public float TargetValue
        {
            get { return myRealValue; }
            set { myRealValue = value; }
        }

        public int TargetValue_Int
        {
            get { return GetQValue(myRealValue); }
            set
            {
                int intValue;

                if (DataType == OzDataTypes.S16)
                {
                    intValue = (short)(value);
                }
                else if (DataType == OzDataTypes.S32)
                {
                    intValue = value;
                }
                else
                {
                    intValue = value;
                }

                myRealValue = GetFloatValue(intValue);
            }
        }

        /// <summary>
        /// Converts a float to its fixed-point integer. The digits after the first Q in the
        /// uppercased Units give the count, so "q4" scales 0.3 by 16 to 4.8 and truncates it to 4.
        /// Without a Q, or with a count of zero or less, the float is only truncated toward zero,
        /// so 2.7 gives 2.
        /// </summary>
        private int GetQValue(float value)
        {
            int retValue = (int)value;
            if (Units.ToUpper().Contains("Q"))
            {
                string units = Units.ToUpper();
                // int.Parse takes everything after the Q, so units such as "Q4 mA" or a bare "Q"
                // throw FormatException. Units must also be non-null for ToUpper to work.
                int qValue = int.Parse(units.Substring(units.IndexOf("Q") + 1));
                if (qValue > 0)
                {
                    double qMult = Math.Pow(2, qValue);
                    retValue = (int)(qMult * value);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Inverse of GetQValue: divides by 2^Q, so with "Q4" an input of 40 gives 2.5. Passing an
        /// integer from GetQValue back through here returns the same float when that float was an
        /// exact multiple of 2^-Q.
        /// </summary>
        private float GetFloatValue(int value)
        {
            float retValue = value;
            if (Units.ToUpper().Contains("Q"))
            {
                String units = Units.ToUpper();
                int qValue = int.Parse(units.Substring(units.IndexOf("Q") + 1));

                if (qValue > 0)
                {
                    double qMult = Math.Pow(2, qValue * -1);
                    retValue = (float)(qMult * value);
                }
            }

            return retValue;
        }

        public OzDataTypes DataType
        {
            get { return myDataType; }
            set { myDataType = value; }
        }

        public OzAccessLevel AccessLevel
        {
            get { return myAccessType; }
            set { myAccessType = value; }
        }

        public float DefaultValue
        {
            get { return myDefValue; }
            set { myDefValue = value; }
        }

        public float MinValue
        {
            get { return myMinValue; }
            set { myMinValue = value; }
        }

        public float MaxValue
        {
            get { return myMaxValue; }
            set { myMaxValue = value; }
        }

        public uint Password
        {
            get { return myPassword; }
            set { myPassword = value; }
        }

        public OzConfigStatus Status
        {
            get { return myStatus; }
            set { myStatus = value; }
        }

        public OzConfigDisplay Display
        {
            get { return myDisplay; }
            set { myDisplay = value; }
        }

        public string Units
        {
            set { myUnits = value; }
            get { return myUnits; }
        }

        public string Description
        {
            set { myDesc = value; }
            get { return myDesc; }
        }

        public bool ShowHex
        {
            get { return showHex; }
            set { showHex = value; }
        }

        public int IsUpdated
        {
            get { return isUpdated; }
            set { isUpdated = value; }
        }
    }
}
