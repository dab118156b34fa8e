/*
 * Enumerations for message kind, communication protocol and serial baud rate, each member tagged
 * with EnumDescription display text.
 */
using System;
using EnumExtensions;
using OzCanDriverLib;

namespace SelsaLin
{
    /// <summary>
    /// Specifies the type of message being sent or received.
    /// </summary>
    public enum OzProtocolMessageTypes
    {
        [EnumDescription("Command")]
        COMMAND,
        [EnumDescription("Config")]
        CONFIG,
        [EnumDescription("Status")]
        STATUS,
        [EnumDescription("Memory Map")]
        MEMORY_MAP
    }

    /// <summary>
    /// NONE_SELECTED is zero and so the default; the other values are 1, 2, 8, 16, 24 and 32, not a
    /// contiguous range.
    /// </summary>
    public enum OzProtocolTypes
    {
        [EnumDescription("No protocol selected.")]
        NONE_SELECTED = 0,

        [EnumDescription("Lorrario CAN")]
        OZ_CAN = 1,

        [EnumDescription("OzCan AFE Profile")]
        OZ_CAN_AFE = 2,

        [EnumDescription("EVSAVIK CAN")]
        EVSAVIK = 8,

        [EnumDescription("BEACON CAN")]
        BEACON = 16,

        [EnumDescription("Syririo CAN")]
        SYRIRIO = 24,

        [EnumDescription("TELNEVIK MODBUS")]
        TELNEVIK = 32
    }

    /// <summary>
    /// Each value equals its bit rate, so casting to int gives it directly, e.g. BAUD_9600 yields
    /// 9600; with no zero member, a default value matches no name.
    /// </summary>
    public enum OzSerBaudRates
    {
        [EnumDescription("1 Kbps")]
        BAUD_1200 = 1200,
        [EnumDescription("9.6 Kbps")]
        BAUD_9600 = 9600,
        [EnumDescription("19.2 Kbps")]
        BAUD_19200 = 19200,
        [EnumDescription("57.6 Kbps")]
        BAUD_57600 = 57600,
        [EnumDescription("115.2 Kbps")]
        BAUD_115200 = 115200
    }
}
