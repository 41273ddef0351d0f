// The real icons are not in the repository: every image here is the same blank placeholder
// (a transparent 16x16 bitmap made in code) standing for the missing icon of that name.
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace SolteRex
{
	/// <summary>
	/// Icons of the windows. Callers take the Source of an icon; each access gives a new Image, so
	/// no window shares an element with another.
	/// </summary>
	public static class GuiImages
	{
		private const int Size = 16;

		/// <summary>
		/// Transparent, frozen, so any thread may use it.
		/// </summary>
		private static readonly ImageSource _blank = CreateBlank();


		private static ImageSource CreateBlank()
		{
			int stride = Size * 4;
			// The new pixel array is all zero, and in Bgra32 a zero alpha byte makes each pixel
			// fully transparent. 96 dpi on both axes keeps the displayed size at 16 by 16
			// device-independent units. The palette is null because Bgra32 needs none.
			BitmapSource bitmap = BitmapSource.Create(Size, Size, 96, 96, PixelFormats.Bgra32, null, new byte[stride * Size], stride);
			// Freezing makes the bitmap read-only, so elements on any thread can share this single
			// instance without copying it.
			bitmap.Freeze();
			// Callers get the frozen bitmap, which can no longer be changed.
			return bitmap;
		}


		/// <summary>
		/// A WPF element can have only one parent, so this builds a new Image on each call; every
		/// Image shares the frozen _blank as its Source.
		/// </summary>
		private static Image Placeholder()
		{
			// The Image takes no explicit size, so it sizes itself from the 16 by 16 Source.
			return new Image { Source = _blank };
		}


		/// <summary>
		/// Icon of a radio sensor by its type code (LTyp).
		/// </summary>
		public static ImageSource GetLiviIconBySensor(ushort sensorTyp)
		{
			// The type code is not used: every sensor type gets the same shared bitmap. This
			// returns the ImageSource itself rather than an Image, so no element is created.
			return _blank;
		}


		#region Buttons

		/// <summary>
		/// Each getter calls Placeholder, so reading the same property twice gives two different
		/// Image objects. A caller that must reuse one element has to keep the first result.
		/// </summary>
		public static Image IconAdd => Placeholder();
		public static Image IconDelete => Placeholder();
		public static Image IconNext => Placeholder();
		public static Image IconOpen => Placeholder();
		public static Image IconPlayerPause => Placeholder();
		public static Image IconPlayerPlay => Placeholder();
		public static Image IconPrevious => Placeholder();
		public static Image IconRefresh => Placeholder();
		public static Image IconSave => Placeholder();

		#endregion


		#region Signal level and noise

		/// <summary>
		/// These return a new Image over the shared bitmap on each read, like the button icons.
		/// </summary>
		public static Image Lvl020 => Placeholder();
		public static Image Lvl040 => Placeholder();
		public static Image Lvl060 => Placeholder();
		public static Image Lvl080 => Placeholder();
		public static Image Lvl100 => Placeholder();
		public static Image Noise020 => Placeholder();
		public static Image Noise040 => Placeholder();
		public static Image Noise060 => Placeholder();
		public static Image Noise080 => Placeholder();
		public static Image Noise100 => Placeholder();

		#endregion


		#region Zones (shleifs) and their modes

		/// <summary>
		/// Each read creates a new element, so the same icon can go into several windows or list
		/// rows at once.
		/// </summary>
		public static Image ShlBirp => Placeholder();
		public static Image ShlFire => Placeholder();
		public static Image ShlFireOne => Placeholder();
		public static Image ShlFireOneSmoke => Placeholder();
		public static Image ShlFireTwoHot => Placeholder();
		public static Image ShlFireTwoSmoke => Placeholder();
		public static Image ShlGasLeak => Placeholder();
		public static Image ShlGuard => Placeholder();
		public static Image ShlGuardAlways => Placeholder();
		public static Image ShlGuardAuto => Placeholder();
		public static Image ShlGuardNight => Placeholder();
		public static Image ShlGuardPause => Placeholder();
		public static Image ShlGuardQuick => Placeholder();
		public static Image ShlGuardQuiet => Placeholder();
		public static Image ShlGuardSched => Placeholder();
		public static Image ShlInvert => Placeholder();
		public static Image ShlKlava => Placeholder();
		public static Image ShlKts => Placeholder();
		public static Image ShlKtsAlarmLongPress => Placeholder();
		public static Image ShlKtsAlarmShortPress => Placeholder();
		public static Image ShlKtsModeOnOff => Placeholder();
		public static Image ShlKtsModeOnOffForce => Placeholder();
		public static Image ShlLink => Placeholder();
		public static Image ShlMinipig => Placeholder();
		public static Image ShlOutlet => Placeholder();
		public static Image ShlRadioRouter => Placeholder();
		public static Image ShlRadioSiren => Placeholder();
		public static Image ShlRelay => Placeholder();
		public static Image ShlRfid => Placeholder();
		public static Image ShlRfidModeOnKeyless => Placeholder();
		public static Image ShlRfidPerimeter => Placeholder();
		public static Image ShlSuppress => Placeholder();
		public static Image ShlTech => Placeholder();
		public static Image ShlWaterLeak => Placeholder();

		#endregion


		#region Outputs

		/// <summary>
		/// These behave like the other icons: a fresh Image per read.
		/// </summary>
		public static Image OutConst => Placeholder();
		public static Image OutPulse => Placeholder();
		public static Image OutSoundEnter => Placeholder();
		public static Image OutSoundExit => Placeholder();

		#endregion


		#region Users and key fobs

		/// <summary>
		/// These behave like the other icons: a fresh Image per read, with _blank as Source.
		/// </summary>
		public static Image KeyFob => Placeholder();
		public static Image UsrSms => Placeholder();
		public static Image UsrUser => Placeholder();
		public static Image UsrUserGreen => Placeholder();
		public static Image UsrVoice => Placeholder();

		#endregion
	}
}
