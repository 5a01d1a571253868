using System;

namespace DORREVEX.DF.Plugin.LinuxDataParse {
    /// <summary>
    /// One instance of T per type, made once, thread-safe.
    /// </summary>
    public static class Singleton<T> where T : new() {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T GetInstance() {
            return instance.Value;
        }
    }
}
