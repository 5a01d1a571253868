/*
 * Resolves the trail path for a given disk, user and OS through one shared instance per path-info
 * subtype.
 */
namespace DORREVEX.DF.Plugin.LinuxDataParse {
    public abstract class IMTrailPathInfo {

        public static string GetBrowserTraiPath<T>(string diskPath, string userName, DORREVEX.DF.Domain.EnumOSType osType) where T : IMTrailPathInfo, new() {
            return Singleton<T>.GetInstance().GetTraiPath(diskPath, userName, osType);
        }

        /// <summary>
        /// Each subtype supplies its own path rule.
        /// </summary>
        protected abstract string GetTraiPath(string diskPath, string userName, DORREVEX.DF.Domain.EnumOSType osType);
    }
}
