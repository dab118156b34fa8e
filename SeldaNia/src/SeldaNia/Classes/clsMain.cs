#region Comment Block
/****************************************************************************
 *  Filename:  clsMain.cs
 *
 *  Description: Main class for the application
 *
 ***************************************************************************/
#endregion

using System;
using System.Windows.Forms;
using OzCanDriverLib;
using SessionFileLib;

namespace SeldaNia.Classes
{
    class clsMain
    {
        #region Entry Point
        /// <summary>
        /// This is the entry point for the program
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Any exception during setup or while the message loop runs ends up in the single
            // handler below.
            try
            {
                // Create the debug log for checking system status
                clsGlobal.g_DebugLog = new DebugLog();

                // Create the main form for displaying bootstrap information
                clsGlobal.g_MainForm = new MainForm();

                // Read in the product configuration file
                ProductFileHandler.Read(Properties.Settings.Default.ProductListFile);

                // Start the form in the center of the screen
                clsGlobal.g_MainForm.StartPosition = FormStartPosition.CenterScreen;

                // Start the application
                Application.Run(clsGlobal.g_MainForm);

            }
            catch (Exception ex) 
            {
                string errorString = "";

                if (ex.Message != null)
                {
                    // The inner exception's message is added after a line break to give more
                    // detail on failures such as type-initialisation errors.
                    errorString += ex.Message + System.Environment.NewLine;
                }

                if (ex.InnerException != null)
                {
                    errorString += ex.InnerException.Message;
                }

                MessageBox.Show(errorString, "Lorrario Corp", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // If the failure came before the main form was created, g_MainForm is still null
                // and there is nothing to close.
                if (clsGlobal.g_MainForm != null)
                    clsGlobal.g_MainForm.Close();
            }

        }
        #endregion
    }
}
