/*
 * Declares the nested types that describe one OzCanMessage: enums naming the values of the
 * identifier fields, the IdHeader struct that EncodeId and DecodeId pack into and unpack from a
 * 29-bit identifier, and OzCanParameter, which places one value in the data bytes by start bit and
 * bit length. LoadXmlParms fills OzCanParameter instances from XML, and GetData and PutData read
 * them to pull field bits out of received bytes or build them for sending.
 */
using System;
using System.Collections.Generic; //List
using System.Xml; //XmlNode
using EnumExtensions;
using OzParameterLib;
using OzCanDriverLib;

namespace SelsaLin
{
    public partial class OzCanMessage
    {
        public enum MemMapMessageIds
        {
            [EnumDescription("Memory Map Read")]
            READ = 0,
            [EnumDescription("Memory Map Write")]
            WRITE = 1,
            [EnumDescription("Memory Map Read Response")]
            READ_RESPONSE = 2,
            [EnumDescription("Memory Map Write Response")]
            WRITE_RESPONSE = 3,
        };

        public enum ConfigMessageIds
        {
            [EnumDescription("Config Read")]
            READ = 0,
            [EnumDescription("Config Write")]
            WRITE = 1,
            [EnumDescription("Config Read Response")]
            READ_RESPONSE = 2,
            [EnumDescription("Config Write Response")]
            WRITE_RESPONSE = 3,
            [EnumDescription("Config Reset")]
            RESET = 4,
            [EnumDescription("Config Reload")]
            RELOAD = 5,
        };

        /// <summary>
        /// HIGH is 0 because priority is bit 28, the top bit of the 29-bit identifier, and on CAN
        /// the lower identifier wins arbitration.
        /// </summary>
        public enum IdPriority
        {
            [EnumDescription("High Priority")]
            HIGH = 0,
            [EnumDescription("Low Priority")]
            NORMAL = 1,
        };

        public enum IdType
        {
            [EnumDescription("Command Message")]
            CMD = 0,
            [EnumDescription("Memory Access Message")]
            MEMORY = 1,
            [EnumDescription("Status Message")]
            STATUS = 2,
            [EnumDescription("Config / Admin Message")]
            CONFIG = 3,
        };

        /// <summary>
        /// Field widths come from EncodeId and DecodeId: msgId 7 bits at bit 0, source module 5 at
        /// 7, source group 4 at 12, type 3 at 16, destination module 5 at 19, destination group 4
        /// at 24, priority 1 at 28. EncodeId ORs the fields in without masking, so values must fit
        /// these widths or they spill into the neighbouring field.
        /// </summary>
        public struct IdHeader
        {
            public IdPriority priority;
            public uint destGroupId;
            public uint destModuleId;
            public IdType msgType;
            public uint sourceGroupId;
            public uint sourceModuleId;
            public uint msgId;
        };

        //----------------------------------------------------------------------	
        public class OzCanParameter
        {
            public string name;
            public OzParameterTypes type;
            /// <summary>
            /// Bit 0 is the lowest bit of data byte 0, since GetData joins the bytes little-endian.
            /// </summary>
            public int startbit;
            public int length;
            public OzDataTypes dataType;
            /// <summary>
            /// GetData multiplies the raw integer by this, and PutData divides decimal text by it.
            /// Zero makes that division throw.
            /// </summary>
            public float scaling;

            public struct MsgEnums
            {
                public int value;
                public string text;
            }
            /// <summary>
            /// Maps raw field values to display text. GetData uses the text of the first entry
            /// whose value equals the raw value.
            /// </summary>
            public List<MsgEnums> enums;

            public OzCanParameter()
            {
                scaling = 1;
                enums = new List<MsgEnums>();
            }
        }
    }
}
