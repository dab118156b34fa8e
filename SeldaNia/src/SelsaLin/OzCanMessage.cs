/*
 * Holds one CAN message definition (name, DLC, identifier format, header fields and a list of
 * bit-field parameters) and converts it to and from XML, a 29-bit identifier and a data payload.
 * Definitions come from a constructor or LoadXml, and SaveXml writes them back out. The static
 * EncodeId and DecodeId pack and unpack the header, and GetMessageType maps IdType to and from
 * OzProtocolMessageTypes. GetData turns received bytes plus one parameter definition into a fault,
 * monitor or config OzParameter, and PutData turns a command or config OzParameter into a 64-bit
 * payload word. The header is a struct held by value, so the field properties edit myId in place,
 * while MessageId hands out copies.
 */
using System;
using System.Xml; //XmlNode
using System.Collections.Generic; //List
using System.Linq; //Contains
using OzCanDriverLib;
using OzParameterLib;

namespace SelsaLin
{
    public partial class OzCanMessage
    {
        private List<OzCanParameter> myParms;
        /// <summary>
        /// A struct, so the MessageId getter returns a copy; edits to that copy do not reach this
        /// message until it is assigned back.
        /// </summary>
        private IdHeader myId;
        private int myByteCount;
        private OzCanIdFormat myFormat;
        private string myName;

        public OzCanMessage()
        {
            myName = null;
            myParms = new List<OzCanParameter>();
            myId = new IdHeader();
            myByteCount = 0;
            // Extended format is needed for the 29-bit identifiers that EncodeId builds.
            myFormat = OzCanIdFormat.EXT;
        }

        /// <summary>
        /// Priority, message type and msgId keep their zero defaults: HIGH, CMD and 0.
        /// </summary>
        public OzCanMessage(uint destGroup, uint destModule, uint sourceGroup, uint sourceModule)
            : this()
        {
            DestGroup = destGroup;
            DestModule = destModule;
            SourceGroup = sourceGroup;
            SourceModule = sourceModule;
        }

        public OzCanMessage(IdHeader id)
            : this()
        {
            myId = id;
        }

        /// <summary>
        /// Elements missing from the XML keep the defaults set by the chained constructor.
        /// </summary>
        public OzCanMessage(System.Xml.XmlNode xmlMsg)
            : this()
        {
            LoadXml(xmlMsg);
        }

        //Getter/Setter -----------------------------------------------	
        public string Name
        {
            get { return myName; }
            set { myName = value; }
        }

        public int DLCLength
        {
            get { return myByteCount; }
            set { myByteCount = value; }
        }

        public OzCanIdFormat Format
        {
            get { return myFormat; }
            set { myFormat = value; }
        }

        public IdPriority Priority
        {
            get { return myId.priority; }
            set { myId.priority = value; }
        }

        public uint DestGroup
        {
            get { return myId.destGroupId; }
            set { myId.destGroupId = value; }
        }

        public uint DestModule
        {
            get { return myId.destModuleId; }
            set { myId.destModuleId = value; }
        }

        /// <summary>
        /// A 9-bit address with the group in bits 5-8 and the module in bits 0-4. For example,
        /// group 3 and module 7 give 3&lt;&lt;5 + 7 = 103. The getter adds without masking, so it
        /// assumes the module is below 32.
        /// </summary>
        public uint DestinationId
        {
            get
            {
                uint id = myId.destModuleId;
                id += myId.destGroupId << 5;
                return id;
            }
            set
            {
                uint dstId = value;

                // The setter masks both parts, so bits above 8 are dropped. For example, 103 gives
                // module 7 and group 3, and 0x200 gives group 0 and module 0.
                myId.destModuleId = dstId & 0x1F;
                myId.destGroupId = (dstId >> 5) & 0xF;
            }
        }

        public uint SourceGroup
        {
            get { return myId.sourceGroupId; }
            set { myId.sourceGroupId = value; }
        }

