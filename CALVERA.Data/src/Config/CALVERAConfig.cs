namespace CALVERA.Config
{
    /// <summary>
    /// Settings of the data layer. The program that uses the library sets them before the services'
    /// first use; by default the databases are files in the current folder.
    /// </summary>
    public static class CALVERAConfig
    {
        /// <summary>
        /// Whether the XML that the repositories write is stored compressed.
        /// </summary>
        public static bool UseDbCompression { get; set; }

        /// <summary>
        /// The services use SQL Server when set, else SQL Server Compact.
        /// </summary>
        public static bool UseSqlServer { get; set; }

        public static string SqlServerConnectionString { get; set; } = "Data Source=CALVERA.mdf";

        public static string SqlCeConnectionString { get; set; } = "Data Source=CALVERA.sdf";
    }
}
