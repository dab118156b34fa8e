/*
 * Pairs a product enum value with a display description and builds an array of such pairs covering
 * every enum value.
 */
using System;
using EnumExtensions;

namespace SessionFileLib
{
    public class OzProductIds
    {
        private OzProductIdsEnum myType;
        private string myDesc;

        public OzProductIds()
        {
            myType = OzProductIdsEnum.NONE;
            myDesc = myType.ToDescription();
        }
        public OzProductIds(OzProductIdsEnum id)
        {
            myType = id;
            myDesc = myType.ToDescription();
        }
        /// <summary>
        /// With only a description given, the id stays NONE, so this text need not match the enum's
        /// own description.
        /// </summary>
        public OzProductIds(string desc)
        {
            myType = OzProductIdsEnum.NONE;
            myDesc = desc;
        }
        public OzProductIds(OzProductIdsEnum id, string desc)
        {
            myType = id;
            myDesc = desc;
        }
        public OzProductIdsEnum Id
        {
            get { return myType; }
            set { myType = value; }
        }
        public string Description
        {
            get { return myDesc; }
            set { myDesc = value; }
        }
    }
    public class ProductTypes
    {
        public static OzProductIds[] Array
        {
            get
            {
                // A new array is built on each get, with one entry per enum member in the order
                // Enum.GetValues returns them, each described by ToDescription.
                OzProductIds[] o = new OzProductIds[Enum.GetValues(typeof(OzProductIdsEnum)).Length];
                int i = 0;
                foreach (OzProductIdsEnum type in Enum.GetValues(typeof(OzProductIdsEnum)))
                    o[i++] = new OzProductIds(type);
                return o;
            }
        }
        /// <summary>
        /// Holds only the LORRARIO_AFE description and is filled once when the type loads.
        /// </summary>
        public static string[] Description = new string[] {OzProductIdsEnum.LORRARIO_AFE.ToDescription()};
    }
}
