using System;
using System.Windows;

#if !NETFW
using System.Security;
#else
using Newtonsoft.Json;
#endif

namespace SolteRex
{
    /// <summary>
    /// Библиотечный регион приложения (в одном процессе может быть несколько).
    /// </summary>
    public static class SLibX
    {
        /// <summary>
        /// Каталог файлов приложения (без завершающего слэша)
        /// </summary>
        public static string DirName { get; set; }
        /// <summary>
        /// Обработчик отображения строки в зависимости от уровня отладки и имени модуля
        /// </summary>
        public static Action<DebugLevel, string, string> DelTraceMod { get; set; }
        /// <summary>
        /// Обработчик отображения строки побайтового дампа трафика в зависимости от уровня отладки и имени модуля
        /// </summary>
        public static Action<DebugLevel, string, string, byte[]> DelTraceDump { get; set; }

        static SLibX()
        {
            DirName = "";
            DelTraceMod = null;
        }

        #region TraceMod
        public static void TraceMod(DebugLevel level, string mod, string text)
        {
            if (DelTraceMod != null) DelTraceMod(level, mod, text);
        }

        public static void TraceDump(DebugLevel level, string mod, string text, byte[] buffer)
        {
            if (DelTraceDump != null) DelTraceDump(level, mod, text, buffer);
        }
        #endregion
    }
}
