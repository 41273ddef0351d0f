/*
 * Loads, looks up, saves and deletes XML device templates kept in one folder per device type and
 * template kind. The constructor deserializes every *.xml file in that folder into Models. Save
 * and Delete build file paths from the model's type, template kind and TemplateName through the
 * same path helper the constructor uses.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using SolteRex;

namespace SolteRex
{
    public class MirevelTemplatesManager : ModuleNotifyBase
    {

        private SortableObservableCollection<MirevelDeviceModel> _models;
        public SortableObservableCollection<MirevelDeviceModel> Models
        {
            get { return _models; }
            set { _models = value; }
        }

        private MirevelDeviceModel _current;
        public MirevelDeviceModel Current
        {
            get { return _current; }
            set { _current = value; }
        }

        private string XML_DIR_NAME = "templates";

        public MirevelTemplatesManager(MirevelDeviceTyp devTyp, DeviceTreeItemTyp templateTyp)
        {
            _current = null;
            _models = new SortableObservableCollection<MirevelDeviceModel>();

            // An unsupported template kind yields an empty path, which Directory.Exists reports as
            // missing, so Models stays empty.
            string dirName = GetTemplateFileDir(devTyp, templateTyp);
            if (Directory.Exists(dirName) == false)
                return;

            string[] files = Directory.GetFiles(dirName, "*.xml");
            foreach (string fileName in files) {
                // Files for which Xmler returns null are skipped. Each loaded model gets the
                // general post-deserialize step and then the template-specific one, in that order.
                MirevelDeviceModel model = (MirevelDeviceModel)Xmler.LoadSerialize(fileName, typeof(MirevelDeviceModel));
                if (model != null) {
                    model.ProcessAfterDeserialize();
                    model.ProcessAfterDeserializeTemplate();
                    _models.Add(model);
                }
            }
        }

        /// <summary>
        /// Builds DirName\templates\&lt;device type description&gt;\&lt;kind subfolder&gt;. Any
        /// kind other than the four listed returns an empty string.
        /// </summary>
        private string GetTemplateFileDir(MirevelDeviceTyp devTyp, DeviceTreeItemTyp templateTyp)
        {
            string s = "";
            switch (templateTyp) {
                case DeviceTreeItemTyp.Sti:  s="sti";  break;
                case DeviceTreeItemTyp.Razdel:  s="razdel";  break;
                case DeviceTreeItemTyp.Rcd:  s="rcd";  break;
                case DeviceTreeItemTyp.Module:  s="module";  break;
                default: 
                    return "";
            }
            return SLibX.DirName + "\\" + XML_DIR_NAME + "\\" + MirevelDevices.GetDesc(devTyp) + "\\" + s;
        }

        private string GetTemplateFileName(MirevelDeviceModel model)
        {
            return GetTemplateFileDir(model.Typ, model.TemplateTyp) + "\\" + model.TemplateName + ".xml";
        }

        /// <summary>
        /// Linear scan with case-sensitive string equality; returns the first match or null.
        /// </summary>
        public MirevelDeviceModel Search(string templateName)
        {
            foreach(MirevelDeviceModel m in _models) {
                if (m.TemplateName == templateName)
                    return m;
            }
            return null;
        }

        /// <summary>
        /// Writes only the file, asking before it overwrites an existing one; Models is not changed
        /// here.
        /// </summary>
        public void Save(MirevelDeviceModel model)
        {
            if (model == null)
                return;

            string dirName = GetTemplateFileDir(model.Typ, model.TemplateTyp);
            if (Directory.Exists(dirName) == false)
                Directory.CreateDirectory(dirName);
            string fileName = GetTemplateFileName(model);
            if (File.Exists(fileName)) {
                if (WindowMessageBox.ShowQuestion(Application.Current.FindResource("template").ToString() + " '" + model.TemplateName + "' " + Application.Current.FindResource("alreadyExistsOverwrite").ToString()) == MessageBoxResult.No)
                    return;
            }

            Xmler.SaveSerialize(fileName, model);
        }

        /// <summary>
        /// Removes the first template with this name from Models and deletes its file; returns
        /// false when no template matches.
        /// </summary>
        public bool Delete(string templateName)
        {
            MirevelDeviceModel model = Search(templateName);
            if (model != null) {
                _models.Remove(model);
                Files.DeleteFile(GetTemplateFileName(model));
                return true;
            }
            return false;
        }

    }


}
