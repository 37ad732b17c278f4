namespace ReserveInfo
{
    /// <summary>
    /// Settings of the calling program that AutoCADConnector needs.
    /// </summary>
    public static class CADConfig
    {
        /// <summary>
        /// Path of the drafting program to start, from the CADPath app setting.
        /// </summary>
        public static string getPath()
        {
            return System.Configuration.ConfigurationSettings.AppSettings["CADPath"];
        }
    }
}
