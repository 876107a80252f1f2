namespace PWDO_FDT.Classes
{
    /// <summary>
    /// Mode in which executeFunction should operate
    /// </summary>
    internal enum enumExecuteFunctionMode
    {
        /// <summary>
        /// No ExecuteFunction in progress
        /// </summary>
        None = 0,
        /// <summary>
        /// Get control for embedded Dialog
        /// </summary>
        GetControl = 1,

        /// <summary>
        /// Show User Interface in embedded mode(meaningless for external UI)
        /// </summary>
        UIOpened = 2,

        /// <summary>
        ///  Show External UI
        /// </summary>
        ExternalUIOpened = 3,

        /// <summary>
        /// Bring window to focus
        /// </summary>
        ActiveUIActivated = 4,

        /// <summary>
        /// The UI was activated and handed over its control
        /// </summary>
        UIActivated = 5,
    }
}
