/*
 * Binds two voice-menu combo boxes to the Access and HungEof bytes of the device's BlockSti.
 * Assigning Model points both boxes' DataContext at this control when a model is present and
 * clears it otherwise. Setters write through to BlockSti and mark it dirty, and getters read it
 * fresh from Model each time.
 */
using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    public partial class VoiceMenuControl : System.Windows.Controls.UserControl
    {
        #region Private Fields

        #endregion

        #region Public properties

        public static DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(MirevelDeviceModel), typeof(VoiceMenuControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                // Clearing first makes a non-null assignment change DataContext even though it is
                // the same control, so the combo bindings read the new model's values.
                PART_comboBoxAccess.DataContext = null;
                PART_comboBoxHungEof.DataContext = null;
                if (value != null)
                {
                    PART_comboBoxAccess.DataContext = this;
                    PART_comboBoxHungEof.DataContext = this;
                }
            }
        }

        /// <summary>
        /// Raises no change notification; a value changed elsewhere shows only after Model is
        /// assigned again. Without a model or BlockSti the getter returns 0 and the setter does
        /// nothing.
        /// </summary>
        public byte Access
        {
            set
            {   
                MirevelDeviceModel model = Model;
                if ((model != null) && (model.Config.BlockSti != null))
                {
                    model.Config.BlockSti.Access = value;
                    model.Config.BlockSti.IsDirty = true;
                }
            }
            
            get 
            {
                MirevelDeviceModel model = Model;
                if ((model != null) && (model.Config.BlockSti != null))
                    return model.Config.BlockSti.Access;
                return 0;
            }
        }

        /// <summary>
        /// HungEof follows the same rules as Access.
        /// </summary>
        public byte HungEof
        {
            set
            {
                MirevelDeviceModel model = Model;
                if ((model != null) && (model.Config.BlockSti != null))
                {
                    model.Config.BlockSti.HungEof = value;
                    model.Config.BlockSti.IsDirty = true;
                }
            }

            get
            {
                MirevelDeviceModel model = Model;
                if ((model != null) && (model.Config.BlockSti != null))
                    return model.Config.BlockSti.HungEof;
                return 0;
            }
        }
        #endregion

        #region Constructors

        public VoiceMenuControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
