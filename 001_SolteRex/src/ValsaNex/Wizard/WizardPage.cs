using System.Windows.Controls;

namespace ValsaNex.Wizard
{
    /// <summary>
    /// Base for every wizard page; SetData is called after each navigation with the shared
    /// WizardData.
    /// </summary>
    public abstract class WizardPage : Page
    {
        public WizardData Data;
        public abstract void SetData(WizardData data);
    }
}
