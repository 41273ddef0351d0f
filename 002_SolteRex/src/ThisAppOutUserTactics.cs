/*
 * Keeps a process-wide list of output tactic templates, each a DeviceBlockOutput2, backed by one
 * XML file per TacticName in an "out" folder under SLibX.DirName. The static constructor first
 * ensures five built-in templates exist, rebuilding each from defaults and writing it to disk,
 * then adds every other template file found in the folder. GetTemplateNameBySettings finds which
 * template an output's settings match. Output2ConfigSave writes a template under its name, and
 * Output2ConfigDelete removes it from the list and the disk.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace SolteRex
{
    public class ThisAppOutUserTactics
    {
        private const string XML_DIR_NAME = "out";

        /// <summary>
        /// The built-in templates are added first, so the first-match search in
        /// GetTemplateNameBySettings checks them before any custom template.
        /// </summary>
        public static ObservableCollection<DeviceBlockOutput2> BlockOutput2Coll;

        static ThisAppOutUserTactics()
        {
            BlockOutput2Coll = new ObservableCollection<DeviceBlockOutput2>();

            // For these five names the helper skips the disk search, so each is rebuilt from
            // defaults and saved over its file on every start.
            LoadOutUserTacticCreateIfNotExist("Не настроена");
            LoadOutUserTacticCreateIfNotExist("Технологическая");
            LoadOutUserTacticCreateIfNotExist(Attributes.ToText(OutputTactic.Siren));
            LoadOutUserTacticCreateIfNotExist("Неисправность");
            LoadOutUserTacticCreateIfNotExist("Тревога");

            // The saves above create the folder if it is missing, so on a normal start this scan
            // runs and also meets the five built-in files. The name filter below skips those files
            // so they are not listed twice; files that load as null are skipped too.
            string dirName = GetOutput2FileDir();
            if (Directory.Exists(dirName))
            {
                var fileCollection = Directory.GetFiles(dirName, "*.xml");
                foreach (string fileName in fileCollection)
                {
                    var blockOutput2 = (DeviceBlockOutput2)Xmler.LoadSerialize(fileName, typeof(DeviceBlockOutput2));
                    if (blockOutput2 != null)
                    {
                        if (!(blockOutput2.TacticName == "Не настроена" ||
                              blockOutput2.TacticName == "Технологическая" ||
                              blockOutput2.TacticName == Attributes.ToText(OutputTactic.Siren) ||
                              blockOutput2.TacticName == "Неисправность" ||
                              blockOutput2.TacticName == "Тревога"))
                        {
                            BlockOutput2Coll.Add(blockOutput2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the TacticName of the first template in list order that matches the output under
        /// IsSameOutputs2 for the given type. Outputs whose Tactic is not UserReaction, or that
        /// match nothing, get the UserReaction text.
        /// </summary>
        public static string GetTemplateNameBySettings(MirevelDeviceTyp devTyp, DeviceBlockOutput2 blockOutput2)
        {
            if (blockOutput2.Tactic == OutputTactic.UserReaction)
            {
                foreach (var item in BlockOutput2Coll)
                {
                    if (item.IsSameOutputs2(devTyp, blockOutput2))
                    {
                        // Checking in both directions makes the match mutual, so a template is not
                        // reported when only one side considers the other equal.
                        if (blockOutput2.IsSameOutputs2(devTyp, item))
                        {
                            return item.TacticName;
                        }
                    }
                }
            }
            return Attributes.ToText(OutputTactic.UserReaction);
        }

        private static string GetOutput2FileDir()
        {
            // A template named X is therefore stored as the file X.xml inside the out folder under
            // SLibX.DirName.
            string dirName = SLibX.DirName + "\\" + XML_DIR_NAME;
            return dirName;
        }

        private static string GetOutput2FileName(string configName)
        {
            string result = GetOutput2FileDir() + "\\" + configName + ".xml";
            return result;
        }

        /// <summary>
        /// Creates the folder on first use and writes the template under its TacticName, replacing
        /// any file of that name; the in-memory list is not changed.
        /// </summary>
        public static void Output2ConfigSave(DeviceBlockOutput2 blockOutput2)
        {
            string dirName = GetOutput2FileDir();
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            Xmler.SaveSerialize(GetOutput2FileName(blockOutput2.TacticName), blockOutput2);
        }

        /// <summary>
        /// Removes the instance from the list and deletes the file named from its current
        /// TacticName, so a template renamed after saving leaves its old file in place.
        /// </summary>
        public static void Output2ConfigDelete(DeviceBlockOutput2 blockOutput2)
        {
            BlockOutput2Coll.Remove(blockOutput2);
            Files.DeleteFile(GetOutput2FileName(blockOutput2.TacticName));
        }

        /// <summary>
        /// Adds a template with the given name to the list. For a name other than the five
        /// built-ins, it first adds the first matching file from the folder and returns without
        /// saving. Otherwise, or when no file matches, it builds a template from Factory, applies
        /// the preset for a built-in name, lists it and saves it.
        /// </summary>
        public static void LoadOutUserTacticCreateIfNotExist(string configName)
        {
            DeviceBlockOutput2 blockOutput2 = null;

            string dirName = GetOutput2FileDir();
            if (Directory.Exists(dirName))
            {
                if (configName != "Не настроена" && configName != "Технологическая" && configName != Attributes.ToText(OutputTactic.Siren) && configName != "Неисправность" && configName != "Тревога")
                {
                    var fileCollection = Directory.GetFiles(dirName, "*.xml");
                    foreach (string fileName in fileCollection)
                    {
                        blockOutput2 = (DeviceBlockOutput2)Xmler.LoadSerialize(fileName, typeof(DeviceBlockOutput2));
                        if (blockOutput2 != null)
                        {
                            if (blockOutput2.TacticName == configName)
                            {
                                BlockOutput2Coll.Add(blockOutput2);
                                return;
                            }
                        }
                    }
                }
            }
            
            blockOutput2 = new DeviceBlockOutput2();
            blockOutput2.Factory();
            blockOutput2.TacticName = configName;
            // Each preset is applied first, and Tactic is then overwritten with UserReaction, the
            // tactic GetTemplateNameBySettings requires of the output being looked up.
            if (blockOutput2.TacticName == "Не настроена")
            {
                blockOutput2.Tactic = OutputTactic.UserReaction;
            }
            else if (blockOutput2.TacticName == "Технологическая")
            {
                blockOutput2.ApplyTactic(OutputTactic.TechReaction);
                blockOutput2.Tactic = OutputTactic.UserReaction;
            }
            else if (blockOutput2.TacticName == Attributes.ToText(OutputTactic.Siren))
            {
                blockOutput2.ApplyTactic(OutputTactic.Siren);
                blockOutput2.Tactic = OutputTactic.UserReaction;
            }
            else if (blockOutput2.TacticName == "Неисправность")
            {
                blockOutput2.ApplyTactic(OutputTactic.Fault);
                blockOutput2.Tactic = OutputTactic.UserReaction;
            }
            else if (blockOutput2.TacticName == "Тревога")
            {
                blockOutput2.ApplyTactic(OutputTactic.UserReaction);
                // This built-in fills 8 activation slots, 6 deactivation slots and 3
                // always-deactivation slots with fixed event indices; slots not assigned here keep
                // what Factory and ApplyTactic left in them.
                blockOutput2.EvActivation[0] = (ushort)IndexEvents.index_884_868;
                blockOutput2.EvActivation[1] = (ushort)IndexEvents.index_885_869;
                blockOutput2.EvActivation[2] = (ushort)IndexEvents.index_886_870;
                blockOutput2.EvActivation[3] = (ushort)IndexEvents.index_966_930;
                blockOutput2.EvActivation[4] = (ushort)IndexEvents.index_931_915;
                blockOutput2.EvActivation[5] = (ushort)IndexEvents.index_976_940;
                blockOutput2.EvActivation[6] = (ushort)IndexEvents.index_978_942;
                blockOutput2.EvActivation[7] = (ushort)IndexEvents.index_980_944;
                blockOutput2.EvDeactivation[0] = (ushort)IndexEvents.index_919_903;
                blockOutput2.EvDeactivation[1] = (ushort)IndexEvents.index_967_931;
                blockOutput2.EvDeactivation[2] = (ushort)IndexEvents.index_932_916;
                blockOutput2.EvDeactivation[3] = (ushort)IndexEvents.index_977_941;
                blockOutput2.EvDeactivation[4] = (ushort)IndexEvents.index_979_943;
                blockOutput2.EvDeactivation[5] = (ushort)IndexEvents.index_981_945;
                blockOutput2.EvDeactivationAlways[0] = (ushort)IndexEvents.index_778_762;
                blockOutput2.EvDeactivationAlways[1] = (ushort)IndexEvents.index_897_881;
                blockOutput2.EvDeactivationAlways[2] = (ushort)IndexEvents.index_896_880;
            }
            // Reached for every built-in name and for a custom name with no matching file, so the
            // new template is both listed and written to disk.
            BlockOutput2Coll.Add(blockOutput2);
            Output2ConfigSave(blockOutput2);
        }
    }
}
