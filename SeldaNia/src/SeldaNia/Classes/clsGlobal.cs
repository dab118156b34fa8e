#region Comment Block
/****************************************************************************
 *  Filename:  clsGlobal.cs
 *
 *  Description: Program-wide objects shared by every form and class
 *
 ***************************************************************************/
#endregion

namespace SeldaNia.Classes
{
    /// <summary>
    /// Holds the objects that the whole application reaches through one place. clsMain.Main fills
    /// g_DebugLog and g_MainForm at start-up; MainForm creates g_CommsManager when a session is
    /// opened and sets it back to null when the session is closed.
    /// </summary>
    public static class clsGlobal
    {
        /// <summary>
        /// The debug log window (shown with F12). It is created first, so every other object can
        /// write to it.
        /// </summary>
        public static DebugLog g_DebugLog;

        /// <summary>
        /// The MDI parent window of the application.
        /// </summary>
        public static SeldaNia.MainForm g_MainForm;

        /// <summary>
        /// The communication stack of the open session; null while no session is open.
        /// </summary>
        public static SeldaNia.Classes.CommsStack g_CommsManager;
    }
}
