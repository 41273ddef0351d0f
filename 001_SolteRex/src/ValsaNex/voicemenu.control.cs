namespace ValsaNex {
    
    
    public partial class VoiceMenuControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal ValsaNex.VoiceMenuControl voiceMenuControlName;
        
        internal System.Windows.Controls.ComboBox PART_comboBoxAccess;
        
        internal System.Windows.Controls.ComboBox PART_comboBoxHungEof;
        
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ValsaNex;component/controls/config/voicemenu.control.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.voiceMenuControlName = ((ValsaNex.VoiceMenuControl)(target));
            return;
            case 2:
            this.PART_comboBoxAccess = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 3:
            this.PART_comboBoxHungEof = ((System.Windows.Controls.ComboBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
