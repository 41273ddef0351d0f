using System;

namespace ValsaNex.Wizard
{
    [Serializable]
    public class WizardPageDesc
    {
        public int Index;
        public string Title;
        public string Uri;
        public string Todo;
    }
}
