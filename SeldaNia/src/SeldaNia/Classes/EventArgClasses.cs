/*
 * Event-argument types that carry values from a raised event to its handlers: a parameter id, a
 * parameter id with a string value, a protocol message with its target name, a connection status
 * with bus and target names, and a product change with a target index. Each value is set once in
 * the constructor and read only through a getter, so handlers cannot change what the sender
 * passed.
 */
using System;
using SelsaLin;
using SessionFileLib;

namespace SeldaNia.Classes
{
    public class DashControlEventArgs : EventArgs
    {
        private readonly int myParameterId;

        public DashControlEventArgs(int pid)
        {
            myParameterId = pid;
        }
        public int ParameterId
        {
            get { return myParameterId; }
        }
    }
    public class ConfigWriteEventArgs : EventArgs
    {
        private readonly int myPid;
        private readonly string myValue;
        public ConfigWriteEventArgs(int pid, string value)
        {
            myPid = pid;
            myValue = value;
        }
        public int PID
        {
            get { return myPid; }
        }
        public string Value
        {
            get { return myValue; }
        }
    }
    public class MessageEventArgs : EventArgs
    {
        private readonly OzProtocolMessage myMsg;
        /// <summary>
        /// Not marked readonly, yet only the constructor assigns it and TargetName has no setter,
        /// so it stays fixed after construction.
        /// </summary>
        private string targetName;
        public MessageEventArgs(string target, OzProtocolMessage msg)
        {
            myMsg = msg;
            targetName = target;
        }
        public OzProtocolMessage Message
        {
            get { return myMsg; }
        }
        public string TargetName
        {
            get { return targetName; }
        }
    }
    public class ConnectionEventArgs : EventArgs
    {
        private readonly OzCommmsStatus myStatus;
        private readonly string mybusName;
        private readonly string myTargetName;
        public ConnectionEventArgs(string busName, string target, OzCommmsStatus status)
        {
            myStatus = status;
            mybusName = busName;
            myTargetName = target;
        }
        public OzCommmsStatus Status
        {
            get { return myStatus; }
        }
        public string BusName
        {
            get { return mybusName; }
        }
        public string TargetName 
        {
            get { return myTargetName; }
        }
    }
    public class ProductChangeEventArgs : EventArgs
    {
        private readonly OzProductIds myType;
        private readonly int myIndex;
        /// <summary>
        /// Takes the raw enum and wraps it in a new OzProductIds, so ProductType also carries the
        /// description that OzProductIds derives from that enum value.
        /// </summary>
        public ProductChangeEventArgs(int index, OzProductIdsEnum type)
        {
            myType = new OzProductIds(type);
            myIndex = index;
        }
        public int TargetIndex
        {
            get { return myIndex; }
        }
        public OzProductIds ProductType
        {
            get { return myType; }
        }
    }
}
