/*
 * Hosts the per-section settings editors for one device model and decides which sections are
 * shown. Assigning Model first clears the guard, SHL, output, nets and temperature editors. It
 * then hands the model to the editors that apply and sets each expander's visibility from the
 * device type and from which config blocks are present. IsForExtensionDevice must be set before
 * Model, because the setter reads it. Load later re-pushes the current model into the nets,
 * temperature and voice-menu editors on the UI thread so they rebuild from the current config.
 */
namespace ValsaNex {
    
    
    public partial class ConfigControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public static System.Windows.DependencyProperty ModelProperty;
        
        /// <summary>
        /// Side effects run only when this CLR setter is used from code; a binding or a direct
        /// SetValue stores the value without touching the child editors.
        /// </summary>
        public SolteRex.MirevelDeviceModel Model {
            get {
                return ((SolteRex.MirevelDeviceModel)(this.GetValue(ValsaNex.ConfigControl.ModelProperty)));
            }
            set {
                this.SetValue(ValsaNex.ConfigControl.ModelProperty, value);
                // Every child is cleared first, so an editor that is skipped below, such as guard
                // in extension mode, does not keep showing a previous device.
                this.PART_guardControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_shlControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_outputControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_netsControl.Model = default(SolteRex.MirevelDeviceModel);
                this.PART_tempControl.Model = default(SolteRex.MirevelDeviceModel);
                // On null the children stay cleared and every expander keeps its current
                // visibility.
                if ((value != default(SolteRex.MirevelDeviceModel))) {
                    // In extension mode only the SHL and output editors get the model, and those
                    // two are switched into extension mode before they receive it.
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
                        // The SHL section is hidden when the config has no SHL block or the device
                        // is MS_U_ETHERNET, even if that device has the block.
                        if (((value.Config.BlockShls == null) 
                                    || (value.Typ == SolteRex.MirevelDeviceTyp.MS_U_ETHERNET))) {
                            this.PART_expanderShls.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else {
                            this.PART_expanderShls.Visibility = System.Windows.Visibility.Visible;
                        }
                        // Outputs stay visible if either output block exists; they are hidden only
                        // when both are null.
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
        
        /// <summary>
        /// The property is registered without metadata, so its default is null and no change
        /// callback runs.
        /// </summary>
        static ConfigControl() {
            ValsaNex.ConfigControl.ModelProperty = System.Windows.DependencyProperty.Register("Model", typeof(SolteRex.MirevelDeviceModel), typeof(ConfigControl));
        }
        
        public ConfigControl() {
            this.IsForExtensionDevice = false;
            this.InitializeComponent();
        }
        
        public void Load() {
            // Dispatcher.Invoke runs the body on the UI thread and waits for it, so Load can be
            // called from another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => {
                    this.PART_guardControl.Refresh();
                    this.PART_shlControl.PART_listViewShl.Items.Refresh();
                    this.PART_outputControl.RunUIUpdateTimer();
                    SolteRex.MirevelDeviceModel model = this.Model;
                    // Setting null and then the model forces each child's Model setter to run
                    // again even when the model object is unchanged. For example, NetsControl
                    // rebuilds its rows and columns from the current config.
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
        
        /// <summary>
        /// Handles the control's Loaded event by refreshing the guard editor.
        /// </summary>
        private void configControlName_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.PART_guardControl.Refresh();
        }
    }
}
