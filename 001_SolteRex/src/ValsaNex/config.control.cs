namespace ValsaNex {
    
    
    public partial class ConfigControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public static System.Windows.DependencyProperty ModelProperty;
        
        internal ValsaNex.ConfigControl configControlName;
        
        internal System.Windows.Controls.ScrollViewer scrollViewer1;
        
        internal System.Windows.Controls.Expander PART_expanderGuard;
        
        internal ValsaNex.GuardControl PART_guardControl;
        
        internal System.Windows.Controls.Expander PART_expanderShls;
        
        internal SolteRex.ShlControl PART_shlControl;
        
        internal System.Windows.Controls.Expander PART_expanderVoiceMenu;
        
        internal ValsaNex.VoiceMenuControl PART_voiceMenuControl;
        
        internal System.Windows.Controls.Expander PART_expanderOuts;
        
        internal SolteRex.OutControl PART_outputControl;
        
        internal System.Windows.Controls.Expander PART_expanderNets;
        
        internal ValsaNex.NetsControl PART_netsControl;
        
        internal System.Windows.Controls.Expander PART_expanderTemp;
        
        internal SolteRex.TempControl PART_tempControl;
        
        private bool _contentLoaded;
        
        public SolteRex.MirevelDeviceModel Model {
            get {
                return ((SolteRex.MirevelDeviceModel)(this.GetValue(ValsaNex.ConfigControl.ModelProperty)));
            }
            set {
                this.SetValue(ValsaNex.ConfigControl.ModelProperty, value);
                this.PART_guardControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_shlControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_outputControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_netsControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_tempControl.Model = default(SolteRex.MirevelDeviceModel);
                if ((value != default(SolteRex.MirevelDeviceModel))) {
                    if (this.IsForExtensionDevice) {
                        this.PART_shlControl.IsForExtensionDevice = true;
                        this.PART_outputControl.IsForExtensionDevice = true;
                        this.PART_shlControl.Model = value;
                        this.PART_outputControl.Model = value;
                        this.PART_expanderGuard.Visibility = System.Windows.Visibility.Collapsed;
                        this.PART_expanderShls.Visibility = System.Windows.Visibility.Visible;
                        this.PART_expanderVoiceMenu.Visibility = System.Windows.Visibility.Collapsed;
                        this.PART_expanderOuts.Visibility = System.Windows.Visibility.Visible;
                        this.PART_expanderNets.Visibility = System.Windows.Visibility.Collapsed;
                        this.PART_expanderTemp.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else {
                        this.PART_guardControl.Model = value;
                        this.PART_shlControl.Model = value;
                        this.PART_outputControl.Model = value;
                        this.PART_netsControl.Model = value;
                        this.PART_tempControl.Model = value;
                        if (((value.Config.BlockShls == null) 
                                    || (value.Typ == SolteRex.MirevelDeviceTyp.MS_U_ETHERNET))) {
                            this.PART_expanderShls.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else {
                            this.PART_expanderShls.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (((value.Config.BlockOutputs == null) 
                                    && (value.Config.BlockOutputs2 == null))) {
                            this.PART_expanderOuts.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else {
                            this.PART_expanderOuts.Visibility = System.Windows.Visibility.Visible;
                        }
                        if ((value.Config.BlockDallas == null)) {
                            this.PART_expanderTemp.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else {
                            this.PART_expanderTemp.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }
        
        public bool IsForExtensionDevice {
            get;
            set;
        }
        
        static ConfigControl() {
            ValsaNex.ConfigControl.ModelProperty = System.Windows.DependencyProperty.Register("Model", typeof(SolteRex.MirevelDeviceModel), typeof(ConfigControl));
        }
        
        public ConfigControl() {
            this.IsForExtensionDevice = false;
            this.InitializeComponent();
        }
        
        public void Load() {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                    this.PART_guardControl.Refresh();
                    this.PART_shlControl.PART_listViewShl.Items.Refresh();
                    this.PART_outputControl.RunUIUpdateTimer();
                    SolteRex.MirevelDeviceModel model = this.Model;
                    this.PART_netsControl.Model = null;
                    this.PART_tempControl.Model = null;
                    this.PART_voiceMenuControl.Model = null;
                    if ((model != null)) {
                        this.PART_netsControl.Model = model;
                        this.PART_tempControl.Model = model;
                        this.PART_voiceMenuControl.Model = model;
                    }
                }));
        }
        
        private void configControlName_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.PART_guardControl.Refresh();
        }
        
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
            System.Uri resourceLocater = new System.Uri("/ValsaNex;component/controls/config/config.control.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.configControlName = ((ValsaNex.ConfigControl)(target));
            
            #line 11 "..\..\..\controls\config\config.control.xaml"
            this.configControlName.Loaded += new System.Windows.RoutedEventHandler(this.configControlName_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.scrollViewer1 = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 3:
            this.PART_expanderGuard = ((System.Windows.Controls.Expander)(target));
            return;
            case 4:
            this.PART_guardControl = ((ValsaNex.GuardControl)(target));
            return;
            case 5:
            this.PART_expanderShls = ((System.Windows.Controls.Expander)(target));
            return;
            case 6:
            this.PART_shlControl = ((SolteRex.ShlControl)(target));
            return;
            case 7:
            this.PART_expanderVoiceMenu = ((System.Windows.Controls.Expander)(target));
            return;
            case 8:
            this.PART_voiceMenuControl = ((ValsaNex.VoiceMenuControl)(target));
            return;
            case 9:
            this.PART_expanderOuts = ((System.Windows.Controls.Expander)(target));
            return;
            case 10:
            this.PART_outputControl = ((SolteRex.OutControl)(target));
            return;
            case 11:
            this.PART_expanderNets = ((System.Windows.Controls.Expander)(target));
            return;
            case 12:
            this.PART_netsControl = ((ValsaNex.NetsControl)(target));
            return;
            case 13:
            this.PART_expanderTemp = ((System.Windows.Controls.Expander)(target));
            return;
            case 14:
            this.PART_tempControl = ((SolteRex.TempControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
