/*
 * Carries one decoded or to-be-encoded protocol message: the protocol that owns it, its message
 * type, its parameter values, the raw bus object and the source and target ids. ProtocolOzCan
 * fills it from incoming frames and reads it to build outgoing ones.
 */
using System;
using System.Collections.Generic;
using OzParameterLib;

namespace SelsaLin
{
    public class OzProtocolMessage
    {
        int myProtId;
        OzProtocolMessageTypes myMsgType;
        List<OzParameter> myData;
        object myMessage;

        uint myTargetId;
        uint mySourceId;

        public OzProtocolMessage()
        {
            // -1 means no protocol has claimed the message yet. ProtocolOzCan.BuildMessage rejects
            // any message whose id differs from its own.
            myProtId = -1;
            myData = new List<OzParameter>();
        }

        public int ProtocolId
        {
            get { return myProtId; }
            set { myProtId = value; }
        }

        public OzProtocolMessageTypes MessageType
        {
            get { return myMsgType; }
            set { myMsgType = value; }
        }

        public List<OzParameter> Parameters
        {
            get { return myData; }
            set { myData = value; }
        }

        /// <summary>
        /// Raw bus frame. ProtocolOzCan casts it to CanDriverMessage when decoding and stores a new
        /// one here after encoding.
        /// </summary>
        public Object ProtocolMessage
        {
            get { return myMessage; }
            set { myMessage = value; }
        }

        public uint TargetId
        {
            get { return myTargetId; }
            set { myTargetId = value; }
        }

        public uint SourceId
        {
            get { return mySourceId; }
            set { mySourceId = value; }
        }
    }
}