        public uint SourceModule
        {
            get { return myId.sourceModuleId; }
            set { myId.sourceModuleId = value; }
        }

        /// <summary>
        /// Same 9-bit group/module layout as DestinationId.
        /// </summary>
        public uint SourceId
        {
            get
            {
                uint id = myId.sourceModuleId;
                id += myId.sourceGroupId << 5;
                return id;
            }
            set
            {
                uint srcId = value;

                myId.sourceModuleId = srcId & 0x1F;
                myId.sourceGroupId = (srcId >> 5) & 0xF;
            }
        }

        public IdType MessageType
        {
            get { return myId.msgType; }
            set { myId.msgType = value; }
        }

        public uint TypeId
        {
            get { return myId.msgId; }
            set { myId.msgId = value; }
        }

        /// <summary>
        /// The setter replaces the list, and LoadXmlParms appends to whichever list is current.
        /// </summary>
        public List<OzCanParameter> Parameters
        {
            get { return myParms; }
            set { myParms = value; }
        }

        public IdHeader MessageId
        {
            get { return myId; }
            set { myId = value; }
        }

        /// <summary>
        /// Decode the information from the CAN message ID
        /// </summary>
        static public IdHeader DecodeId(uint msgId)
        {
            // Each field is shifted down and masked to its width, and bits above 28 are ignored.
            // Type values 4-7 come back as unnamed IdType values, which GetMessageType maps to
            // STATUS.
            IdHeader header = new IdHeader();

            header.msgId = msgId & 0x7F;
            header.sourceModuleId = (msgId >> 7) & 0x1F;
            header.sourceGroupId = (msgId >> 12) & 0xF;
            header.msgType = (IdType)((msgId >> 16) & 0x7);
            header.destModuleId = (msgId >> 19) & 0x1F;
            header.destGroupId = (msgId >> 24) & 0xF;
            header.priority = (IdPriority)((msgId >> 28) & 0x1);

            return header;

        }

        /// <summary>
        /// Convert the message ID into a 29-bit CAN ID
        /// </summary>
        static public uint EncodeId(IdHeader msgId)
        {
            // Example: priority NORMAL, destination group 2, destination module 3, type MEMORY,
            // source group 1, source module 4 and msgId 5 encode to 0x12191205. DecodeId turns
            // that value back into the same header.
            uint id = 0;
            id = msgId.msgId;

            id |= msgId.sourceModuleId << 7;
            id |= msgId.sourceGroupId << 12;
            id |= (uint)msgId.msgType << 16;
            id |= msgId.destModuleId << 19;
            id |= msgId.destGroupId << 24;
            id |= (uint)msgId.priority << 28;

            return id;
        }

        static public OzProtocolMessageTypes GetMessageType(IdType type, uint msgId)
        {
            OzProtocolMessageTypes ret = OzProtocolMessageTypes.STATUS;

            // STATUS and any unnamed IdType value both end up as STATUS. The msgId argument does
            // not affect the result.
            switch (type)
            {
                case IdType.CONFIG:
                    ret = OzProtocolMessageTypes.CONFIG;
                    break;
                case IdType.CMD:
                    ret = OzProtocolMessageTypes.COMMAND;
                    break;
                case IdType.MEMORY:
                    ret = OzProtocolMessageTypes.MEMORY_MAP;
                    break;
                default:
                    ret = OzProtocolMessageTypes.STATUS;
                    break;
            }

            return ret;
        }

        static public IdType GetMessageType(OzProtocolMessageTypes type)
        {
            IdType ret = IdType.STATUS;

            // Every protocol type other than CONFIG, MEMORY_MAP and COMMAND becomes IdType.STATUS.
            switch (type)
            {
                case OzProtocolMessageTypes.CONFIG:
                    ret = IdType.CONFIG;
                    break;
                case OzProtocolMessageTypes.MEMORY_MAP:
                    ret = IdType.MEMORY;
                    break;
                case OzProtocolMessageTypes.COMMAND:
                    ret = IdType.CMD;
                    break;
                default:
                    ret = IdType.STATUS;
                    break;
            }
            return ret;
        }

