/*
 * Maps between raw CAN frames and OzProtocolMessage objects, using message definitions read from
 * an XML profile. Init stores the source and target ids and the caller's parameter templates,
 * reloads the definitions from myFileName and stamps each definition with those ids.
 * ProcessMessage decodes an incoming frame's id, finds the first definition whose group, module
 * and type match, and unpacks the payload into parameters. BuildMessage packs a message's
 * parameters into the data bytes of a new CanDriverMessage. Before Init has loaded any
 * definitions, ProcessMessage returns false and BuildMessage returns HM_LIB_NO_VALID_MSG.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.IO;
using OzParameterLib;
using OzErrorsLib;
using OzCanDriverLib;

namespace SelsaLin
{
    class ProtocolOzCan : CommsProtocol
    {
        /// <summary>
        /// Definitions in file order. Both directions scan this list and stop at the first match,
        /// so order decides which definition wins.
        /// </summary>
        List<OzCanMessage> myMessages;

        public ProtocolOzCan()
        {
            this.myProtocol = OzProtocolTypes.OZ_CAN;
            // The three CAN bus kinds this protocol can run over.
            this.myBusTypes = new OzCommTypes[3];
            this.myBusTypes[0] = OzCommTypes.SOFTING_CAN;
            this.myBusTypes[1] = OzCommTypes.VECTOR_CAN;
            this.myBusTypes[2] = OzCommTypes.PEAK_CAN;
            this.myParameters = new List<OzParameter>();
            this.myMessages = new List<OzCanMessage>();
        }

        /// <summary>
        /// A relative name that is not found is looked up again next to the executing assembly,
        /// whose Location is a plain path on every platform (CodeBase is a URI and kept a "file:"
        /// prefix under Mono).
        /// </summary>
        private Errors ReadFile(string fileName)
        {
            Errors err = new Errors();
            string execPath;

            if (!File.Exists(fileName))
            {
                execPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                fileName = Path.Combine(execPath, fileName);
                fileName = fileName.Replace("file:\\", "");

                if (!File.Exists(fileName))
                {
                    return new Errors(OzErrors.FILE_NOT_FOUND, fileName + " does not exist.");
                }
            }

            try
            {
                XmlDocument Doc = new XmlDocument();

                Doc.Load(fileName);
                // Every PROFILE element contributes, but only its first MESSAGES element is read.
                // A PROFILE without one fails on MessagesList[0] and is reported as XML_ERROR.
                // Messages added before that point stay in the list.
                XmlNodeList ProfileList = Doc.GetElementsByTagName("PROFILE");

                foreach (XmlNode profileNode in ProfileList)
                {
                    XmlElement profile = (XmlElement)profileNode;
                    XmlNodeList MessagesList = profile.GetElementsByTagName("MESSAGES");

                    foreach (XmlNode msg in MessagesList[0].ChildNodes)
                    {
                        AddMessage(new OzCanMessage(msg));
                    }
                }
            }
            catch (Exception ex)
            {
                err = new Errors(OzErrors.XML_ERROR, ex.Message + " : " + fileName);
            }
            return err;
        }

        public Errors AddMessage(OzCanMessage msg)
        {
            Errors err = new Errors();

            // Duplicates are not checked, so a repeated definition is simply never reached by the
            // first-match searches.
            myMessages.Add(msg);

            return err;
        }

        public override Errors Init(int sourceId, int targetId, List<OzParameter> parameters)
        {
            mySourceId = sourceId;
            myTargetId = targetId;
            
            this.Parameters.Clear();
            if (parameters != null)
            {
                this.Parameters.AddRange(parameters);
            }

            // Clearing first keeps a second Init from doubling the definitions.
            this.myMessages.Clear();
            Errors err = ReadFile(myFileName);

            foreach (OzCanMessage msg in myMessages)
            {
                // Stamped even when ReadFile returned an error, so definitions loaded before the
                // failure still get the ids. The int ids are cast to uint.
                msg.DestinationId = (uint)targetId;
                msg.SourceId = (uint)sourceId;
            }

            return err ;
        }

        public override bool ProcessMessage(ref OzProtocolMessage msg)
        {
            bool retVal = false;
            Errors err;

            if (msg.ProtocolMessage == null)
            {
                return false;
            }

            CanDriverMessage busMsg = (CanDriverMessage)msg.ProtocolMessage;
            // Splits the frame id into source and destination group and module plus message type
            // and id, which are compared with each definition below.
            OzCanMessage.IdHeader idHdr = OzCanMessage.DecodeId(busMsg.id);

            // Claimed for this protocol before any match is known, so a frame that matches nothing
            // still carries this Id.
            msg.ProtocolId = this.Id;

            // A definition matches when the frame comes from its destination group and module and,
            // where the frame's destination group or module is not 0, targets its source. 0 acts
            // as a wildcard. The message type and id must also match.
            foreach (OzCanMessage protoMsg in myMessages)
            {
                //message from the right module?
                if ((idHdr.sourceGroupId == protoMsg.DestGroup) &&
                     (idHdr.sourceModuleId == protoMsg.DestModule))
                {
                    //targeting the right software/hardware?
                    if (((idHdr.destGroupId == 0) || (idHdr.destGroupId == protoMsg.SourceGroup)) &&
                         ((idHdr.destModuleId == 0) || (idHdr.destModuleId == protoMsg.SourceModule)))
                    {
                        //found the message type?
                        if ((idHdr.msgType == protoMsg.MessageType) &&
                            (idHdr.msgId == protoMsg.TypeId))
                        {
                            msg.MessageType = OzCanMessage.GetMessageType(idHdr.msgType, idHdr.msgId);
                            err = UnpackData(ref msg, busMsg, protoMsg);

                            // Ids are swapped relative to the definition: the incoming message
                            // targets the local source id and comes from the remote destination
                            // id.
                            msg.TargetId = protoMsg.SourceId;
                            msg.SourceId = protoMsg.DestinationId;

                            // An unpacking error makes the result false, but the parameters
                            // already added to msg stay there.
                            if (err.ErrExists)
                            {
                                retVal = false;
                                break; ;
                            }

                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        private Errors UnpackData(ref OzProtocolMessage msg, CanDriverMessage busMsg, 
                                      OzCanMessage msgDef)
        {
            Errors err = new Errors();
            OzParameter newParam;

            // Config and memory-map messages bypass the per-parameter loop and the template
            // lookup.
            if ((msg.MessageType == OzProtocolMessageTypes.CONFIG) ||
                 (msg.MessageType == OzProtocolMessageTypes.MEMORY_MAP))
            {
                return UnpackConfig(ref msg, busMsg, msgDef);
            }

            foreach (OzCanMessage.OzCanParameter oprm in msgDef.Parameters)
            {
                // Skips definitions that do not fit the received payload. Example: a 4-byte frame
                // holds 32 bits, so startbit 24 with length 16 ends at 40 and is skipped.
                if ((oprm.startbit >= busMsg.length * 8) ||
                     ((oprm.startbit + oprm.length) > busMsg.length * 8))
                {
                    //can't use this, skip
                    continue;  
                }

                // The first configured parameter of the same type serves as the template for
                // GetData. Later ones of that type are never used.
                foreach (OzParameter prm in this.myParameters)
                {
                    if (prm.Type == oprm.type)
                    {
                        newParam = OzCanMessage.GetData(oprm, busMsg.data, prm);

                        // A null result drops only this definition parameter; the outer loop moves
                        // on to the next one.
                        if (newParam == null)
                        {
                            //we'll skip this message
                            break;
                        }
                        newParam.DestinationId = (int)msgDef.DestinationId;
                        
                        //if this is a status/fault message, we may only want to
                        //grab the alert messages if they exist.
                        if ((newParam.Type & OzParameterTypes.FAULT) == OzParameterTypes.FAULT &&
                            newParam.Type < OzParameterTypes.MEAS)
                        {
                            bool found = false;

                            //look to see if we have the parameter already
                            foreach (OzParameter prmstatus in msg.Parameters)
                            {
                                if (prmstatus.Type == newParam.Type)
                                {
                                    //update the alerts
                                    if (((OzParamFault)newParam).Status == OzParamFaultStatus.ALERT)
                                    {
                                        ((OzParamFault)prmstatus).Status = OzParamFaultStatus.ALERT;
                                    }
                                    found = true;
                                    break;
                                }
                            }
                            
                            if (found)
                            {
                                break;
                            }
                        }

                        msg.Parameters.Add(newParam);
                        break;
                    }
                }
            }

            return err;
        }

        private Errors UnpackConfig(ref OzProtocolMessage msg, CanDriverMessage busMsg,
                                        OzCanMessage msgDef)
        {
            Errors err = new Errors();

            //use the first parameter for the config
            if (msgDef.Parameters.Count >0)
            {
                OzParameter newParam = 
                      OzCanMessage.GetData(msgDef.Parameters[0], busMsg.data, null);
                if (newParam != null)
                {
                    newParam.DestinationId = (int)msgDef.DestinationId;
                    msg.Parameters.Add(newParam);
                }
            }

            return err;
        }

        public override Errors BuildMessage(ref OzProtocolMessage msg)
        {
            ulong sndMsg = 0;
            // Stays the result when no definition shares a parameter type with the message.
            Errors err = new Errors(OzErrors.HM_LIB_NO_VALID_MSG);
            CanDriverMessage retVal= new CanDriverMessage();
            retVal.data = new byte[8];

            if (msg.ProtocolId != this.Id)
            {
                err = new Errors(OzErrors.PROTOCOL_CLASS_NOT_DEFINED);
                return err;
            }
            if( msg.Parameters.Count == 0)
            {
                err = new Errors(OzErrors.HM_LIB_NO_VALID_MSG);
                return err;
            }

            bool found = false;

            // Every message parameter whose type appears in a definition is ORed into one 64-bit
            // value. The first definition that matches any parameter is used, and the loop stops
            // there.
            foreach (OzCanMessage canMsg in myMessages)
            {
                foreach (OzParameter prm in msg.Parameters)
                {
                    foreach (OzCanMessage.OzCanParameter protoprm in canMsg.Parameters)
                    {
                        if (protoprm.type == prm.Type)
                        {
                            sndMsg |= OzCanMessage.PutData(protoprm, prm);
                            found = true;
                            break;
                        }
                    }
                }
                
                if (found == true)
                {
                    //form the message...

                    retVal.length = canMsg.DLCLength;
                    retVal.id = OzCanMessage.EncodeId(canMsg.MessageId);
                    retVal.msgIdFormat = canMsg.Format;
                    // Little-endian: byte i takes bits 8i..8i+7, so sndMsg 0x0102 with length 2
                    // gives data[0]=0x02 and data[1]=0x01. Only the first DLCLength of the 8
                    // buffer bytes are filled.
                    for (int i = 0; i < retVal.length; i++)
                    {
                        retVal.data[i] = (byte)((sndMsg >> (8 * i)) & 0xFF);
                    }
                    // The built frame is attached only on success; on any error return
                    // msg.ProtocolMessage is left as it was.
                    msg.ProtocolMessage = retVal;
                    err = new Errors();
                    break;
                }
            }
            
            return err;
        }
    }
}
