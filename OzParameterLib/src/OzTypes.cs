using System;
using EnumExtensions;

namespace OzParameterLib
{
    public enum OzAccessLevel
    {
        [EnumExtensions.EnumDescription("NONE")]
        NONE,
        [EnumExtensions.EnumDescription("R")]
        READ_ONLY,
        [EnumExtensions.EnumDescription("W")]
        WRITE_ONLY,
        [EnumExtensions.EnumDescription("RW")]
        READ_WRITE
    }

    public enum OzConfigDisplay
    {
        [EnumExtensions.EnumDescription("All")]
        ALL,
        [EnumExtensions.EnumDescription("Manufacturing ONLY")]
        MANUF,
        [EnumExtensions.EnumDescription("Engineering ONLY")]
        ENG
    }

    public enum OzConfigStatus
    {
        [EnumExtensions.EnumDescription("Success")]
        SUCCESS,
        [EnumExtensions.EnumDescription("FAIL - invalid PID")]
        INVALID_PID,
        [EnumExtensions.EnumDescription("FAIL - parameter not read-able")]
        NO_READ,
        [EnumExtensions.EnumDescription("FAIL - paramter not write-able")]
        NO_WRITE,
        [EnumExtensions.EnumDescription("FAIL - write data out of range")]
        DATA_OOR,
        [EnumExtensions.EnumDescription("FAIL - memory fault (timeout)")]
        MEM_FAULT,
        [EnumExtensions.EnumDescription("FAIL - incorrect data CRC")]
        BAD_CRC,
        [EnumExtensions.EnumDescription("FAIL - invalid password")]
        BAD_PW
    }

    /// <summary>
    /// Only U16 through STR have values of their own; the aliases below add no new ones.
    /// </summary>
    public enum OzDataTypes
    {
        [EnumExtensions.EnumDescription("U16")]
        U16,
        [EnumExtensions.EnumDescription("U32")]
        U32,
        [EnumExtensions.EnumDescription("S16")]
        S16,
        [EnumExtensions.EnumDescription("S32")]
        S32,
        [EnumExtensions.EnumDescription("Bool")]
        BOOL,
        [EnumExtensions.EnumDescription("U8")]
        U8,
        [EnumExtensions.EnumDescription("S8")]
        S8,
        [EnumExtensions.EnumDescription("F32")]
        F32,
        [EnumExtensions.EnumDescription("Fault Bit")]
        FLT,
        [EnumExtensions.EnumDescription("U8 R3")]
        UINT8R3,
        [EnumExtensions.EnumDescription("S8 R3")]
        INT8R3,
        [EnumExtensions.EnumDescription("Enum16")]
        ENUM16,
        [EnumExtensions.EnumDescription("String")]
        STR,

        // The names the config window and the protocol profiles use for the types above.
        UINT16 = U16,
        INT32 = S32,
        UINT8R0 = U8,
        INT8R0 = S8,
        FLOAT32 = F32,
        U = U16,
        I = U32,
        L = U32,
        S = S16,
        SI = S32,
        SL = S32,
        D = F32
    }
    public enum OzParamFaultStatus
    {
        [EnumExtensions.EnumDescription("No fault condition")]
        NONE,
        [EnumExtensions.EnumDescription("Warning threshold exceeded")]
        WARNING,
        [EnumExtensions.EnumDescription("Fault threshold exceeded")]
        FAULT,

        // The names the protocols and the dashboard use for the states above.
        GOOD = NONE,
        INACTIVE = NONE,
        FAULT_INACTIVE = NONE,
        FAULT_CLEARED = NONE,
        OZ_FAULT_NOT_CONNECTED = NONE,
        /// <summary>
        /// Every alias equals NONE or FAULT, so no alias yields WARNING.
        /// </summary>
        ERROR = FAULT,
        FAULTED = FAULT,
        FAULT_ACTIVE = FAULT,
        ALERT = FAULT
    }

    /// <summary>
    /// Has no state; the useful members are all static.
    /// </summary>
    public class OzTypes
    {
        public OzTypes()
        {
        }

        /// <summary>
        /// Compares the text with ToDescription() of BOOL, F32, S16, S32, S8, U16, U32 and U8 in
        /// turn, using case-sensitive ==. When nothing matches, including null or the text of any
        /// other type, the U8 default is returned.
        /// </summary>
        public static OzDataTypes GetDataType(string dataType)
        {
            OzDataTypes type = OzDataTypes.U8;

            if (dataType == OzDataTypes.BOOL.ToDescription())
            {
                type = OzDataTypes.BOOL;
            }
            else if (dataType == OzDataTypes.F32.ToDescription())
            {
                type = OzDataTypes.F32;
            }
            else if (dataType == OzDataTypes.S16.ToDescription())
            {
                type = OzDataTypes.S16;

            }
            else if (dataType == OzDataTypes.S32.ToDescription())
            {
                type = OzDataTypes.S32;
            }
            else if (dataType == OzDataTypes.S8.ToDescription())
            {
                type = OzDataTypes.S8;
            }
            else if (dataType == OzDataTypes.U16.ToDescription())
            {
                type = OzDataTypes.U16;
            }
            else if (dataType == OzDataTypes.U32.ToDescription())
            {
                type = OzDataTypes.U32;
            }
            else if (dataType == OzDataTypes.U8.ToDescription())
            {
                type = OzDataTypes.U8;
            }

            return type;
        }

