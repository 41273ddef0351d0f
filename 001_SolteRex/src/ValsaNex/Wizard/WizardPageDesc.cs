/*
 * One wizard page entry, read as a list from the pages XML resource.
 */
using System;

namespace ValsaNex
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
