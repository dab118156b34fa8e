using System;
using EnumExtensions;


namespace OzErrorsLib
{
    /// <summary>
    /// List of Valnolin Errors that are formated automatically using 
    /// the Errors Object
    /// </summary>
    public enum OzErrors
    {
        /// <summary>
        /// The NONE.
        /// </summary>
        [EnumDescription("No Error.")] 
        NONE = 0,
        /// <summary>
        /// The FIL e_ MISSING.
        /// </summary>
        [EnumDescription("File does not exist: ")]
        FILE_MISSING = 1,
        /// <summary>
        /// The FIL e_ OPE n_ FAILED.
        /// </summary>
        [EnumDescription("Cannot open file: ")]
        FILE_OPEN_FAILED = 2,
        /// <summary>
        /// The FIL e_ WRIT e_ FAILED.
        /// </summary>
        [EnumDescription("Cannot write to file: ")]
        FILE_WRITE_FAILED = 3,
        /// <summary>
        /// The FIL e_ REA d_ FAILED.
        /// </summary>
        [EnumDescription("Cannot read from file: ")]
        FILE_READ_FAILED = 4,
        /// <summary>
        /// The FIL e_ RE a d_ EOS.
        /// </summary>
        [EnumDescription("End of File detected.")]
        FILE_READ_EOS = 5,
        /// <summary>
        /// The FIL e_ INVALI d_ TYPE.
        /// </summary>
        [EnumDescription("Invalid File extension: ")]
        FILE_INVALID_TYPE = 6,
        /// <summary>
        /// The HE x_ CON v_ FAILED.
        /// </summary>
        [EnumDescription("Hex Conversion Failed: ")]
        HEX_CONV_FAILED = 7,
        /// <summary>
        /// The CA n_ DE v_ MISSING.
        /// </summary>
        [EnumDescription("No CAN Device detected: ")]
        CAN_DEV_MISSING = 16,
        /// <summary>
        /// The CA n_ IN i t_ FAILED.
        /// </summary>
        [EnumDescription("CAN initialization failed: ")]
        CAN_INIT_FAILED = 17,
        /// <summary>
        /// The CA n_ ABOU t_ FAILED.
        /// </summary>
        [EnumDescription("CAN Get Info failed: ")]
        CAN_ABOUT_FAILED = 18,
        /// <summary>
        /// The CA n_ SEN d_ FAILED.
        /// </summary>
        [EnumDescription("CAN Send failed: ")]
        CAN_SEND_FAILED = 19,
        /// <summary>
        /// The CA n_ RECV _ FAILED.
        /// </summary>
        [EnumDescription("CAN Receive Failed: ")]
        CAN_RECV_FAILED = 20,
        /// <summary>
        /// The CA n_ RECV _ Q_ EMPTY.
        /// </summary>
        [EnumDescription("CAN Receive Q Empty: ")]
        CAN_RECV_Q_EMPTY = 21,
        /// <summary>
        /// The ILLEGA l_ S_ RECORD.
        /// </summary>
        // File Errors added from Old Library
        [EnumDescription("Unknown S-record type: ")]
        ILLEGAL_S_RECORD = 0X20,

        /// <summary>
        /// The ILLEGA l_ TAREGT_TY.
        /// </summary>
        [EnumDescription("Illegal target type: ")]
        ILLEGAL_TARGET_TY = 0x21,
        /// <summary>
        /// The CR c_ FAIL.
        /// </summary>
        [EnumDescription("CRC Check failed for: ")]
        CRC_FAIL = 0x22,

        /// <summary>
        /// The CP p_ UNKNOWN c_ CMD
        /// </summary>
        [EnumDescription("CCP Error: Unknown command returned.")]
        CPP_UNKNOWN_CMD = 0x30,
        /// <summary>
        /// The CP p_ CM d_ SYNTAX.
        /// </summary>
        [EnumDescription("CCP Error: Invalid command syntax.")]
        CPP_CMD_SYNTAX = 0x31,
        /// <summary>
        /// The CP p_ PARM _ OOR.
        /// </summary>
        [EnumDescription("CCP Error: Parameter Out of Range.")]
        CPP_PARM_OOR = 0x32,
        /// <summary>
        /// The CP p_ ACCES s_ DEN.
        /// </summary>
        [EnumDescription("CCP Error: Access Denied.")]
        CPP_ACCESS_DEN = 0x33,
        /// <summary>
        /// The CP p_ ACCES s l_ OCK.
        /// </summary>
        [EnumDescription("CCP Error: Access Locked.")]
        CPP_ACCESS_LOCK = 0x35,
        /// <summary>
        /// The CP p_ RESOURC e_ NA
        /// </summary>
        [EnumDescription("CCP Error: Resource or Function unavailable.")]
        CPP_RESOURCE_NA = 0x36,
        /// <summary>
        /// The CP p_ O p_ FAIL.
        /// </summary>
        [EnumDescription("CCP Error: Operational Failure. ")]
        CPP_OP_FAIL = 0x7F,

