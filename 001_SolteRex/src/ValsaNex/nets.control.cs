namespace ValsaNex {
    
    
    public partial class NetsControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        internal ValsaNex.NetsControl netsControlName;
        
        internal System.Windows.Controls.ListView PART_listView;
        
        internal System.Windows.Controls.GridView PART_gridView;
        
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
            System.Uri resourceLocater = new System.Uri("/ValsaNex;component/controls/config/nets.control.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.netsControlName = ((ValsaNex.NetsControl)(target));
            return;
            case 2:
            this.PART_listView = ((System.Windows.Controls.ListView)(target));
            
            #line 11 "..\..\..\controls\config\nets.control.xaml"
            this.PART_listView.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.listViewReRiseEvent_PreviewMouseWheel);
            
            #line default
            #line hidden
            return;
            case 3:
            this.PART_gridView = ((System.Windows.Controls.GridView)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
