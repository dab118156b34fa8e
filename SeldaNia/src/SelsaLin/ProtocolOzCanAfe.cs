/*
 * Translates between the program's parameter objects and CAN frames exchanged with an active front
 * end unit. Incoming frames become monitor, fault and config entries, and outgoing command, config
 * and memory map requests become frames. Init must run first: it splits the source and target ids
 * into the group and module numbers that ProcessMessage filters on and that every Build method
 * writes into the id header, and it loads the parameter catalogue. ProcessMessage accepts a frame
 * only from the target and only when it is addressed to this unit or to a broadcast. UnpackData
 * then routes it by message type and low id bits to one Unpack method, which fills matching
 * catalogue entries and appends them to msg.Parameters. BuildMessage validates the message and
 * picks BuildCommand, BuildConfig or BuildMemoryMap by id type; multi-byte fields are
 * little-endian on both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelsaLin
{
    using EnumExtensions;
    using OzCanDriverLib;
    using OzErrorsLib;
    using OzParameterLib;

    /// <summary>
    /// The four group and module fields stay zero until Init runs. Before that, ProcessMessage only
    /// accepts frames whose source is group 0, module 0, and the Build methods address frames to
    /// group 0, module 0 from group 0, module 0.
    /// </summary>
    class ProtocolOzCanAfe : CommsProtocol
    {
        #region Msg Ids

        /// <summary>
        /// Short command ids. PackData writes one into the raw frame's id, and BuildCommand moves
        /// it into header.msgId before encoding the full id. CURR_SET carries both the real and the
        /// reactive current setpoint in the same frame, in different bytes.
        /// </summary>
        private enum CmdMessageIds
        {
            [EnumDescription("On/Off Command")]
            ON_OFF   = 0,
            [EnumDescription("Mode Command")]
            MODE     = 1,
            [EnumDescription("Voltage Setpoint Command")]
            VOLT_SET = 2,
            [EnumDescription("Current Setpoint Command")]
            CURR_SET = 3,
            [EnumDescription("Fault Reset Command")]
            FAULT_RES  = 5
        }

        /// <summary>
        /// Status frame ids, compared by UnpackData with the low 7 bits of the received CAN id.
        /// Only DC_LINK through ALARMS have an unpack case. An ILLEGAL frame, or any other value,
        /// still passes ProcessMessage and returns true, but adds no parameters.
        /// </summary>
        private enum StatusMessageIds
        {
            [EnumDescription("DC Link Status")]
            DC_LINK = 0,
            [EnumDescription("Grid Voltage Status")]
            GRID_V  = 1,
            [EnumDescription("Grid Current Status")]
            GRID_I  = 2,
            [EnumDescription("Grid Status")]
            GRID    = 3,
            [EnumDescription("System Status")]
            SYSTEM  = 4,
            [EnumDescription("Alarms Status")]
            ALARMS  = 5,
            [EnumDescription("Illegal Message")]
            ILLEGAL = 6
        }

        #endregion
        #region Status - Alarm Bits

        /// <summary>
        /// Bit positions in the 32-bit faults word that UnpackAlarmStatus builds from data bytes 0
        /// to 3, low byte first; bit n is tested with the mask 1 &lt;&lt; n. For example, data[0] =
        /// 0x05 with the other three bytes zero sets bits 0 and 2, INVA_HW_OVR_TEMP and
        /// PRECHARGE_TIMEOUT.
        /// </summary>
        private enum FaultBits
        {
            [EnumDescription("Inverter A Hardware Over Temp")]
            INVA_HW_OVR_TEMP     = 0,
            [EnumDescription("Inverter A Hardware Error")]
            INVA_IGBT            = 1,
            [EnumDescription("Pre-Charge Timeout")]
            PRECHARGE_TIMEOUT    = 2,
            [EnumDescription("Pre-Charge Contactor")]
            PRECHARGE_CONTACT    = 3,
            [EnumDescription("Grid Contactor")]
            GRID_CONTACT         = 4,
            [EnumDescription("Relay Driver")]
            RELAY_DRIVER         = 5,
            [EnumDescription("SW Inverter A Over Temperature")]
            INVA_SW_OVR_TEMP     = 6,
            [EnumDescription("SW DC Link Over Voltage")]
            SW_OVR_VOLT          = 7,
            [EnumDescription("Grid Line Status")]
            GRID_STATUS          = 8,
            [EnumDescription("Communications Timeout")]
            COMM_TIMEOUT         = 9,
            [EnumDescription("Configuration Memory Fault")]
            CONFIG_MEMORY        = 10,
            [EnumDescription("SW Inverter A Phase A Over Current")]
            INVA_PH_A_SW_OC      = 11,
            [EnumDescription("SW Inverter A Phase B Over Current")]
            INVA_PH_B_SW_OC      = 12,
            [EnumDescription("SW Inverter A Phase C Over Current")]
            INVA_PH_C_SW_OC      = 13,
            [EnumDescription("Inverter B Hardware Over Temp")]
            INVB_HW_OVR_TEMP     = 14,
            [EnumDescription("Inverter B Hardware Error")]
            INVB_IGBT            = 15,
            [EnumDescription("SW Inverter B Over Temperature")]
            INVB_SW_OVR_TEMP     = 16,
            [EnumDescription("SW Inverter B Phase A Over Current")]
            INVB_PH_A_SW_OC      = 17,
            [EnumDescription("SW Inverter B Phase B Over Current")]
            INVB_PH_B_SW_OC      = 18,
            [EnumDescription("SW Inverter B Phase C Over Current")]
            INVB_PH_C_SW_OC      = 19
        }

        /// <summary>
        /// Bit positions in the 32-bit warnings word that UnpackAlarmStatus builds from data bytes
        /// 4 to 7, low byte first. For example, data[5] = 0x04 with the rest zero gives 0x00000400,
        /// which is bit 10, DC_HIGH_V.
        /// </summary>
        private enum WarningBits
        {
            [EnumDescription("24V Supply Over Tolerance")]
            OVR_24V        = 0,
            [EnumDescription("24V Supply Under Tolerance")]
            UDR_24V        = 1,
            [EnumDescription("15V Supply Over Tolerance")]
            OVR_15V        = 2,
            [EnumDescription("15V Supply Under Tolerance")]
            UDR_15V        = 3,
            [EnumDescription("5V Supply Over Tolerance")]
            OVR_5V         = 4,
            [EnumDescription("5V Supply Under Tolerance")]
            UDR_5V         = 5,
            [EnumDescription("3.3V Supply Over Tolerance")]
            OVR_3p3V       = 6,
            [EnumDescription("3.3V Supply Under Tolerance")]
            UDR_3p3V       = 7,
            [EnumDescription("-5V Supply Over Tolerance")]
            OVR_n5V        = 8,
            [EnumDescription("-5V Supply Under Tolerance")]
            UDR_n5V        = 9,
            [EnumDescription("DC Link High Voltage")]
            DC_HIGH_V      = 10,
            [EnumDescription("Inverter A High Temperature")]
            INVA_HIGH_TEMP = 11,
            [EnumDescription("PLL not Locked")]
            PLL_NOT_LOCKED = 12,
            [EnumDescription("Grid Voltage Out of Tolerance")]
            GRID_V_OOT     = 13,
            [EnumDescription("Grid Frequency Out of Tolerance")]
            GRID_F_OOT     = 14,
            [EnumDescription("Inverter A Phase A Over Current")]
            INVA_PH_A_SW_OC = 15,
            [EnumDescription("Inverter A Phase B Over Current")]
            INVA_PH_B_SW_OC = 16,
            [EnumDescription("Inverter A Phase C Over Current")]
            INVA_PH_C_SW_OC = 17,            
            [EnumDescription("Inverter B High Temperature")]
             INVB_HIGH_TEMP = 18,
            [EnumDescription("Inverter B Phase A Over Current")]
            INVB_PH_A_SW_OC = 19,
            [EnumDescription("Inverter B Phase B Over Current")]
            INVB_PH_B_SW_OC = 20,
            [EnumDescription("Inverter B Phase C Over Current")]
            INVB_PH_C_SW_OC = 21            
        }

        #endregion
        #region States

        /// <summary>
        /// Values of byte 2 of the system status frame. UnpackSystemStatus casts that byte straight
        /// to this enum and passes it through ToDescription to get the text it stores.
        /// </summary>
        private enum SystemState
        {
            [EnumDescription("Init")]
            INIT = 0,
            [EnumDescription("Precharge")]
            PRECHARGE = 1,
            [EnumDescription("Charge")]
            CHARGE    = 2,
            [EnumDescription("Idle")]
            IDLE      = 3,
            [EnumDescription("On")]
            RUN       = 4,
            [EnumDescription("Fault")]
            FAULT     = 5,
            [EnumDescription("Unknown")]
            UNKNOWN   = 6
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// Own group number, bits 5 to 8 of the source id, range 0 to 15. ProcessMessage compares
        /// it with the destination group of received frames, and every Build method writes it as
        /// the source group.
        /// </summary>
        private uint myGroupId;
        /// <summary>
        /// Own module number, the low 5 bits of the source id, range 0 to 31. It is used the same
        /// way as the group, for the module part of the header.
        /// </summary>
        private uint myGroupModule;
        /// <summary>
        /// Peer group number, bits 5 to 8 of the target id. Received frames must carry it as their
        /// source group, and built frames use it as their destination group.
        /// </summary>
        private uint targetGroupId;
        /// <summary>
        /// Peer module number, the low 5 bits of the target id. It is checked against the source
        /// module of received frames and written as the destination module of built ones.
        /// </summary>
        private uint targetModuleId;

        #endregion

        /// <summary>
        /// Registers this class as the AFE protocol, lists the two CAN bus types it runs on and
        /// starts with an empty parameter list. Group and module numbers are only set later, by
        /// Init.
        /// </summary>
        public ProtocolOzCanAfe() : base()
        {
            myProtocol = OzProtocolTypes.OZ_CAN_AFE;
            myBusTypes = new OzCommTypes[2];
            myBusTypes[0] = OzCommTypes.SOFTING_CAN;
            myBusTypes[1] = OzCommTypes.VECTOR_CAN;
            myParameters = new List<OzParameter>();
        }

        /// <summary>
        /// Splits each id into a 4-bit group (bits 5 to 8) and a 5-bit module (bits 0 to 4), so any
        /// bits above bit 8 are dropped. For example, sourceId 67 (0x43) gives group 67 &gt;&gt; 5
        /// = 2 and module 67 &amp; 0x1F = 3. The catalogue is replaced, not merged, and a null list
        /// leaves it empty. The method always returns new Errors() built with no arguments, the
        /// same starting value BuildMessage uses before any check fails.
        /// </summary>
        public override Errors Init(int sourceId, int targetId, List<OzParameter> parameters)
        {
            mySourceId = sourceId;
            myGroupId = (uint)(sourceId >> 5) & 0x000F;
            myGroupModule = (uint)sourceId & 0x001F;
            myTargetId = targetId;
            targetGroupId = (uint)(targetId >> 5) & 0x000F;
            targetModuleId = (uint)targetId & 0x001F;
            // Clearing first means a repeated Init drops the entries loaded by an earlier call, so
            // the Unpack methods only match the latest catalogue.
            Parameters.Clear();
            if (parameters != null)
            {
                Parameters.AddRange(parameters);
            }
            return new Errors();
        }

        /// <summary>
        /// Accepts a frame only if its source group and module equal the target's, and its
        /// destination group and module are each either 0 or this unit's own number. It then sets
        /// the message type, unpacks the data and stamps the routing ids, and returns true; any
        /// failed check returns false. Example: with target 2/3 and own group 1, module 4, a frame
        /// from 2/3 to 0/4 passes, and one from 2/3 to 1/5 is rejected.
        /// </summary>
        public override bool ProcessMessage(ref OzProtocolMessage msg)
        {
            bool result = false;
            // msg.ProtocolMessage must hold a CanDriverMessage. A non-null object of another type
            // makes this cast throw InvalidCastException before any field of msg changes.
            CanDriverMessage rawMsg = (CanDriverMessage)msg.ProtocolMessage;

            // The decoded header supplies the source, destination, type and id fields used by
            // every check and by the message type lookup below.
            OzCanMessage.IdHeader header = OzCanMessage.DecodeId(rawMsg.id);
            // This is set before any filtering, so even a rejected frame leaves msg.ProtocolId set
            // to this protocol's Id.
            msg.ProtocolId = Id;
            // make sure the message comes from our target.
            if (header.sourceGroupId == targetGroupId && header.sourceModuleId == targetModuleId)
            {
                // check that the message is enabled for us to receive - we might have a broadcast enabled.
                if (header.destGroupId == 0 || header.destGroupId == myGroupId)
                {
                    // A destination module of 0 passes just as a destination group of 0 does
                    // above. A frame sent to group 0, module 0 is therefore accepted whatever this
                    // unit's own numbers are.
                    if (header.destModuleId == 0 || header.destModuleId == myGroupModule)
                    {
                        // The type must be set before UnpackData runs, because UnpackData picks
                        // its path from msg.MessageType.
                        msg.MessageType = OzCanMessage.GetMessageType(header.msgType, header.msgId);
                        UnpackData(ref msg, rawMsg);
                        // As in ProtocolOzCan, the frame came from the target to this unit, and
                        // every value it carried is tagged with the target's id for routing.
                        msg.SourceId = (uint)myTargetId;
                        msg.TargetId = (uint)mySourceId;
                        foreach (OzParameter parm in msg.Parameters)
                        {
                            parm.DestinationId = myTargetId;
                        }
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the message type set by ProcessMessage. CONFIG and MEMORY_MAP replies both
        /// go to UnpackPIDResponse, and STATUS frames are routed by status id. Any other type, or a
        /// status id without a case, leaves msg.Parameters unchanged.
        /// </summary>
        private void UnpackData(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            // Only the low 7 bits of the raw id select the status frame. For example, any id whose
            // low 7 bits equal 5 picks ALARMS, whatever the higher header bits hold.
            uint msgId = (rawMsg.id & 0x7F);
            if (msg.MessageType == OzProtocolMessageTypes.CONFIG || msg.MessageType == OzProtocolMessageTypes.MEMORY_MAP)
            {
                UnpackPIDResponse(ref msg, rawMsg);
            }
            else if (msg.MessageType == OzProtocolMessageTypes.STATUS)
            {
                switch ((StatusMessageIds)msgId)
                {
                    case StatusMessageIds.GRID:
                        UnpackGridStatus(ref msg, rawMsg);
                        break;
                    case StatusMessageIds.GRID_I:
                        UnpackGridIStatus(ref msg, rawMsg);
                        break;
                    case StatusMessageIds.GRID_V:
                        UnpackGridVStatus(ref msg, rawMsg);
                        break;
                    case StatusMessageIds.ALARMS:
                        UnpackAlarmStatus(ref msg, rawMsg);
                        break;
                    case StatusMessageIds.DC_LINK:
                        UnpackDCLinkStatus(ref msg, rawMsg);
                        break;
                    case StatusMessageIds.SYSTEM:
                        UnpackSystemStatus(ref msg, rawMsg);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads two unsigned 16-bit values, low byte first: the DC link voltage from bytes 0 and 1
        /// and its reference from bytes 2 and 3. They are written as unscaled decimal text into
        /// entries of type 0x202 and 0x211. For example, data[0] = 0x20 and data[1] = 0x03 give
        /// 0x0320, stored as "800".
        /// </summary>
        private void UnpackDCLinkStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            UInt32 dcLinkVolts  = (UInt32)rawMsg.data[1] << 8 | rawMsg.data[0];
            UInt32 dcRefVolts   = (UInt32)rawMsg.data[3] << 8 | rawMsg.data[2];

            // count only ends the scan early. Once two entries have been filled, the first later
            // entry of another type stops the loop. Matching entries are tested first, so a
            // catalogue holding several entries of the same type fills every one met before that
            // stop.
            int count = 0;
            foreach (OzParameter parm in this.Parameters)
            {
                if ((int)parm.Type == 0x202)
                {
                    // Entries of these types must be OzParamMonitor objects; an entry of another
                    // class makes this cast throw.
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = dcLinkVolts.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if ((int)parm.Type == 0x211)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = dcRefVolts.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (count >= 2)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Unpacks the system status frame. Byte 0 is the last fault number, bits 0 and 1 of byte 1
        /// are the grid and charge contactor flags, byte 2 is the SystemState and byte 3 is the
        /// regulator mode. Each matching catalogue entry gets the text for its field and is
        /// appended to msg.Parameters, using the same early-stop rule as the DC link scan, here
        /// after five matches.
        /// </summary>
        private void UnpackSystemStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            UInt32 lastFault  = rawMsg.data[0];
            // Example: data[1] = 0x02 gives grid = 0 and pwrStage = 1, so the grid contactor entry
            // reads "Open" and the charge contactor entry reads "Closed". Bits 2 to 7 of that byte
            // are ignored.
            UInt32 grid       = (uint)rawMsg.data[1] & 0x01;
            UInt32 pwrStage   = (uint)(rawMsg.data[1]>>1) & 0x01;
            // There is no range check here: a byte above 6 becomes an enum value with no named
            // member.
            SystemState state = (SystemState)rawMsg.data[2];
            UInt32 mode       = rawMsg.data[3];

            // Stops at the first non-matching entry after five matches, one for each field this
            // frame carries when each type appears once.
            int count = 0;
            foreach(OzParameter parm in this.Parameters)
            {
                if (parm.Type == OzParameterTypes.STATE)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = state.ToDescription();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (parm.Type == OzParameterTypes.STATE_CONTROL_LOOP)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    // Only a mode byte of 0 reads as the DC link regulator. Any other value, not
                    // just 1, reads as the current regulator.
                    if (mode == 0)
                    {
                        monitor.Value = "DC Link Regulator";
                    }
                    else
                    {
                        monitor.Value = "Current Regulator";
                    }
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (parm.Type == OzParameterTypes.STATE_AFE_CHARGE_CONTACT)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    if (pwrStage == 0)
                    {
                        monitor.Value = "Open";
                    }
                    else
                    {
                        monitor.Value = "Closed";
                    }
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (parm.Type == OzParameterTypes.STATE_AFE_GRID_CONTACT)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    if (grid == 0)
                    {
                        monitor.Value = "Open";
                    }
                    else
                    {
                        monitor.Value = "Closed";
                    }
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if ((int)parm.Type == 0x221)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    // The last fault is stored as its raw decimal byte value, 0 to 255, and is not
                    // decoded through FaultBits.
                    monitor.Value = lastFault.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (count >= 5)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Builds a faults word from bytes 0 to 3 and a warnings word from bytes 4 to 7, each low
        /// byte first, so all eight data bytes are read. It then gives each catalogue entry of a
        /// known fault type a status taken from one or two bits. Entries tied to both a warning bit
        /// and a fault bit test the fault bit only when the warning bit is clear, so WARNING wins
        /// when both are set.
        /// </summary>
        private void UnpackAlarmStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            // bit holds the single-bit mask for the current test and is reassigned before every
            // use.
            UInt32 faults, warnings, bit = 0;
            // Example: bytes 0 to 3 of 0x01, 0x00, 0x10, 0x00 give faults = 0x00100001, with bits
            // 0 and 20 set.
            faults = (UInt32)rawMsg.data[3] << 24 | (UInt32)rawMsg.data[2] << 16 | (UInt32)rawMsg.data[1] << 8 | rawMsg.data[0];
            warnings = (UInt32)rawMsg.data[7] << 24 | (UInt32)rawMsg.data[6] << 16 | (UInt32)rawMsg.data[5] << 8 | rawMsg.data[4];

            // The scan can only stop early after 30 matches, one for each of the 30 type branches
            // below when each type appears once, and only then at the next entry of another type.
            int count = 0;
            foreach(OzParameter parm in this.Parameters)
            {
                if ((int)parm.Type == 0x10E)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    // Each entry is reset to INACTIVE on every frame, so a bit that has cleared
                    // since the previous frame also clears the entry's shown status.
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    // (faults & bit) == bit is true only when this one bit is set. For example,
                    // faults = 0x00000001 marks this entry FAULTED, and faults = 0x00000002 leaves
                    // it INACTIVE.
                    bit = 0x00000001 << (int)FaultBits.INVA_HW_OVR_TEMP;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x10D)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.INVA_IGBT;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x10A)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.PRECHARGE_TIMEOUT;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x109)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.PRECHARGE_CONTACT;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x106)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.GRID_CONTACT;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x105)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.RELAY_DRIVER;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x104)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.INVA_SW_OVR_TEMP;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x103)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.SW_OVR_VOLT;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x143)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    // This entry can show either state. Warning bit UDR_3p3V (bit 7) takes
                    // priority, and fault bit CONFIG_MEMORY (bit 10) is tested only when that
                    // warning bit is clear.
                    bit = 0x00000001 << (int)WarningBits.UDR_3p3V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.CONFIG_MEMORY;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x121)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    // Example: warnings = 0x00000100 (bit 8) gives WARNING even if faults bit 12
                    // is set. With warnings = 0, faults = 0x00001000 gives FAULTED.
                    bit = 0x00000001 << (int)WarningBits.OVR_n5V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVA_PH_B_SW_OC;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x126)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.INVA_PH_C_SW_OC;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x127)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)FaultBits.INVB_HW_OVR_TEMP;
                    if ((faults & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.FAULTED;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x124)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    // Warning-only entries like this one never reach FAULTED: they end as either
                    // INACTIVE or WARNING.
                    bit = 0x00000001 << (int)WarningBits.OVR_15V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x123)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.UDR_15V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x125)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.OVR_5V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x115)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.UDR_5V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x151)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.UDR_n5V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x160)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.DC_HIGH_V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x141)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.OVR_3p3V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVA_PH_A_SW_OC;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x140)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.OVR_24V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x110)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.UDR_24V;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x116)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVA_HIGH_TEMP;
                    // This entry follows the same two-bit rule: warning bit 11 first, then fault
                    // bit 15 only if bit 11 is clear.
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVB_IGBT;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x117)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.PLL_NOT_LOCKED;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVB_SW_OVR_TEMP;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x118)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.GRID_V_OOT;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVB_PH_A_SW_OC;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A2)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVA_PH_B_SW_OC;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVB_PH_B_SW_OC;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A1)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.GRID_F_OOT;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A0)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVA_PH_A_SW_OC;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A6)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVA_PH_C_SW_OC;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        bit = 0x00000001 << (int)FaultBits.INVB_PH_C_SW_OC;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A7)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVB_HIGH_TEMP;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        // The fault bit here is given by number, bit 20 of the faults word, which
                        // no FaultBits member names.
                        bit = 0x00000001 << 20;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if ((int)parm.Type == 0x1A8)
                {
                    OzParamFault fault = (OzParamFault)parm;
                    fault.Status = OzParamFaultStatus.INACTIVE;
                    bit = 0x00000001 << (int)WarningBits.INVB_PH_A_SW_OC;
                    if ((warnings & bit) == bit)
                    {
                        fault.Status = OzParamFaultStatus.WARNING;
                    }
                    else
                    {
                        // The fault bit here is given by number, bit 21 of the faults word, again
                        // outside the FaultBits members.
                        bit = 0x00000001 << 21;
                        if ((faults & bit) == bit)
                        {
                            fault.Status = OzParamFaultStatus.FAULTED;
                        }
                    }
                    msg.Parameters.Add(fault);
                    count++;
                }
                else if (count >= 30)
                {
                    // This break is reached only after 30 entries have matched, at the next entry
                    // of a type not handled above.
                    break;
                }
            }
        }
        /// <summary>
        /// Reads three unsigned 16-bit phase values from bytes 0 and 1, 2 and 3, and 4 and 5, low
        /// byte first. They are written unscaled as decimal text into entries of type 0x212, 0x213
        /// and 0x214.
        /// </summary>
        private void UnpackGridIStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            // The values are read as unsigned, so raw bytes 0xFF, 0xFF show as "65535", not as -1.
            UInt32 phA = (uint)rawMsg.data[1] << 8 | rawMsg.data[0];
            UInt32 phB = (uint)rawMsg.data[3] << 8 | rawMsg.data[2];
            UInt32 phC = (uint)rawMsg.data[5] << 8 | rawMsg.data[4];

            // Stops at the first entry of another type after three matches, one per phase.
            int count = 0;
            foreach (OzParameter parm in this.Parameters)
            {
                if ((int)parm.Type == 0x212)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = phA.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if ((int)parm.Type == 0x213)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = phB.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if ((int)parm.Type == 0x214)
                {
                    OzParamMonitor monitor = (OzParamMonitor)parm;
                    monitor.Value = phC.ToString();
                    msg.Parameters.Add(monitor);
                    count++;
                }
                else if (count >= 3)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Same layout and handling as the grid current frame: three unsigned 16-bit values, low
        /// byte first, stored as decimal text in entries 0x203, 0x204 and 0x205.
        /// </summary>
        private void UnpackGridVStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            UInt32 phA = (uint)rawMsg.data[1] << 8 | rawMsg.data[0];
            UInt32 phB = (uint)rawMsg.data[3] << 8 | rawMsg.data[2];
            UInt32 phC = (uint)rawMsg.data[5] << 8 | rawMsg.data[4];
            // i plays the same role as count in the other scans, ending the loop after three
            // matches.
            int i = 0;
            foreach (OzParameter parm in this.Parameters)
            {
                if ((int)parm.Type == 0x203)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    Monitor.Value = phA.ToString();
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if ((int)parm.Type == 0x204)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    Monitor.Value = phB.ToString();
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if ((int)parm.Type == 0x205)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    Monitor.Value = phC.ToString();
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if (i >= 3)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Unpacks frequency, PLL lock, phase order and phase into entries 0x231, the PLL lock
        /// state, the AB phase lead state and 0x232. It stops after four matches at the next entry
        /// of another type.
        /// </summary>
        private void UnpackGridStatus(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            // Frequency is an unsigned 16-bit value, low byte first, stored unscaled. For example,
            // bytes 0x58, 0x02 give 600.
            UInt32 freq       = (uint)rawMsg.data[1] << 8 | rawMsg.data[0];
            UInt32 lock_state = (uint)rawMsg.data[2] & 0x01;
            // Example: data[2] = 0x03 gives lock_state 1 and phaseguard 1, so the entries read
            // "Locked" and "AB leads BC". data[2] = 0x02 gives "Unlocked" and "AB leads BC".
            UInt32 phaseguard = (uint)(rawMsg.data[2] >> 1) & 0x01;            
            // The phase is a single unsigned byte, 0 to 255, stored as decimal text.
            UInt32 phase      = rawMsg.data[3];
            int i = 0;
            foreach (OzParameter parm in this.Parameters)
            {
                if ((int)parm.Type == 0x231)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    Monitor.Value = freq.ToString();
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if (parm.Type == OzParameterTypes.STATE_AFE_PLL_LOCK)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    // The PLL lock is bit 0 of byte 2 and the phase order (phase guard) bit 1.
                    if (lock_state == 0)
                    {
                        Monitor.Value = "Unlocked";
                    }
                    else
                    {
                        Monitor.Value = "Locked";
                    }
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if (parm.Type == OzParameterTypes.STATE_AFE_AB_PHASE_LEAD)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    if (phaseguard == 0)
                    {
                        Monitor.Value = "AB lags BC";
                    }
                    else
                    {
                        Monitor.Value = "AB leads BC";
                    }
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if ((int)parm.Type == 0x232)
                {
                    OzParamMonitor Monitor = (OzParamMonitor)parm;
                    Monitor.Value = phase.ToString();
                    msg.Parameters.Add(Monitor);
                    i++;
                }
                else if (i >= 4)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Turns a config or memory map reply into a new OzParamConfig instead of updating a
        /// catalogue entry. The PID comes from bytes 0 and 1, a signed 32-bit value from bytes 2 to
        /// 5 and a status from byte 6, all low byte first.
        /// </summary>
        private void UnpackPIDResponse(ref OzProtocolMessage msg, CanDriverMessage rawMsg)
        {
            int pid         = rawMsg.data[0] | rawMsg.data[1] << 8;
            // Byte 5 shifted left by 24 lands in the sign bit, so the value is signed. For
            // example, bytes 2 to 5 of 0xFE, 0xFF, 0xFF, 0xFF give -2.
            int value       = rawMsg.data[2] | rawMsg.data[3] << 8 | rawMsg.data[4] << 16 | rawMsg.data[5] << 24;
            int status      = rawMsg.data[6];
            OzParamConfig parm = new OzParamConfig(pid); 
            // TargetValue and NewValue both start equal to the value the unit reported.
            parm.TargetValue = value;
            parm.NewValue    = value;
            // The status byte is cast without a range check, so any value from 0 to 255 becomes an
            // OzConfigStatus.
            parm.Status      = (OzConfigStatus)status;
            // The header is decoded again only to read msgId for the type choice below.
            OzCanMessage.IdHeader header = OzCanMessage.DecodeId(rawMsg.id);
            // Reply message id 2 is a read response. Config and version registers are read with
            // the same frame, so it is typed as a memory read response: it reaches the config
            // window when the PID is one of its parameters, and the dashboard's version table in
            // any case. Id 3 is a write response (also the answer to reset and reload), for the
            // config window only. Any other id leaves the Type that the OzParamConfig constructor
            // assigned.
            if (header.msgId == (uint)OzCanMessage.ConfigMessageIds.READ_RESPONSE)
            {
                parm.Type = OzParameterTypes.MEM_RD_RESP;
            }
            else if (header.msgId == (uint)OzCanMessage.ConfigMessageIds.WRITE_RESPONSE)
            {
                parm.Type = OzParameterTypes.CFG_WR_RESP;
            }
            // Each reply frame appends exactly one parameter, whatever the catalogue holds.
            msg.Parameters.Add(parm);
        }

        /// <summary>
        /// Validates an outgoing message and dispatches it. A ProtocolId other than this protocol's
        /// Id gives PARAM_INVALID, and an empty parameter list gives PARAM_EMPTY. Otherwise the CAN
        /// id type derived from msg.MessageType picks the builder, and any id type other than CMD,
        /// CONFIG or MEMORY gives MSGTYPE_UNSUPPORTED. On success the builder stores the frame in
        /// msg.ProtocolMessage; when a builder returns an error, that field keeps its old value.
        /// </summary>
        public override Errors BuildMessage(ref OzProtocolMessage msg)
        {
            Errors err = new Errors();
            if (msg.ProtocolId != Id)
            {
                err = new Errors(OzErrors.PARAM_INVALID);
            }
            else if (msg.Parameters.Count == 0)
            {
                err = new Errors(OzErrors.PARAM_EMPTY, null);
            }
            else
            {
                // The builder is chosen from the CAN id type that GetMessageType returns for
                // msg.MessageType, not from msg.MessageType directly.
                OzCanMessage.IdType type = OzCanMessage.GetMessageType(msg.MessageType);
                if (type == OzCanMessage.IdType.CMD)
                {
                    err = BuildCommand(ref msg);
                }
                else if (type == OzCanMessage.IdType.CONFIG)
                {
                    err = BuildConfig(ref msg);
                }
                else if (type == OzCanMessage.IdType.MEMORY)
                {
                    err = BuildMemoryMap(ref msg);
                }
                else
                {
                    err = new Errors(OzErrors.MSGTYPE_UNSUPPORTED, type.ToDescription());
                }
            }
            return err;
        }

        /// <summary>
        /// Packs every parameter into one shared 8-byte frame with an extended id, so parameters
        /// that fill different bytes of the same command, such as real and reactive current in
        /// CURR_SET, can be merged. All parameters must share the first one's MessageId, or
        /// PARAM_MISSING is returned. The first PackData error also stops the loop and is returned,
        /// and no frame is stored in either case.
        /// </summary>
        private Errors BuildCommand(ref OzProtocolMessage msg)
        {
            Errors err = new Errors();
            CanDriverMessage rawMsg = new CanDriverMessage();
            rawMsg.data = new byte[8];
            // Every frame built here uses the extended id format, which the header below is
            // encoded into.
            rawMsg.msgIdFormat = OzCanIdFormat.EXT;            
            OzCanMessage.IdHeader header = new OzCanMessage.IdHeader();
            // Destination is the target and source is this unit, the mirror of the source check
            // ProcessMessage applies to received frames.
            header.destGroupId = this.targetGroupId;
            header.destModuleId = this.targetModuleId;
            header.sourceGroupId = myGroupId;
            header.sourceModuleId = myGroupModule;
            header.msgType = OzCanMessage.IdType.CMD;
            header.priority = OzCanMessage.IdPriority.NORMAL;
            // Parameters[0] is present because BuildMessage rejects an empty list before calling
            // this method.
            int msgId = msg.Parameters[0].MessageId;
            // foreach casts each entry to OzParamControl, so a parameter of another class throws
            // InvalidCastException here.
            foreach (OzParamControl parm in msg.Parameters)
            {
                if (msgId != parm.MessageId)
                {
                    err = new Errors(OzErrors.PARAM_MISSING, "Multiple message Ids found.");
                    break;
                }
                // Each call overwrites the id and length set by earlier calls, so the last
                // parameter packed decides them. Bytes a later call does not touch keep the values
                // written earlier.
                if ((err = PackData(parm, ref rawMsg)).ErrExists)
                {
                    break;
                }
            }
            if (!err.ErrExists)
            {
                // Order matters here. PackData left the short command id in rawMsg.id, and it must
                // be copied into header.msgId before EncodeId overwrites rawMsg.id with the full
                // id.
                header.msgId = rawMsg.id;
                rawMsg.id = OzCanMessage.EncodeId(header);
                msg.ProtocolMessage = rawMsg;
            }
            return err;
        }

        /// <summary>
        /// Builds one config frame from the first parameter only, ignoring any others. CFG_RD sends
        /// PID and password (4 bytes), CFG_WR sends PID, a 32-bit value and password (8 bytes),
        /// CFG_RESET sends the password (2 bytes), and CFG_RELOAD sends no data.
        /// </summary>
        private Errors BuildConfig(ref OzProtocolMessage msg)
        {
            Errors err = new Errors();
            // Returns before Parameters[0] is read, since that index would throw on an empty list.
            if (msg.Parameters.Count == 0)
            {
                return new Errors(OzErrors.PARAM_MISSING, "No Parameter defined.");
            }
            // The first entry must be an OzParamConfig, or this cast throws.
            OzParamConfig parm  = (OzParamConfig)msg.Parameters[0];
            CanDriverMessage rawMsg = new CanDriverMessage();
            rawMsg.data = new byte[8];
            rawMsg.msgIdFormat = OzCanIdFormat.EXT;            
            OzCanMessage.IdHeader header = new OzCanMessage.IdHeader();
            header.destGroupId   = this.targetGroupId;
            header.destModuleId  = this.targetModuleId;
            header.sourceGroupId = myGroupId;
            header.sourceModuleId = myGroupModule;
            header.msgType = OzCanMessage.IdType.CONFIG;
            header.priority = OzCanMessage.IdPriority.NORMAL;
            if (parm.Type == OzParameterTypes.CFG_RD)
            {
                header.msgId = (uint)OzCanMessage.ConfigMessageIds.READ;
                rawMsg.length = 4;
                // PID and password are sent low byte first, and only their low 16 bits go out. For
                // example, PID 0x0123 gives data[0] = 0x23 and data[1] = 0x01.
                rawMsg.data[0] = (byte)(parm.PID & 0xFF);
                rawMsg.data[1] = (byte)(parm.PID >> 8);
                rawMsg.data[2] = (byte)(parm.Password & 0xFF);
                rawMsg.data[3] = (byte)(parm.Password >> 8);
            }
            else if (parm.Type == OzParameterTypes.CFG_WR)
            {
                header.msgId   = (uint)OzCanMessage.ConfigMessageIds.WRITE;
                rawMsg.length  = 8;
                rawMsg.data[0] = (byte)(parm.PID & 0xFF);
                rawMsg.data[1] = (byte)(parm.PID >> 8);
                // The value is split into four bytes, low byte first, the layout UnpackPIDResponse
                // reads back. For example, NewValue_Int = -2 gives 0xFE, 0xFF, 0xFF, 0xFF.
                rawMsg.data[2] = (byte)(parm.NewValue_Int & 0xFF);
                rawMsg.data[3] = (byte)((parm.NewValue_Int >> 8) & 0xFF);
                rawMsg.data[4] = (byte)((parm.NewValue_Int >> 16) & 0xFF);
                rawMsg.data[5] = (byte)((parm.NewValue_Int >> 24) & 0xFF);
                rawMsg.data[6] = (byte)(parm.Password & 0xFF);
                rawMsg.data[7] = (byte)(parm.Password >> 8);
            }
            else if (parm.Type == OzParameterTypes.CFG_RESET)
            {
                header.msgId = (uint)OzCanMessage.ConfigMessageIds.RESET;
                rawMsg.length = 2;
                rawMsg.data[0] = (byte)(parm.Password & 0xFF);
                rawMsg.data[1] = (byte)(parm.Password >> 8);
            }
            else if (parm.Type == OzParameterTypes.CFG_RELOAD)
            {
                header.msgId = (uint)OzCanMessage.ConfigMessageIds.RELOAD;
                // A reload frame has zero length, so only its encoded id carries the request.
                rawMsg.length = 0;
            }
            else
            {
                // Any other parameter type returns MSGTYPE_UNSUPPORTED and leaves
                // msg.ProtocolMessage as it was.
                err = new Errors(OzErrors.MSGTYPE_UNSUPPORTED, "Unrecognized parameter type.");
            }
            if (!err.ErrExists)
            {
                rawMsg.id = OzCanMessage.EncodeId(header);
                msg.ProtocolMessage = rawMsg;
            }
            return err;
        }

        /// <summary>
        /// Builds one memory map frame from the first parameter, with msgId taken from
        /// MemMapMessageIds. MEM_RD sends PID and password in 4 bytes; CFG_WR sends PID, a 32-bit
        /// value and password in 8 bytes, with the same byte layouts as BuildConfig. Any other
        /// parameter type gives MSGTYPE_UNSUPPORTED.
        /// </summary>
        private Errors BuildMemoryMap(ref OzProtocolMessage msg)
        {
            Errors err = new Errors();
            if (msg.Parameters.Count == 0)
            {
                return new Errors(OzErrors.PARAM_MISSING, "No Parameter defined.");
            }
            OzParamConfig parm  = (OzParamConfig)msg.Parameters[0];
            CanDriverMessage rawMsg = new CanDriverMessage();
            rawMsg.data = new byte[8];
            rawMsg.msgIdFormat = OzCanIdFormat.EXT;
            OzCanMessage.IdHeader header = new OzCanMessage.IdHeader();
            header.destGroupId = this.targetGroupId;
            header.destModuleId = this.targetModuleId;
            header.sourceGroupId = myGroupId;
            header.sourceModuleId = myGroupModule;
            // The id type is CONFIG, the same as in BuildConfig; only the msgId values chosen
            // below differ in source enum.
            header.msgType = OzCanMessage.IdType.CONFIG;
            header.priority = OzCanMessage.IdPriority.NORMAL;
            if (parm.Type == OzParameterTypes.MEM_RD)
            {
                header.msgId = (uint)OzCanMessage.MemMapMessageIds.READ;
                rawMsg.length = 4;
                rawMsg.data[0] = (byte)(parm.PID & 0xFF);
                rawMsg.data[1] = (byte)(parm.PID >> 8);
                rawMsg.data[2] = (byte)(parm.Password & 0xFF);
                rawMsg.data[3] = (byte)(parm.Password >> 8);
            }
            else if (parm.Type == OzParameterTypes.CFG_WR)
            {
                header.msgId = (uint)OzCanMessage.MemMapMessageIds.WRITE;
                rawMsg.length = 8;
                rawMsg.data[0] = (byte)(parm.PID & 0xFF);
                rawMsg.data[1] = (byte)(parm.PID >> 8);
                rawMsg.data[2] = (byte)(parm.NewValue_Int & 0xFF);
                rawMsg.data[3] = (byte)((parm.NewValue_Int >> 8) & 0xFF);
                rawMsg.data[4] = (byte)((parm.NewValue_Int >> 16) & 0xFF);
                rawMsg.data[5] = (byte)((parm.NewValue_Int >> 24) & 0xFF);
                rawMsg.data[6] = (byte)(parm.Password & 0xFF);
                rawMsg.data[7] = (byte)(parm.Password >> 8);
            }
            else
            {
                err = new Errors(OzErrors.MSGTYPE_UNSUPPORTED, "Unrecognized parameter type.");
            }
            if (!err.ErrExists)
            {
                rawMsg.id = OzCanMessage.EncodeId(header);
                msg.ProtocolMessage = rawMsg;
            }
            return err;
        }

        /// <summary>
        /// Sets the command id, length and payload bytes for one control parameter on the shared
        /// frame. Each type writes only its own bytes, so BuildCommand can merge several calls into
        /// one frame. An unknown type returns PARAM_MISSING with "Unknown PID: " and the type's
        /// description, leaving the frame unchanged.
        /// </summary>
        private Errors PackData(OzParamControl parm, ref CanDriverMessage msg)
        {
            Errors err = new Errors();
            if (parm.Type == OzParameterTypes.CMD_CONTROLS_ON_OFF)
            {
                msg.id = (uint)CmdMessageIds.ON_OFF;
                msg.length = 1;
                // The selected list index is sent as one byte, so an index above 255 keeps only
                // its low 8 bits.
                msg.data[0] = (byte)parm.SelectedIndex;
            }
            else if (parm.Type == OzParameterTypes.CMD_SET_MODE)
            {
                msg.id = (uint)CmdMessageIds.MODE;
                msg.length = 1;
                msg.data[0] = (byte)parm.SelectedIndex;
            }
            else if (parm.Type == OzParameterTypes.CMD_AFE_DC_VOLT)
            {
                msg.id = (uint)CmdMessageIds.VOLT_SET;
                msg.length = 2;
                // The voltage text is parsed as unsigned, and only its low 16 bits are sent, low
                // byte first. For example, "800" is 0x0320, so data[0] = 0x20 and data[1] = 0x03.
                // Negative or non-numeric text makes uint.Parse throw.
                msg.data[1] = (byte)(uint.Parse(parm.Value) >> 8);
                msg.data[0] = (byte)(uint.Parse(parm.Value) & 0x0FF);
            }
            else if (parm.Type == OzParameterTypes.CMD_AFE_REAL_CURR)
            {
                msg.id = (uint)CmdMessageIds.CURR_SET;
                msg.length = 4;
                // The setpoint text is parsed as a signed int, and only its low 16 bits are sent,
                // low byte first. For example, -100 is 0xFF9C, so data[0] = 0x9C and data[1] =
                // 0xFF. Text that is not a number makes int.Parse throw; CommsBus.Send turns that
                // exception into COMMBUS_SENDFAIL.
                msg.data[1] = (byte)(int.Parse(parm.Value) >> 8);
                msg.data[0] = (byte)(int.Parse(parm.Value) & 0x0FF);
            }
            else if (parm.Type == OzParameterTypes.CMD_AFE_REACTIVE_CURR)
            {
                msg.id = (uint)CmdMessageIds.CURR_SET;
                msg.length = 4;
                // Reactive current uses the same CURR_SET id and length 4 as the real setpoint but
                // fills bytes 2 and 3, with the same signed low-16-bit encoding. Packed together
                // with a real setpoint it yields one frame holding both; packed alone, bytes 0 and
                // 1 stay zero.
                msg.data[3] = (byte)(int.Parse(parm.Value) >> 8);
                msg.data[2] = (byte)(int.Parse(parm.Value) & 0x0FF);
            }
            else if (parm.Type == OzParameterTypes.CMD_RESET_FAULTS)
            {
                msg.id = (uint)CmdMessageIds.FAULT_RES;
                // The fault reset command carries no data bytes; only its id is sent.
                msg.length = 0;
            }
            else
            {
                err = new Errors(OzErrors.PARAM_MISSING, "Unknown PID: " + parm.Type.ToDescription());
            }
            return err;
        }
    }
}