        /// <summary>
        /// Parses both operands from ToString(): F32 and the unsigned types as float in the current
        /// culture, the signed types as int, so "1.5" against S16 throws FormatException. FLT,
        /// ENUM16, STR and the R3 types hit no case and return false.
        /// </summary>
        public static bool IsLessThan(OzDataTypes type, Object left, Object right)
        {
            switch (type)
            {
                case OzDataTypes.F32:
                    return (float.Parse(left.ToString()) < float.Parse(right.ToString()));
                
                case OzDataTypes.S16:
                case OzDataTypes.S32:
                case OzDataTypes.S8:
                    return (int.Parse(left.ToString()) < int.Parse(right.ToString()));
                
                case OzDataTypes.U8:
                case OzDataTypes.U16:
                case OzDataTypes.U32:
                case OzDataTypes.BOOL:
                    // For U8, U16, U32 and BOOL, a negative operand on either side returns true
                    // before any comparison. Left -1 with right 5 gives true, and so does left 5
                    // with right -1.
                    if (float.Parse(left.ToString()) < 0 || float.Parse(right.ToString()) < 0)
                        return true;
                    else
                        return (float.Parse(left.ToString()) < float.Parse(right.ToString()));
            }

            return false;
        }
        /// <summary>
        /// Same parsing and type cases as IsLessThan, with &lt;= in place of &lt;. A negative
        /// operand on an unsigned type still returns true.
        /// </summary>
        public static bool IsLessThanEqual(OzDataTypes type, Object left, Object right)
        {
            switch (type)
            {
                case OzDataTypes.F32:
                    return (float.Parse(left.ToString()) <= float.Parse(right.ToString()));

                case OzDataTypes.S16:
                case OzDataTypes.S32:
                case OzDataTypes.S8:
                    return (int.Parse(left.ToString()) <= int.Parse(right.ToString()));

                case OzDataTypes.U8:
                case OzDataTypes.U16:
                case OzDataTypes.U32:
                case OzDataTypes.BOOL:
                    if (float.Parse(left.ToString()) < 0 || float.Parse(right.ToString()) < 0)
                        return true;
                    else
                        return (float.Parse(left.ToString()) <= float.Parse(right.ToString()));
            }

            return false;
        }

        /// <summary>
        /// Same pattern with &gt;. For unsigned types a negative operand still returns true, so
        /// left -3 with right 10 reports true.
        /// </summary>
        public static bool IsMoreThan(OzDataTypes type, Object left, Object right)
        {
            switch (type)
            {
                case OzDataTypes.F32:
                    return (float.Parse(left.ToString()) > float.Parse(right.ToString()));

                case OzDataTypes.S16:
                case OzDataTypes.S32:
                case OzDataTypes.S8:
                    return (int.Parse(left.ToString()) > int.Parse(right.ToString()));

                case OzDataTypes.U8:
                case OzDataTypes.U16:
                case OzDataTypes.U32:
                case OzDataTypes.BOOL:
                    if (float.Parse(left.ToString()) < 0 || float.Parse(right.ToString()) < 0)
                        return true;
                    else
                        return (float.Parse(left.ToString()) > float.Parse(right.ToString()));
            }

            return false;
        }

        /// <summary>
        /// Same pattern with &gt;=, the same negative-operand rule, and the same false result for
        /// types outside the cases.
        /// </summary>
        public static bool IsMoreThanEqual(OzDataTypes type, Object left, Object right)
        {
            switch (type)
            {
                case OzDataTypes.F32:
                    return (float.Parse(left.ToString()) >= float.Parse(right.ToString()));

                case OzDataTypes.S16:
                case OzDataTypes.S32:
                case OzDataTypes.S8:
                    return (int.Parse(left.ToString()) >= int.Parse(right.ToString()));

                case OzDataTypes.U8:
                case OzDataTypes.U16:
                case OzDataTypes.U32:
                case OzDataTypes.BOOL:
                    if (float.Parse(left.ToString()) < 0 || float.Parse(right.ToString()) < 0)
                        return true;
                    else
                        return (float.Parse(left.ToString()) >= float.Parse(right.ToString()));
            }

            return false;
        }
    }
}
