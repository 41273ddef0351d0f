using System.Windows.Controls;

namespace ValsaNex
{
    /// <summary>
    /// Base for every wizard page; SetData is called after each navigation with the shared
    /// WizardData.
    /// </summary>
    public abstract class WizardPage : Page
    {
        public WizardData Data;
        public abstract void SetData(WizardData data);

        /// <summary>
        /// Copies into Data what the page still holds only in its controls. Finish calls it on the
        /// page shown, since the model is built while that page is still loaded.
        /// </summary>
        public virtual void SaveData()
        {
        }
    }
}