        //-----------------------------------------------------------------------------
        static public OzParameter GetData(OzCanParameter pDef, byte[] msgData, OzParameter protParm)
        {
            OzParameter ret;
            ulong data = 0;
            ulong msgd = 0;

            // Rejects fields that run past the supplied bytes. For example, 8 bytes allow startbit
            // + length up to 64.
            if ((pDef.startbit + pDef.length) > (msgData.Length * 8))
            {
                return null;
            }

            // Joins the bytes little-endian into one 64-bit word, with byte 0 lowest.
            for (int i = 0; i < msgData.Length; i++)
            {
                msgd += (ulong)msgData[i] << (i * 8);
            }

            msgd >>= pDef.startbit;

            // Keeps only the low length bits of the shifted word. For example, startbit 12 and
            // length 4 on bytes {0x00, 0xA0} give 0xA000 >> 12 = 10.
            for (int i = 0; i < pDef.length; i++)
            {
                data += (msgd & ((ulong)1 << i));
            }

            // Faults are the 0x1xx codes. A set bit means cleared for fields starting below bit 32
            // that are not strings, and active otherwise.
            if ((pDef.type & OzParameterTypes.FAULT) == OzParameterTypes.FAULT && (pDef.type < OzParameterTypes.MEAS))
            {
                OzParamFault fprm = new OzParamFault(protParm.PID);

                fprm.Type = pDef.type;

                // Only a raw value of exactly 1 counts as a set bit. Any other value, including 2
                // or 3 from a wider field, gives FAULT_INACTIVE.
                if (data == 1)
                {
                    if ((pDef.startbit < 32) && (pDef.dataType != OzDataTypes.STR))
                    {
                        fprm.Status = OzParamFaultStatus.FAULT_CLEARED;
                    }
                    else
                    {
                        fprm.Status = OzParamFaultStatus.FAULT_ACTIVE;
                    }
                }
                else
                {
                    fprm.Status = OzParamFaultStatus.FAULT_INACTIVE;
                }

                ret = fprm;
            }
            else if ((pDef.type >= OzParameterTypes.STATE) && (pDef.type < OzParameterTypes.CMD))
            {
                // Monitor values cover the other codes below the commands: the states (0x0xx) and
                // the measurements (0x2xx).
                OzParamMonitor mprm = new OzParamMonitor(protParm.PID);

                mprm.Type = pDef.type;

                // Sign-extends from the field's top bit. For example, length 8 and raw 0xFE set
                // bits 8-63, so (long)data is -2.
                if ((pDef.dataType == OzDataTypes.S) || (pDef.dataType == OzDataTypes.SI) || (pDef.dataType == OzDataTypes.SL))
                {
                    //correct for negative numbers
                    ulong sign = 1UL << (pDef.length - 1);
                    if ((data & sign) == sign)
                    {
                        for (int j = pDef.length; j < 64; j++)
                        {
                            data += ((ulong)1 << j);
                        }
                    }
                }

                // The result is a float product formatted with the current culture. For example,
                // -2 with scaling 0.5 gives "-1".
                mprm.Value = ((long)data * pDef.scaling).ToString();

                // Enum matching uses the raw value before scaling, cast to int. The first match
                // wins, and with no match the numeric text stays.
                if (pDef.enums.Count > 0)
                {
                    foreach (OzCanParameter.MsgEnums tmp in pDef.enums)
                    {
                        if (tmp.value == (int)data)
                        {
                            mprm.Value = tmp.text;
                            break;
                        }
                    }
                }

                ret = mprm;
            }
            else if ((pDef.type == OzParameterTypes.MEM) || (pDef.type == OzParameterTypes.CFG))
            {
                int pid = msgData[0] | (msgData[1] << 8);
                OzParamConfig tprm = new OzParamConfig(pid);

                tprm.TargetValue = msgData[2] | (msgData[3] << 8) | (msgData[4] << 16) | (msgData[5] << 24);
                tprm.NewValue = tprm.TargetValue;
                tprm.Status = (OzConfigStatus)msgData[6];
                tprm.Type = pDef.type;
                ret = tprm;
            }
            else
            {
                // Types outside the fault, monitor and config ranges yield null, as does an
                // oversized field.
                return null;
            }


            return ret;
        }