        //Wrappers

        /// <summary>
        /// The BU s_ NULL
        /// </summary>
        [EnumDescription("Bus not initialized. ")]
        BUS_NULL = 0x100,
        /// <summary>
        /// The BU s_ I n_ USE
        /// </summary>
        [EnumDescription("Bus already in use. ")]
        BUS_IN_USE = 0x101,
        /// <summary>
        /// The BU s_ MA x_ CLIENTS
        /// </summary>
        [EnumDescription("Bus max client counts exceeded. ")]
        BUS_MAX_CLIENTS = 0x102,
        /// <summary>
        /// The BU s_ ILLEGA l_ ID
        /// </summary>
        [EnumDescription("Illegal definition for Target Id or Source Id. ")]
        BUS_ILLEGAL_ID = 0x103,

        ////////////////////////////////////
        //   BEGIN  ProtoLib.dll Error codes
        //   Product Excel Protocol Library Errors
        ////////////////////////////////////////
       [EnumDescription("Protocol Previously defined.")]
        PROT_PREV_DEF = 0x110,
       /// <summary>
       /// This and the codes after it carry no explicit value, so each one is the previous value
       /// plus one. PROT_NOT_DEF is 0x111, and so on up to PROT_SEND_FAILED at 0x115. Inserting or
       /// reordering entries here shifts every later value.
       /// </summary>
       [EnumDescription("Protocol not defined.")]
        PROT_NOT_DEF,
       /// <summary>
       /// Descriptions in this block have no trailing colon. Detail text is still joined by a
       /// single space.
       /// </summary>
       [EnumDescription("Protocol message is empty")]
        PROT_MSG_EMPTY,
       [EnumDescription("Illegal Message type")]
        PROT_ILLEGAL_MSG_TYPE,
       [EnumDescription("Illegal Message list")]
        PROT_ILLEGAL_MSG_LIST,
       [EnumDescription("Send Message Failure")]
        PROT_SEND_FAILED,
       ////////////////////////////////////
       //   END  ProtoLib.dll  Error codes
       ///////////////////////////////////

        // Names the other parts use for the codes above. Each has the value, and so the
        // description, of the code it stands for.
        FILE_NOT_FOUND = FILE_MISSING,
        ERR_FILE_NOT_FOUND = FILE_MISSING,
        FILE_DOES_NOT_EXIST = FILE_MISSING,
        NOT_LOADED = FILE_MISSING,
        ERR_CANNOT_OPEN_SESSIONFILE = FILE_WRITE_FAILED,
        FILE_READ_WRITE = FILE_WRITE_FAILED,
        FILE_CONTENTS = FILE_READ_FAILED,
        XML_ERROR = FILE_READ_FAILED,
        ERR_SESSIONFILE_CORRUPTED = FILE_READ_FAILED,
        NOT_FOUND = CAN_DEV_MISSING,
        COMMBUS_CANERR = CAN_INIT_FAILED,
        COMMBUS_SENDERR = CAN_SEND_FAILED,
        COMMBUS_MSGQ = CAN_RECV_Q_EMPTY,
        RX_NO_DATA = CAN_RECV_Q_EMPTY,
        RX_NO_COMPLETE_MESSAGE = CAN_RECV_Q_EMPTY,
        COMMBUS_NOTIMP = BUS_NULL,
        BUS_NOT_DEFINED = BUS_NULL,
        SESSION_DUPLICATE = BUS_IN_USE,
        BUS_NAME_IN_USE = BUS_IN_USE,
        ALREADY_EXISTS = BUS_IN_USE,
        BUS_FULL = BUS_MAX_CLIENTS,
        NO_SID_OR_TID = BUS_ILLEGAL_ID,
        PROTOCOL_ALREADY_CONFIGURED = PROT_PREV_DEF,
        PROTOCOL_IN_USE = PROT_PREV_DEF,
        COMMBUS_NOPROT = PROT_NOT_DEF,
        PROTOCOL_ID_UNKNOWN = PROT_NOT_DEF,
        PROTOCOL_CLASS_NOT_DEFINED = PROT_NOT_DEF,
        PARAM_INVALID = PROT_NOT_DEF,
        PARAM_EMPTY = PROT_MSG_EMPTY,
        MSGTYPE_UNSUPPORTED = PROT_ILLEGAL_MSG_TYPE,
        PARAM_MISSING = PROT_ILLEGAL_MSG_LIST,
        HM_LIB_NO_VALID_MSG = PROT_ILLEGAL_MSG_LIST,
        COMMBUS_SENDFAIL = PROT_SEND_FAILED
    }
}
