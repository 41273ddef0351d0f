/*
 * Keeps a catalogue of cellular providers, each a record of name, icon file, USSD strings, login,
 * password and APN. It also holds a built-in seed table and a store that keeps one XML file per
 * provider in a "providers" folder. The first use of ThisAppCellProviders runs its static
 * constructor. If the folder is missing or empty, it is seeded from the table. Every *.xml file is
 * then loaded into ProvidersColl, sorted by Id, and upgrade steps run according to the number in
 * version.txt, which is then rewritten. ProviderConfigSave only writes a file,
 * ProviderConfigDelete removes both the entry and its file, and GetNextId depends on the Id order
 * set at load.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// A plain XML-serialisable record; XmlSerializer needs the public parameterless constructor
    /// below to rebuild it from a file.
    /// </summary>
    public class CellProvider
    {
        private int _id;
        private string _name;
        private string _iconFile;

        private string _ussd;
        private string _login;
        private string _pass;
        private string _apn;
        private string _ussdSelfNumber;

        public int Id { get { return _id; } set { _id = value; } }
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Translates between the stored sentinel name "Не указан" and the UI text of the
        /// "comboNotSpecified" resource, so files hold the sentinel whatever the UI language; it is
        /// excluded from XML because Name already carries the value. FindResource throws when the
        /// key is missing, and Application.Current must exist.
        /// </summary>
        [XmlIgnore]
        public string NameLocalized
        {
            get
            {
                if (_name == "Не указан")
                    return Application.Current.FindResource("comboNotSpecified").ToString();
                else
                    return _name;
            }
            set
            {
                // Only text equal to the resource becomes the sentinel; any other text is stored
                // unchanged as the name.
                if (value == Application.Current.FindResource("comboNotSpecified").ToString())
                    _name = "Не указан";
                else
                    _name = value;
            }
        }

        public string IconFile { get { return _iconFile; } set { _iconFile = value; } }
        public string Ussd { get { return _ussd; } set { _ussd = value; } }
        public string Login { get { return _login; } set { _login = value; } }
        public string Pass { get { return _pass; } set { _pass = value; } }
        public string Apn { get { return _apn; } set { _apn = value; } }
        public string UssdSelfNumber { get { return _ussdSelfNumber; } set { _ussdSelfNumber = value; } }

        public CellProvider()
        {
        }

        /// <summary>
        /// Parameter order matches the column order of the seed table in CellProviderTypes.
        /// </summary>
        public CellProvider(int id, string name, string iconFile, string ussd, string login, string pass, string apn, string ussdSelfNumber)
        {
            _id = id;
            _name = name;
            _iconFile = iconFile;
            _ussd = ussd;
            _login = login;
            _pass = pass;
            _apn = apn;
            _ussdSelfNumber = ussdSelfNumber;
        }
    }

    /// <summary>
    /// Positions in this table matter: index 0 is the sentinel entry with all-empty strings, index
    /// 8 is re-added by the version-0 upgrade, and the version-2 upgrade copies UssdSelfNumber by
    /// position.
    /// </summary>
    public static class CellProviderTypes
    {
        public static List<CellProvider> List = new List<CellProvider>()
        {
           new CellProvider(1, "Не указан",         "provider.others.ico",      "",      "",             "",     "",                 ""),
           new CellProvider(2, "МТС",               "provider.mts.ru.ico",      "*100#", "mts",          "mts",  "internet.mts.ru",  "*111*0887#"),
           new CellProvider(3, "Билайн",            "provider.beeline.ru.ico",  "*102#", "beeline",      "beeline",  "internet.beeline.ru",  "*110*10#"),
           new CellProvider(4, "Мегафон",           "provider.megafon.ru.ico",  "*100#", "gdata",        "gdata",  "internet",  "*205#"),
           new CellProvider(5, "Теле2",             "provider.tele2.ru.ico",    "*105#", "",             "",     "internet.tele2.ru",  "*201#"),
           new CellProvider(6, "Мотив",             "provider.motiv.ru.ico",    "*102#", "motiv",        "motiv", "inet.ycc.ru",  "*104*28#"),
           new CellProvider(7, "Activ",             "provider.activ.kz1.ico",   "*100#", "",             "",     "internet",  "*114#"),
           new CellProvider(8, "KCell",             "provider.kcell.kz.ico",    "*100#", "",             "",     "internet",  "*114#"),
           new CellProvider(9, "M2M Express",       "provider.m2mexpress.ico",  "*146*099#", "",         "",     "internet.emt.ee",  "*146*320#"),
        };

        /// <summary>
        /// Written to version.txt; on load, each upgrade step whose threshold is above the stored
        /// number runs, so raising this value needs a matching step in the static constructor.
        /// </summary>
        public static uint CellProvidersVersion = 2;
    }

    public class ThisAppCellProviders
    {
        const string XML_DIR_NAME = "providers";

        /// <summary>
        /// Sorted ascending by Id once the static constructor finishes; as an ObservableCollection
        /// it raises change notifications on Insert, Add and Remove.
        /// </summary>
        public static ObservableCollection<CellProvider> ProvidersColl;

        /// <summary>
        /// Runs once, before the first access to any static member, so the first caller pays for
        /// the file I/O; an exception here surfaces as TypeInitializationException.
        /// </summary>
        static ThisAppCellProviders()
        {
            string dir = GetProvidersFileDir();
            // On a fresh folder the current version is written right after seeding, so the upgrade
            // steps below see the current number and skip.
            if (!Directory.Exists(dir) || Files.IsEmptyDir(dir))
            {
                foreach (CellProvider item in CellProviderTypes.List)
                {
                    ProviderConfigSave(item);
                }

                Xmler.SaveSerialize(dir + @"\version.txt", CellProviderTypes.CellProvidersVersion);
            }

            ProvidersColl = new ObservableCollection<CellProvider>();
            if (Directory.Exists(dir))
            {
                // Only *.xml files are picked up, so version.txt is never parsed as a provider;
                // Directory.GetFiles gives no order, hence the sorted insert below.
                string[] files = Directory.GetFiles(dir, "*.xml");
                foreach (string item in files)
                {
                    // A load that yields null is skipped and adds nothing.
                    CellProvider ispPoint = (CellProvider)Xmler.LoadSerialize(item, typeof(CellProvider));
                    if (ispPoint != null)
                    {
                        // Insertion sort by Id: i walks left while the entry to its left has a
                        // larger Id. The while test uses i before the post-decrement. Example with
                        // Ids [1,3] and a new Id 2: start i=2, 3>2 so continue and i becomes 1,
                        // then 1>2 is false, so it inserts at 1 and gives [1,2,3]. An equal Id
                        // lands after the existing one, because only strictly larger Ids move it
                        // left.
                        int i = ProvidersColl.Count;
                        if (i > 0)
                        {
                            do
                            {
                                bool copare = ProvidersColl[i - 1].Id > ispPoint.Id;
                                if (!copare)
                                    break;
                            }
                            while (((i--) - 1) > 0);
                        }
                        ProvidersColl.Insert(i, ispPoint);
                    }
                }
            }

            if (Directory.Exists(dir))
            {
                // A missing version.txt counts as 0, so both upgrade steps run.
                uint version = 0;
                if (File.Exists(dir + @"\version.txt"))
                {
                    version = (uint)Xmler.LoadSerialize(dir + @"\version.txt", typeof(uint));
                }

                if (version < 1)
                {
                // Index 8 is the ninth seed entry. It gets GetNextId(), one above the current
                // largest Id, so appending keeps the collection sorted; saving overwrites any file
                // with the same Name.
                CellProvider item = CellProviderTypes.List[8];
                    CellProvider ispPoint = new CellProvider(GetNextId(), item.Name, item.IconFile,
                        item.Ussd, item.Login, item.Pass, item.Apn, item.UssdSelfNumber);
                    ProviderConfigSave(ispPoint);
                    ProvidersColl.Add(ispPoint);
                }

                // Copies UssdSelfNumber from the built-in list by position. Providers past the
                // built-in list (added by the user) keep their own.
                if (version < 2)
                {
                    // i indexes the Id-sorted collection, so entry k receives seed k's value.
                    // Every entry is re-saved, which also writes any other in-memory change to
                    // disk.
                    int i = 0;
                    foreach (CellProvider item in ProvidersColl)
                    {
                        if (i < CellProviderTypes.List.Count)
                            item.UssdSelfNumber = CellProviderTypes.List[i].UssdSelfNumber;
                        CellProvider ispPoint = item;
                        ProviderConfigSave(ispPoint);
                        i++;
                    }
                }

                // Stores the current version so finished steps do not repeat; it is rewritten even
                // when no step ran.
                Xmler.SaveSerialize(dir + @"\version.txt", CellProviderTypes.CellProvidersVersion);
            }
        }

        static string GetProvidersFileDir()
        {
            return SLibX.DirName + @"\" + XML_DIR_NAME;
        }

        static string GetProvidersFileName(string configName)
        {
            // The file is named after the provider's Name, so two providers with the same Name
            // share one file and the later save wins; the Name must be valid in a file name.
            return GetProvidersFileDir() + @"\" + configName + @".xml";
        }

        public static void ProviderConfigSave(CellProvider provider)
        {
            string dir = GetProvidersFileDir();
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            Xmler.SaveSerialize(GetProvidersFileName(provider.Name), provider);
        }

        public static void ProviderSaveVersion(CellProvider provider)
        {
            string dir = GetProvidersFileDir();
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            Xmler.SaveSerialize(GetProvidersFileName(provider.Name), provider);
        }

        /// <summary>
        /// Removes the entry from the collection, then deletes the file named by its current Name.
        /// </summary>
        public static void ProviderConfigDelete(CellProvider provider)
        {
            ProvidersColl.Remove(provider);
            Files.DeleteFile(GetProvidersFileName(provider.Name));
        }

        /// <summary>
        /// Relies on the last entry having the largest Id, which the sorted load and Id-ordered
        /// appends maintain. Example: Ids 1..9 give 10, and an empty collection gives 1.
        /// </summary>
        public static int GetNextId()
        {
            int count = ProvidersColl.Count;
            if (count < 1)
                return 1;
            return ProvidersColl[count - 1].Id + 1;
        }
    }
}