        static public ulong PutData(OzCanParameter pDef, OzParameter parm)
        {
            ulong msgData = 0;

            // A failure, such as a wrong OzParameter subclass or unparsable text, throws to the
            // caller rather than sending 0. Types matching neither branch give 0.
            if ((pDef.type & OzParameterTypes.CMD) == OzParameterTypes.CMD)
            {
                msgData = PutData(pDef, (OzParamControl)parm);
            }
            else if (((pDef.type & OzParameterTypes.MEM) == OzParameterTypes.MEM) || ((pDef.type & OzParameterTypes.CFG) == OzParameterTypes.CFG))
            {
                msgData = PutData(pDef, (OzParamConfig)parm);
            }

            return msgData;
        }

        static private ulong PutData(OzCanParameter pDef, OzParamControl cmd)
        {
            ulong msgBits = 0;
            OzDataTypes dataType = pDef.dataType;

            // A decimal point in the text forces decimal handling for this value only; the shared
            // definition keeps its own dataType.
            if (cmd.Value.Contains('.'))
            {
                dataType = OzDataTypes.D;
            }

            // More than one entry in Values means a list selection, and this is checked before the
            // data type. An entry such as "On~5" sends 5; without '~' the selected index is sent.
            // For example, Values {"Off~0","On~5"} with SelectedIndex 1 gives 5.
            if (cmd.Values.Count > 1) //enum values, decimal
            {
                if (cmd.Values[cmd.SelectedIndex].Contains('~'))
                {
                    msgBits = UInt64.Parse(cmd.Values[cmd.SelectedIndex].Split('~')[1]);
                }
                else
                {
                    msgBits = (ulong)cmd.SelectedIndex;
                }
            }
            else if ((dataType == OzDataTypes.SI) || (dataType == OzDataTypes.S) || (dataType == OzDataTypes.SL))
            {
                // A negative value becomes 64-bit two's complement, which the mask below trims to
                // the field. For example, -2 in 8 bits becomes 0xFE. Scaling is not applied to
                // integer types, and values outside Int32 throw OverflowException.
                msgBits = (ulong)Int32.Parse(cmd.Value);
            }
            else if ((dataType == OzDataTypes.U) || (dataType == OzDataTypes.I) || (dataType == OzDataTypes.L))
            {
                // Int64 so that unsigned 32-bit values at or above 2^31 fit.
                msgBits = (ulong)Int64.Parse(cmd.Value);
            }
            else if (dataType == OzDataTypes.D)
            {
                // This is the only path that applies scaling. For example, "2.5" with scaling 0.5
                // sends 5. Decimal.Parse uses the current culture, and a zero scaling throws
                // DivideByZeroException.
                decimal data;

                data = Decimal.Parse(cmd.Value);
                data /= (decimal)pDef.scaling;
                
                if (data < 0)
                {
                    // Decimal-to-ulong cast throws on negatives, so these go through Int64. A
                    // non-integral negative quotient is truncated toward zero, as positive ones
                    // are.
                    msgBits = (ulong)(long)data;
                }
                else
                {
                    // The decimal-to-ulong cast truncates, so 2.7 sends 2.
                    msgBits = (ulong)data;
                }
            }

            // Builds a mask of length low bits. Length 64 gives all ones, and length 0 gives 0.
            // Data types matching no branch above reach this point with msgBits still 0.
            ulong tmp = 0;
            for (int i = 0; i < pDef.length; i++)
            {
                tmp |= ((ulong)1 << i);
            }
            msgBits &= tmp;
            // The value is cut to the field width, then moved to startbit; bits shifted past 63
            // are lost. For example, 0xFE with startbit 16 gives 0xFE0000.
            msgBits <<= pDef.startbit;

            return msgBits;
        }

