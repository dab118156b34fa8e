/*
 * Enumerations for a link's connection state and the kind of communication hardware, each member
 * tagged with EnumDescription display text.
 */
using System.Windows.Forms;

using OzCanDriverLib;
using EnumExtensions;

namespace SelsaLin
{
    /// <summary>
    /// Members have no explicit values, so DISCONNECTED is zero and is the default.
    /// </summary>
    public enum OzCommmsStatus
    {
        [EnumDescription("Disconnected")]
        DISCONNECTED,
        [EnumDescription("Connecting...")]
        CONNECTING,
        [EnumDescription("Connected")]
        CONNECTED,
        [EnumDescription("Error")]
        ERROR
    }

    /// <summary>
    /// Zero means no device, so an unset value reads as NONE_AVAILABLE.
    /// </summary>
    public enum OzCommTypes
    {
        [EnumDescription("No available devices")]
        NONE_AVAILABLE = 0,
        [EnumDescription("Vector CAN Pod")]
        VECTOR_CAN = 1,
        [EnumDescription("Softing CAN Pod")]
        SOFTING_CAN = 2,
        [EnumDescription("Peak CAN Pod")]
        PEAK_CAN = 3,

        [EnumDescription("PC Serial Port")]
        SERIAL_PORT = 16
    }
}
