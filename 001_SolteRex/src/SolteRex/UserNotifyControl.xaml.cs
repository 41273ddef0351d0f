/*
 * Lets the user switch SMS and voice notification on or off for one user type. Typ holds that
 * type's flag, a bit in the MaskSms and MaskVoice masks. Clicking an image flips the matching bool
 * and sets or clears that bit in the mask. Any mask change, whether from a click or a binding,
 * runs a callback that recomputes the bool from the bit. The callbacks read Typ when the mask
 * changes and Typ has no callback of its own, so Typ must be set before the masks for the images
 * to show the right state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;


namespace SolteRex
{
	/// <summary>
	/// Interaction logic for users.notify.control.xaml
	/// </summary>
	public partial class UserNotifyControl : UserControl
	{
		public static DependencyProperty TypProperty;

		public static DependencyProperty SmsProperty;
		public static DependencyProperty VoiceProperty;

		public static DependencyProperty MaskSmsProperty;
		public static DependencyProperty MaskVoiceProperty;
		public static DependencyProperty VoiceVisibilityProperty;

		public ImageSource UsrSmsPng => GuiImages.UsrSms.Source;
		public ImageSource UsrVoicePng => GuiImages.UsrVoice.Source;

		public DeviceBlockUserFlags Typ
		{
			get { return (DeviceBlockUserFlags)GetValue(TypProperty); }
			set { SetValue(TypProperty, value); }
		}

		public bool Sms
		{
			get { return (bool)GetValue(SmsProperty); }
			set { SetValue(SmsProperty, value); }
		}

		public bool Voice
		{
			get { return (bool)GetValue(VoiceProperty); }
			set { SetValue(VoiceProperty, value); }
		}

		public uint MaskSms
		{
			get { return (uint)GetValue(MaskSmsProperty); }
			set { SetValue(MaskSmsProperty, value); }
		}

		public uint MaskVoice
		{
			get { return (uint)GetValue(MaskVoiceProperty); }
			set { SetValue(MaskVoiceProperty, value); }
		}

		public Visibility VoiceVisibility
		{
			get { return (Visibility)GetValue(VoiceVisibilityProperty); }
			set { SetValue(VoiceVisibilityProperty, value); }
		}


		private static void OnMaskSmsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var mask = (uint)e.NewValue;
			(sender as UserNotifyControl).UpdateVisualSms(mask);

		}


		private static void OnMaskVoicePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var mask = (uint)e.NewValue;
			(sender as UserNotifyControl).UpdateVisualVoice(mask);
		}


		private static void OnVoiceVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var vis = (Visibility)e.NewValue;
			(sender as UserNotifyControl).UpdateVoiceVisibility(vis);
		}


		/// <summary>
		/// Only the two masks and VoiceVisibility get change callbacks; no defaults are given, so
		/// masks start at 0 and both bools at false.
		/// </summary>
		static UserNotifyControl()
		{
			TypProperty = DependencyProperty.Register("Typ", typeof(DeviceBlockUserFlags), typeof(UserNotifyControl));
			SmsProperty = DependencyProperty.Register("Sms", typeof(bool), typeof(UserNotifyControl));
			VoiceProperty = DependencyProperty.Register("Voice", typeof(bool), typeof(UserNotifyControl));
			MaskSmsProperty = DependencyProperty.Register("MaskSms", typeof(uint), typeof(UserNotifyControl), new PropertyMetadata(OnMaskSmsPropertyChanged));
			MaskVoiceProperty = DependencyProperty.Register("MaskVoice", typeof(uint), typeof(UserNotifyControl), new PropertyMetadata(OnMaskVoicePropertyChanged));
			VoiceVisibilityProperty = DependencyProperty.Register("VoiceVisibility", typeof(Visibility), typeof(UserNotifyControl), new PropertyMetadata(OnVoiceVisibilityPropertyChanged));

		}




		public UserNotifyControl()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Any image other than PART_sms counts as the voice image. Example with Typ 0x4 and
		/// MaskSms 0x1: a click turns Sms on, MaskSms becomes 0x5, and the mask callback then
		/// confirms Sms from the set bit.
		/// </summary>
		private void ImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is Image)
			{
				if (sender == PART_sms)
				{
					Sms = !Sms;

					if (Sms)
					{
						MaskSms |= (uint)Typ;
					}
					else
					{
						MaskSms &= ~((uint)Typ);
					}
				}
				else
				{
					Voice = !Voice;

					if (Voice)
					{
						MaskVoice |= (uint)Typ;
					}
					else
					{
						MaskVoice &= ~((uint)Typ);
					}
				}
			}
		}



		/// <summary>
		/// Sms becomes true exactly when Typ's bit is set in the mask, so a zero Typ always gives
		/// false.
		/// </summary>
		private void UpdateVisualSms(uint mask)
		{
			if ((mask & (uint)Typ) != 0)
			{
				Sms = true;
			}
			else
			{
				Sms = false;
			}
		}


		private void UpdateVisualVoice(uint mask)
		{
			if ((mask & (uint)Typ) != 0)
			{
				Voice = true;
			}
			else
			{
				Voice = false;
			}
		}


		private void UpdateVoiceVisibility(Visibility vis)
		{
			VoiceVisibility = vis;
		}


	}
}
