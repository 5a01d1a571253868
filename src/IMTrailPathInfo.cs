namespace DORREVEX.DF.Plugin.LinuxDataParse {
    public abstract class IMTrailPathInfo {

        /// <summary>
        /// Resolves the path through one shared instance of T per type, so T must be stateless or
        /// safe to share.
        /// </summary>
        public static string GetBrowserTraiPath<T>(string dickPath, string userName, DORREVEX.DF.Domain.EnumOSType windowsOsType) where T : IMTrailPathInfo, new() {
            return Singleton<T>.GetInstance().GetTraiPath(dickPath, userName, windowsOsType);
        }

        protected abstract string GetTraiPath(string dickPath, string userName, DORREVEX.DF.Domain.EnumOSType windowsOsType);
    }
}
