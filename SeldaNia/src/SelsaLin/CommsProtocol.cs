using System;
using System.Collections.Generic;
using OzErrorsLib;
using OzParameterLib;

namespace SelsaLin
{
    /// <summary>
    /// Base of every protocol a bus can carry: it holds the unit ids, the parameters the protocol
    /// decodes into, and the bus types it runs on. Subclasses build outgoing frames and decode
    /// incoming ones.
    /// </summary>
    public abstract class CommsProtocol
    {
        private static int lastId = 0;

        private int myId;
        private string myBusName;

        protected OzProtocolTypes myProtocol;
        protected OzCommTypes[] myBusTypes;
        protected List<OzParameter> myParameters;
        protected int mySourceId;
        protected int myTargetId;
        protected string myFileName;

        protected CommsProtocol()
        {
            // Every instance gets its own Id; busses and the comms stack match clients by it.
            myId = ++lastId;
        }

        /// <summary>
        /// Creates the protocol class for a protocol type, or null for a type without one.
        /// </summary>
        public static CommsProtocol GetType(OzProtocolTypes type)
        {
            switch (type)
            {
                case OzProtocolTypes.OZ_CAN:
                    return new ProtocolOzCan();
                case OzProtocolTypes.OZ_CAN_AFE:
                    return new ProtocolOzCanAfe();
            }
            return null;
        }

        public int Id
        {
            get { return myId; }
        }

        public OzProtocolTypes ProtocolType
        {
            get { return myProtocol; }
        }

        public int SourceId
        {
            get { return mySourceId; }
        }

        public int TargetId
        {
            get { return myTargetId; }
        }

        public List<OzParameter> Parameters
        {
            get { return myParameters; }
        }

        public IEnumerable<OzCommTypes> ValidBusTypes
        {
            get { return myBusTypes; }
        }

        /// <summary>
        /// The protocol profile file, read at Init by protocols that use one.
        /// </summary>
        public string FileName
        {
            get { return myFileName; }
            set { myFileName = value; }
        }

        public string CommsBusName
        {
            get { return myBusName; }
            set { myBusName = value; }
        }

        public abstract Errors Init(int sourceId, int targetId, List<OzParameter> parameters);

        /// <summary>
        /// Decodes a received frame into msg; false when the frame is not for this protocol.
        /// </summary>
        public abstract bool ProcessMessage(ref OzProtocolMessage msg);

        /// <summary>
        /// Packs msg's parameters into msg.ProtocolMessage for the bus.
        /// </summary>
        public abstract Errors BuildMessage(ref OzProtocolMessage msg);
    }
}
