using System;

namespace OzCanDriverLib
{
    /// <summary>
    /// Why a driver call failed; NONE means it did not.
    /// </summary>
    public enum OzCanErrTypes
    {
        NONE,
        SEND_FAILED,
        INIT_FAILED,
        RECV_FAILED,
        CONST_FAILED,
        DEST_FAILED,
        CLOSE_FAILED,
        DEV_MISSING
    }

    /// <summary>
    /// Standard (11-bit) or extended (29-bit) identifier.
    /// </summary>
    public enum OzCanIdFormat
    {
        STD = 0,
        EXT = 1
    }

    /// <summary>
    /// The comms tab lists these in declaration order and stores the position, which CommsBus
    /// casts back to this enum, so the values are 0, 1, 2, ... in the listed order.
    /// </summary>
    public enum OzCanBitRate
    {
        [EnumExtensions.EnumDescription("50 Kbps")]
        RATE_50KBS = 0,
        [EnumExtensions.EnumDescription("100 Kbps")]
        RATE_100KBS = 1,
        [EnumExtensions.EnumDescription("125 Kbps")]
        RATE_125KBS = 2,
        [EnumExtensions.EnumDescription("250 Kbps")]
        RATE_250KBS = 3,
        [EnumExtensions.EnumDescription("500 Kbps")]
        RATE_500KBS = 4,
        [EnumExtensions.EnumDescription("1 Mbps")]
        RATE_1MBS = 5
    }

    /// <summary>
    /// The adapter family a channel belongs to.
    /// </summary>
    public enum OzCanDeviceType
    {
        SOFTING,
        VECTOR,
        PEAK
    }

    /// <summary>
    /// One channel found by CanDriver.FindAllDevices.
    /// </summary>
    public struct OzCanChanDesc
    {
        public OzCanDeviceType devType;
        public string devName;
    }

    /// <summary>
    /// One CAN frame as the drivers pass it on. A value type, so each queued frame is its own copy.
    /// </summary>
    public struct CanDriverMessage
    {
        public uint id;
        public int length;
        public byte[] data;
        public OzCanIdFormat msgIdFormat;
    }

    /// <summary>
    /// Error of a driver call, with optional detail text.
    /// </summary>
    public class OzCanErrors
    {
        private OzCanErrTypes myType;
        private string myText;

        public OzCanErrors() : this(OzCanErrTypes.NONE, null)
        {
        }

        public OzCanErrors(OzCanErrTypes type) : this(type, null)
        {
        }

        public OzCanErrors(OzCanErrTypes type, string text)
        {
            myType = type;
            myText = text;
        }

        public bool ErrorExists
        {
            get { return myType != OzCanErrTypes.NONE; }
        }

        /// <summary>
        /// The error type followed by the detail text, for example "INIT_FAILED: Channel not
        /// initialzed.".
        /// </summary>
        public override string ToString()
        {
            return myText == null ? myType.ToString() : myType.ToString() + ": " + myText;
        }
    }
}
