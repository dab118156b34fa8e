using System;
using EnumExtensions;


namespace OzErrorsLib
{
    /// <summary>
    /// Error code with optional user information
    /// </summary>
    public class Errors
    {
        /// <summary>
        /// The numeric values of these codes are fixed, and codes are grouped by range: 0x00 to
        /// 0x07 for files, 0x10 to 0x15 for CAN, 0x20 to 0x22 for records and CRC, 0x30 to 0x7F for
        /// CCP, 0x100 onward for bus, and 0x110 onward for the protocol library. A new code must
        /// keep its group's range and must not collide with an existing value.
        /// </summary>
        private OzErrors id;
        private string usrString;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Errors()
        {
            // NONE with empty detail, so ErrExists is false and ToString yields "No Error.".
            id = OzErrors.NONE;
            usrString = "";
        }

        /// <summary>
        /// The detail text is appended after the description by ToString. It may be null or empty.
        /// </summary>
        public Errors(OzErrors id, string errStr)
        {
            this.id = id;
            this.usrString = errStr;
        }

        public Errors(OzErrors id)
        {
            this.id = id;
            // A null detail makes ToString return only the description.
            this.usrString = null;
        }


        ///<summary>
        /// Is an error indicated?
        ///</summary>
        public bool ErrExists
        {
            get
            {
                // Only NONE counts as no error. Every other code, including FILE_READ_EOS and
                // CAN_RECV_Q_EMPTY, reports an error.
                return (id != OzErrors.NONE);
            }
        }

        ///<summary>
        /// Error id getter
        ///</summary>
        public OzErrors Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// String Converter
        /// </summary>
        ///<returns>String with error information.</returns>
        public override string ToString()
        {
            string retStr = "";

            // The description comes from the EnumDescription attribute on the code, read through
            // the ToDescription extension.
            retStr = id.ToDescription();

            // An empty string is still appended here, adding a space that the trim below then
            // removes.
            if (usrString != null)
            {
                retStr += " " + usrString;
            }

            // Trimming removes the trailing space that many descriptions end with, so a code with
            // no detail text prints cleanly. With detail text, "File does not exist: " plus
            // "a.s19" gives "File does not exist:  a.s19", keeping the doubled space inside.
            retStr = retStr.Trim();

            return retStr;
        }
    }
}
