#region Comment Block
/****************************************************************************
 *  Filename:  ProductFileHandler.cs
 *
 *  Description: Handle all reading operations for the main device
 *               selection file.
 *
 ***************************************************************************/
#endregion

using System.Collections.Generic;
using System.IO;
using System.Xml;
using OzErrorsLib;
using SelsaLin;

namespace SessionFileLib
{
    /// <summary>
    /// This class handles the operations for the products file
    /// </summary>
    public static class ProductFileHandler
    {
        #region Private Class Data
        // Products read from the products file
        private static List<ProductData> myProducts;
        #endregion

        #region Public Methods
        /// <summary>
        /// This method reads a Products.xml file and creates the needed
        /// objects for the program.
        /// </summary>
        /// <param name="fileName">File containing product setup</param>
        /// <returns>Whether the operation was successful.</returns>
        public static Errors Read(string fileName)
        {
            // The list is replaced before the file is checked, so a missing or unreadable file
            // leaves Products empty rather than holding the previous contents.
            myProducts = new List<ProductData>();

            // First open and verify top level of file
            Errors err = Open(fileName);
            // The XML is parsed only once the existence check passes; otherwise the NOT_LOADED
            // error from Open is returned unchanged.
            if (!err.ErrExists)
            {
                // Any parse failure, including a non-numeric TYPE, BUS or PROTOCOL value, ends the
                // whole read, so products already added stay in the list and later ones are never
                // read.
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(fileName);

                    // Grab the product list
                    XmlNodeList prodList = xmlDoc.GetElementsByTagName("PRODUCT");

                    // For each product in the products list
                    foreach (XmlNode prod in prodList)
                    {
                        // Each product starts with empty bus and protocol lists, so a product with
                        // no BUSSES or PROTOCOLS element ends up with empty lists rather than
                        // null.
                        ProductData pdata = new ProductData();
                        pdata.Type = new OzProductIds();
                        pdata.ValidBusses = new List<OzCommTypes>();
                        pdata.ValidProtocols = new List<OzProtocolTypes>();
                       

                        // For each product field in the product
                        foreach (XmlNode field in prod.ChildNodes)
                        {
                            if (field.LocalName == "TYPE")
                            {
                                // The integer is cast to the enum without a range check, so an
                                // unknown number gives an undefined enum value rather than an
                                // error.
                                pdata.Type.Id = (OzProductIdsEnum)int.Parse(field.InnerText);
                            }
                            else if (field.LocalName == "NAME")
                            {
                                pdata.Name = field.InnerText;
                                // The display name also becomes the type description, so the
                                // description shown for a product type is its NAME, not its DESC.
                                pdata.Type.Description = field.InnerText;
                            }
                            else if (field.LocalName == "DESC")
                            {
                                pdata.Description = field.InnerText;
                            }
                            else if (field.LocalName == "SESSION_FILE")
                            {
                                pdata.SessionFile = field.InnerText;
                            }
                            else if (field.LocalName == "BUSSES")
                            {
                                foreach (XmlNode bus in field.ChildNodes)
                                {
                                    if (bus.LocalName == "BUS")
                                    {
                                        // Only BUS children count; other child elements, such as
                                        // comments, are skipped.
                                        pdata.ValidBusses.Add((OzCommTypes)int.Parse(bus.InnerText));
                                    }
                                }
                            }
                            else if (field.LocalName == "PROTOCOLS")
                            {
                                foreach (XmlNode prot in field.ChildNodes)
                                {
                                    if (prot.LocalName == "PROTOCOL")
                                    {
                                        pdata.ValidProtocols.Add((OzProtocolTypes)int.Parse(prot.InnerText));
                                    }
                                }
                            }
                        }
                        // A product is kept only when its session file exists on disk. A product
                        // with no SESSION_FILE element has a null path, so File.Exists returns
                        // false and the product is dropped quietly.
                        if (File.Exists(pdata.SessionFile))
                        {
                            myProducts.Add(pdata);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    err = new Errors(OzErrors.FILE_READ_FAILED, ex.Message);
                }
            }
            // On success this is the no-error object from Open; callers must check ErrExists,
            // because a bad file still leaves Products non-null.
            return err;
        }
        #endregion

        #region Private/Protected Methods
        /// <summary>
        /// This method verifies that the products file exists.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        private static Errors Open(string fileName)
        {
            Errors err = new Errors();
            // If the file is missing
            if (!File.Exists(fileName))
            {
                // The file name is wrapped in quotes so that paths with spaces read clearly in the
                // message.
                err = new Errors(OzErrors.NOT_LOADED, "\""+fileName+"\" does not exist.");
            }
    
            return err;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Null until Read has been called at least once; after a failed read it is an empty or
        /// partly filled list.
        /// </summary>
        public static List<ProductData> Products
        {
            get
            {
                return myProducts;
            }
        }
        #endregion
    }
}