        static private ulong PutData(OzCanParameter pDef, OzParamConfig cfg)
        {
            ulong msgData = 0;

            // CFG_RD/MEM_RD give PID in bits 0-15 and password from bit 16. CFG_WR/MEM_WR give
            // PID, new value from bit 16 and password from bit 48. CFG_RESET gives the password
            // alone.
            if ((pDef.type == OzParameterTypes.CFG_RD) || (pDef.type == OzParameterTypes.MEM_RD))
            {
                // The slots are ORed in without masking, so a PID or new value wider than 16 or 32
                // bits overlaps the next slot.
                msgData = (ulong)cfg.PID;
                msgData |= (ulong)cfg.Password << 16;
            }
            else if ((pDef.type == OzParameterTypes.CFG_WR) || (pDef.type == OzParameterTypes.MEM_WR))
            {
                msgData = (ulong)cfg.PID;
                msgData |= (ulong)cfg.NewValue_Int << 16;
                // Only the low 16 bits of the password survive the shift to bit 48.
                msgData |= ((ulong)cfg.Password << 48);
            }
            else if (pDef.type == OzParameterTypes.CFG_RESET)
            {
                msgData = (ulong)cfg.Password;
            }

            // Types other than the five handled above give 0.
            return (msgData);
        }

        //-----------------------------------------------------------------------------
        public void LoadXml(System.Xml.XmlNode xmlMsg)
        {
            // Unknown elements are ignored. A repeated scalar element keeps the last value, while
            // each PARAMETERS element appends more parameters. A parse failure throws and leaves
            // the message partly loaded.
            if (xmlMsg != null)
            {
                foreach (XmlNode node in xmlMsg.ChildNodes)
                {
                    if (node.LocalName == "NAME")
                    {
                        myName = node.InnerText;
                    }
                    else if (node.LocalName == "DLC")
                    {
                        myByteCount = int.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "FORMAT")
                    {
                        myFormat = (OzCanIdFormat)int.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "ID")
                    {
                        // Fields go through the properties unchecked, so values wider than the
                        // header widths reach EncodeId unmasked.
                        LoadXmlId(node.ChildNodes);
                    }
                    else if (node.LocalName == "PARAMETERS")
                    {
                        LoadXmlParms(node.ChildNodes);
                    }
                }
            }
        }

        private void LoadXmlId(System.Xml.XmlNodeList xmlId)
        {
            if (xmlId != null)
            {
                foreach (XmlNode node in xmlId)
                {
                    if (node.LocalName == "PRIORITY")
                    {
                        Priority = (IdPriority)int.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "DST_GRP")
                    {
                        DestGroup = uint.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "DST_MOD")
                    {
                        DestModule = uint.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "TYPE")
                    {
                        MessageType = (IdType)uint.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "SRC_GRP")
                    {
                        SourceGroup = uint.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "SRC_MOD")
                    {
                        SourceModule = uint.Parse(node.InnerText);
                    }
                    else if (node.LocalName == "TYPE_ID")
                    {
                        TypeId = uint.Parse(node.InnerText);
                    }
                }
            }
        }

