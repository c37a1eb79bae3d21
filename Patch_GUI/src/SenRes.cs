/*
 * Gives the patcher's message texts by name, each property looking its string up in the embedded
 * SenRes table on every read, in the current UI culture.
 */
using System.Resources;

namespace Patch_GUI
{
    /// <summary>
    /// The messages of SenRes.resx.
    /// </summary>
    public static class SenRes
    {
        /// <summary>
        /// The base name must match the embedded resource's full name, namespace plus file, or
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        static readonly ResourceManager resource_manager = new ResourceManager("Patch_GUI.SenRes", typeof(SenRes).Assembly);

        /// <summary>
        /// A key absent from the table gives null rather than an exception.
        /// </summary>
        public static string GameDirectoryError { get { return resource_manager.GetString("GameDirectoryError"); } }
        public static string SenResNotFoundError { get { return resource_manager.GetString("SenResNotFoundError"); } }
        public static string GameDllBroken { get { return resource_manager.GetString("GameDllBroken"); } }
        public static string CheckGameDirectory { get { return resource_manager.GetString("CheckGameDirectory"); } }
        public static string MeldeRiaSetup { get { return resource_manager.GetString("MeldeRiaSetup"); } }
        public static string MeldeRiaSetupSuccess { get { return resource_manager.GetString("MeldeRiaSetupSuccess"); } }
        public static string MeldeRiaUnstall { get { return resource_manager.GetString("MeldeRiaUnstall"); } }
        public static string MeldeRiaUnstallSuccess { get { return resource_manager.GetString("MeldeRiaUnstallSuccess"); } }
        public static string ClassNotFound { get { return resource_manager.GetString("ClassNotFound"); } }
        public static string MethodNotFound { get { return resource_manager.GetString("MethodNotFound"); } }
    }
}
