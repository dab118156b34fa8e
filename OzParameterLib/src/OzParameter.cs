/*
 * Base for the config, control, fault and monitor parameters. It carries a PID fixed at
 * construction, a name, message and destination ids, and a parameter type.
 */
using System;
using EnumExtensions;

namespace OzParameterLib
{
    public abstract class OzParameter
    {
        private int pId;
        private string name;
        private int msgId;
        private int destId;
        private OzParameterTypes paramType;

        public OzParameter(int pId)
        {
            this.pId = pId;
            Type = OzParameterTypes.NOT_DEFINED;
            Name = null;
        }

        public int PID
        {
            get { return pId; }
        }

        public string Name
        {
            // A null name falls back to the Type's description. The constructor starts the name as
            // null, so Name follows changes to Type until a name is set; setting null restores the
            // fallback.
            get 
            { 
                if (name == null)
                    return Type.ToDescription();
                else
                    return name; 
            }
            set { name = value; }
        }
        
        public int MessageId
        {
            get { return msgId; }
            set { msgId = value; }
        }

        public int DestinationId
        {
            get { return destId; }
            set { destId = value; }
        }

        public OzParameterTypes Type
        {
            get { return paramType; }
            set { paramType = value; }
        }
    }
}