        private void LoadXmlParms(System.Xml.XmlNodeList xmlParms)
        {
            if (xmlParms != null)
            {
                foreach (XmlNode node in xmlParms)
                {
                    if (node.LocalName == "PARAMETER")
                    {
                        // Each PARAMETER starts from the constructor defaults (scaling 1, empty
                        // enums), which stay for any element that is absent.
                        OzCanParameter parm = new OzCanParameter();
                        foreach (XmlNode inNode in node.ChildNodes)
                        {
                            if (inNode.LocalName == "NAME")
                            {
                                parm.name = inNode.InnerText;
                            }
                            else if (inNode.LocalName == "TYPE")
                            {
                                parm.type = (OzParameterTypes)uint.Parse(inNode.InnerText);
                            }
                            else if (inNode.LocalName == "START_BIT")
                            {
                                parm.startbit = int.Parse(inNode.InnerText);
                            }
                            else if (inNode.LocalName == "LENGTH")
                            {
                                parm.length = int.Parse(inNode.InnerText);
                            }
                            else if (inNode.LocalName == "DATA_TYPE")
                            {
                                parm.dataType = (OzDataTypes)uint.Parse(inNode.InnerText);
                            }
                            else if (inNode.LocalName == "SCALING")
                            {
                                // Both this and the SaveXml writer use the current culture, so a
                                // file saved under one decimal separator may not parse under
                                // another.
                                parm.scaling = float.Parse(inNode.InnerText);
                            }
                            else if (inNode.LocalName == "ENUMS")
                            {
                                // One struct is reused for all entries: value is reset to -1 each
                                // time, but text is not, so an entry without TEXT carries the
                                // previous entry's text.
                                OzCanParameter.MsgEnums msgEnum = new OzCanParameter.MsgEnums();
                                foreach (XmlNode xnode in inNode.ChildNodes)
                                {
                                    msgEnum.value = -1;
                                    foreach (XmlNode xxnode in xnode.ChildNodes)
                                    {
                                        if (xxnode.LocalName == "VALUE")
                                        {
                                            msgEnum.value = int.Parse(xxnode.InnerText);
                                        }
                                        else if (xxnode.LocalName == "TEXT")
                                        {
                                            msgEnum.text = xxnode.InnerText;
                                        }
                                    }
                                    // Entries with no VALUE, or a VALUE of -1, are skipped. Add
                                    // stores a copy of the struct, so reusing it does not alter
                                    // stored entries.
                                    if (msgEnum.value != -1) parm.enums.Add(msgEnum);
                                }
                            }

                        }
                        Parameters.Add(parm);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the element names that LoadXml reads, with enums as their numbers. No ENUMS
        /// element is written, so enum lists loaded from XML do not appear in the saved output.
        /// </summary>
        public void SaveXml(ref XmlTextWriter writer)
        {

            if (writer != null)
            {
                {
                    writer.WriteStartElement("MESSAGE");
                    writer.WriteElementString("NAME", Name);
                }
                writer.WriteElementString("DLC", DLCLength.ToString());
                writer.WriteElementString("FORMAT", ((uint)Format).ToString());

                {
                    writer.WriteStartElement("ID");

                    writer.WriteElementString("PRIORITY", ((uint)Priority).ToString());
                    writer.WriteElementString("DST_GRP", DestGroup.ToString());
                    writer.WriteElementString("DST_MOD", DestModule.ToString());
                    writer.WriteElementString("TYPE", ((uint)MessageType).ToString());
                    writer.WriteElementString("SRC_GRP", SourceGroup.ToString());
                    writer.WriteElementString("SRC_MOD", SourceModule.ToString());
                    writer.WriteElementString("TYPE_ID", TypeId.ToString());

                    writer.WriteEndElement();
                }

                {
                    writer.WriteStartElement("PARAMETERS");

                    foreach (OzCanParameter parm in Parameters)
                    {
                        writer.WriteStartElement("PARAMETER");


                        writer.WriteElementString("NAME", parm.name);
                        writer.WriteElementString("TYPE", ((uint)parm.type).ToString());
                        writer.WriteElementString("START_BIT", parm.startbit.ToString());
                        writer.WriteElementString("LENGTH", parm.length.ToString());
                        writer.WriteElementString("DATA_TYPE", ((uint)parm.dataType).ToString());
                        writer.WriteElementString("SCALING", parm.scaling.ToString());

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                // Closes MESSAGE. The ID, PARAMETER and PARAMETERS elements are each closed above,
                // so start and end calls stay paired.
                writer.WriteEndElement();
            }
        }

    }
}
