namespace SeldaNia.Forms
{
    /// <summary>
    /// Values for the dfltIndex argument of LoadForm.Show. Any value of 0 or more selects that
    /// product in the default list; the names below mark the other starting states.
    /// </summary>
    public static class LoadState
    {
        /// <summary>
        /// Open a saved session: no default product is selected (LoadForm takes -1 as "no
        /// selection").
        /// </summary>
        public const int SESSION = -1;
    }
}
