/*
 * Holds the login, password and APN of a mobile data access point and converts them to a 64-byte
 * block of three fixed-width strings. The provider name is not stored in the bytes; after each
 * parse it is inferred by matching the credentials against ThisAppCellProviders.ProvidersColl. The
 * first access to that collection runs the provider store's static constructor and its file I/O.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class MirevelIspPoint
    {
        public const int LOGIN_SIZE = 16;
        public const int PASS_SIZE = 16;
        public const int APN_SIZE = 32;
        /// <summary>
        /// The block size is the sum of the three string widths: 16 + 16 + 32 = 64.
        /// </summary>
        public const int TOTAL_SIZE = 64;

        private string _login;
        private string _pass;
        private string _apn;
        private string _provider;

        public string Login { get { return _login; } set { _login = value; } }
        public string Pass { get { return _pass; } set { _pass = value; } }
        public string Apn { get { return _apn; } set { _apn = value; } }
        public string Provider { get { return _provider; } set { _provider = value; } }

        /// <summary>
        /// Uses the same mapping as CellProvider.NameLocalized: the stored sentinel "Не указан" is
        /// shown as the "comboNotSpecified" resource text, and that text is stored back as the
        /// sentinel.
        /// </summary>
        [XmlIgnore]
        public string ProviderLocalized
        {
            get
            {
                if (_provider == "Не указан")
                    return Application.Current.FindResource("comboNotSpecified").ToString();
                else
                    return _provider;
            }
            set
            {
                if (value == Application.Current.FindResource("comboNotSpecified").ToString())
                    _provider = "Не указан";
                else
                    _provider = value;
            }
        }

        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public MirevelIspPoint()
        {
        }

        public void Factory()
        {
            Login = "";
            Pass = "";
            Apn = "";
            Provider = "Не указан";
        }

        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddString(Login, LOGIN_SIZE);
            bl.AddString(Pass, PASS_SIZE);
            bl.AddString(Apn, APN_SIZE);
            return bl.Buffer;
        }

        /// <summary>
        /// The Provider value from before the parse serves only as a hint: DecideCellProvider keeps
        /// it when it still matches the new credentials, and otherwise replaces it.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Login = bl.GetString(LOGIN_SIZE, null);
            Pass = bl.GetString(PASS_SIZE, null);
            Apn = bl.GetString(APN_SIZE, null);

            string provider = Provider;            
            DecideCellProvider(ref provider, Login, Pass, Apn);
            Provider = provider;
        }

        /// <summary>
        /// Two passes. The first keeps provider if an entry has that exact name and the same login,
        /// password and APN. Otherwise provider becomes the sentinel, and the second pass takes the
        /// name of the first entry, in collection order, whose three credentials match; if none
        /// match, the sentinel stays. String comparisons are ordinal and case-sensitive, and null
        /// does not equal "". Example: all-empty credentials with any other name fail the first
        /// pass, and the second pass matches the seeded Id 1 entry, whose name is the sentinel
        /// itself.
        /// </summary>
        public static void DecideCellProvider(ref string provider, string login, string pass, string apn)
        {
            bool isSame = false;
            foreach (CellProvider item in ThisAppCellProviders.ProvidersColl)
            {
                if (provider == item.Name && login == item.Login && pass == item.Pass && apn == item.Apn)
                {
                    isSame = true;
                    break;
                }
            }

            if (!isSame)
            {
                provider = "Не указан";
                foreach (CellProvider item in ThisAppCellProviders.ProvidersColl)
                {
                    if (login == item.Login && pass == item.Pass && apn == item.Apn)
                    {
                        provider = item.Name;
                        return;
                    }
                }
            }
        }
    }
}
