namespace MySimpleTest.Common
{
    /// <summary>
    /// Folders below the exe's folder, each joined right after Application.StartupPath.
    /// </summary>
    class DotNetPath
    {
        /// <summary>
        /// The data folder (Data\...) lies directly in the exe's folder.
        /// </summary>
        public static string GetPath()
        {
            return "";
        }

        /// <summary>
        /// The bundled web and database servers.
        /// </summary>
        public static string GetPHPApachePath()
        {
            return "\\PHPApache";
        }
    }
}
