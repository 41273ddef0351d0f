/*
 * Keeps a fixed catalogue of cellular provider settings: each entry bundles a display name, icon
 * file name, USSD code, login, password and APN. Values are set once in the constructor and
 * exposed only through getters, so an entry never changes after creation. The static list creates
 * every entry when the type is first used.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace SolteRex
{
    public class CellProvider
    {
        private string _name;
        public string Name
        {
            get { return _name; }
        }

        private string _iconFile;
        public string IconFile
        {
            get { return _iconFile; }
        }

        private string _ussd;
        public string Ussd
        {
            get { return _ussd; }
        }

        private string _login;
        public string Login
        {
            get { return _login; }
        }

        private string _pass;
        public string Pass
        {
            get { return _pass; }
        }

        private string _apn;
        public string Apn
        {
            get { return _apn; }
        }
        /// <summary>
        /// Stores the arguments as given, with no null checks; the list below passes empty strings
        /// where a code or credential is absent.
        /// </summary>
        public CellProvider(string name, string iconFile, string ussd, string login, string pass, string apn)
        {
            _name = name;
            _iconFile = iconFile;
            _ussd = ussd;
            _login = login;
            _pass = pass;
            _apn = apn;
        }
    }

    public static class CellProviderTypes
    {
        /// <summary>
        /// Public and not readonly, so any code can replace the list or change its entries and
        /// their order; index 0 is the entry whose codes are all empty.
        /// </summary>
        public static List<CellProvider> List = new List<CellProvider>()
        {
            new CellProvider("Не указан", "provider.others.ico", "", "", "", ""),
            new CellProvider("МТС", "provider.mts.ru.ico", "*100#", "mts", "mts", "internet.mts.ru"),
            new CellProvider("Билайн", "provider.beeline.ru.ico", "*102#", "beeline", "beeline", "internet.beeline.ru"),
            new CellProvider("Мегафон", "provider.megafon.ru.ico", "*100#", "gdata", "gdata", "internet"),
            new CellProvider("Теле2", "provider.tele2.ru.ico", "*105#", "", "", "internet.tele2.ru"),
            new CellProvider("Мотив", "provider.motiv.ru.ico", "*102#", "motiv", "motiv", "inet.ycc.ru"),
            new CellProvider("Activ", "provider.activ.kz1.ico", "*100#", "", "", "internet"),
            new CellProvider("KCell", "provider.kcell.kz.ico", "*100#", "", "", "internet")
        };
    }

}
