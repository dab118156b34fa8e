/*
 * Describes one register access: read or write, a target byte, a 16-bit address, an int data
 * value, a 16- or 32-bit size and a decimal scaling. Every constructor, including the
 * deserializing one, funnels through InitClass. Arguments a constructor omits therefore default to
 * data 0, SIZE_16_BITS and scaling 1.0. After construction only DataValue, Scaling and ErrorString
 * can change; target, address, size and access type are fixed.
 */
using System;
using System.Runtime.Serialization;
using EnumExtensions;

namespace OzParameterLib
{
    /// <summary>
    /// Hardware register descriptor. Only the modifier, target, address, data, size and scaling are
    /// serialized; ErrorString is not.
    /// </summary>
    [Serializable()]
    public class Register : ISerializable
    {
        /// <summary>
        /// The explicit numbers start at 1, so default(ModifierType) is not a named member.
        /// </summary>
        public enum ModifierType
        {
            [EnumExtensions.EnumDescription("Read Register")]
            READ = 1,
            [EnumExtensions.EnumDescription("Write Register")]
            WRITE = 2
        }
        /// <summary>
        /// Numbered from 1 like ModifierType, so 0 is not a named size either.
        /// </summary>
        public enum DataSize
        {
            [EnumExtensions.EnumDescription("16-Bit Register Size")]
            SIZE_16_BITS = 1,
            [EnumExtensions.EnumDescription("32-Bit Register Size")]
            SIZE_32_BITS = 2
        }

        private byte myTarget;
        private UInt16 myAddress;
        /// <summary>
        /// Stored under the key DEFAULT_VALUE when serialized.
        /// </summary>
        private int myData;
        private Register.DataSize mySize;
        /// <summary>
        /// Kept with the register; nothing in this class applies it to myData.
        /// </summary>
        private Decimal myScaling;
        private Register.ModifierType myModifier;
        /// <summary>
        /// InitClass sets this to null; afterwards only the ErrorString setter changes it.
        /// </summary>
        private string myError;

        /// <summary>
        /// A READ of address 0 on target 0, 16-bit, with scaling 1.0.
        /// </summary>
        public Register()
        {
            InitClass(Register.ModifierType.READ, 0, 0, 0, Register.DataSize.SIZE_16_BITS, 1.0M);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address)
        {
            InitClass(type, target, address, 0, Register.DataSize.SIZE_16_BITS, 1.0M);
        }
        /// <summary>
        /// Overloads are picked by argument type: a literal 5 selects the int data overloads, 5M
        /// the Decimal scaling ones.
        /// </summary>
        public Register(Register.ModifierType type, byte target, UInt16 address, Decimal scaling)
        {
            InitClass(type, target, address, 0, Register.DataSize.SIZE_16_BITS, scaling);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address, Register.DataSize size)
        {
            InitClass(type, target, address, 0, size, 1.0M);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address, Decimal scaling, Register.DataSize size)
        {
            InitClass(type, target, address, 0, size, scaling);
        }
        /// <summary>
        /// With no size given the size is SIZE_16_BITS whatever the data; 70000 is stored as given
        /// but still labelled 16-bit.
        /// </summary>
        public Register(Register.ModifierType type, byte target, UInt16 address, int data)
        {
            InitClass(type, target, address, data, Register.DataSize.SIZE_16_BITS, 1.0M);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address, int data, Decimal scaling)
        {
            InitClass(type, target, address, data, Register.DataSize.SIZE_16_BITS, scaling);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address, int data, Register.DataSize size)
        {
            InitClass(type, target, address, data, size, 1.0M);
        }
        public Register(Register.ModifierType type, byte target, UInt16 address, int data, Decimal scaling, Register.DataSize size)
        {
            InitClass(type, target, address, data, size, scaling);
        }

        /// <summary>
        /// Deserialization constructor, with keys matching GetObjectData. DEFAULT_VALUE is read
        /// back as an int, the type GetObjectData writes myData as.
        /// </summary>
        public Register(SerializationInfo info, StreamingContext ctxt)
        {
            // Each value is cast back to its field type. A key absent from the data makes
            // SerializationInfo.GetValue throw, so data lacking any of the six keys cannot be
            // read.
            InitClass(
                (Register.ModifierType)info.GetValue("ACCESS_TYPE", typeof(Register.ModifierType)),
                (byte)info.GetValue("TARGET_ID", typeof(byte)),
                (ushort)info.GetValue("ADDRESS", typeof(ushort)),
                (int)info.GetValue("DEFAULT_VALUE", typeof(int)),
                (Register.DataSize)info.GetValue("DATA_SIZE", typeof(Register.DataSize)),
                (Decimal)info.GetValue("SCALING", typeof(Decimal))
                );
        }


        /// <summary>
        /// The key names form the serialized format; renaming any of them breaks reading previously
        /// stored data.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("ACCESS_TYPE", myModifier);
            info.AddValue("TARGET_ID", myTarget);
            info.AddValue("ADDRESS", myAddress);
            info.AddValue("DEFAULT_VALUE", myData);
            info.AddValue("DATA_SIZE", mySize);
            info.AddValue("SCALING", myScaling);
        }

        /// <summary>
        /// The parameter order is type, target, address, data, size, scaling; the public
        /// constructors take scaling before size, so calls here must not copy their order.
        /// </summary>
        private void InitClass(Register.ModifierType type, byte target, UInt16 address, int data, Register.DataSize size, Decimal scaling)
        {
            myModifier = type;
            myAddress = address;
            myData = data;
            mySize = size;
            myTarget = target;
            myScaling = scaling;
            // Every construction path clears the error text.
            myError = null;
        }

        public byte Target
        {
            get {return myTarget;}
        }

        public UInt16 Address
        {
            get {return myAddress;}
        }
         /// <summary>
         /// Changing the data after construction leaves Size as it was.
         /// </summary>
         public int DataValue
        {
            get {return myData;}
			set {myData = value;}
        }

        public Register.DataSize Size
        {
            get { return mySize; }
        }

        public Decimal Scaling
        {
            get { return myScaling; }
            set { myScaling = value; }
        }

        public Register.ModifierType AccessType
        {
            get { return myModifier; }
        }

        public string ErrorString
        {
            get { return myError; }
            set { myError = value; }
        }

        /// <summary>
        /// Writes target, address, data and the size description separated by spaces, for example
        /// "0 12 5 16-Bit Register Size".
        /// </summary>
        public override string ToString()
        {
            // AccessType and Scaling are left out of the text, so a read and a write of the same
            // register print alike.
            return Target.ToString() + " " + Address.ToString() + " " + DataValue.ToString() + " " + Size.ToDescription();
        }
    }
}
