/*
 * Edits one user entry in a modal dialog. The caller fills the public fields after construction,
 * and Window_Loaded copies them into the controls and collapses options whose Visible flag is
 * false. OK copies the edited values back and closes with DialogResult true. UpdateLinkTitle
 * builds the access-key link text from Ident, DevTyp and RomId, or from RomIds in four-key mode,
 * and the link opens WindowIdent with the same callback to edit the key.
 */
namespace SolteRex
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;

	using System.Collections.Generic;



	/// <summary>
	/// Логика взаимодействия для Window.User.xaml
	/// </summary>
	public partial class WindowUser : Window
	{
		/// <summary>
		/// When this is null the key cannot be edited here: the clear-key button is hidden and the
		/// link only shows a hint.
		/// </summary>
		public ReadKeyCommandHandler _callback;

		public IdentTyp Ident;
		public string Phone;
		public string Phone2;
		public string UserName;
		public byte[] RomId;

		/// <summary>
		/// This list is read only when IsFourKeysVisible is true, and it must then be non-null,
		/// with each entry tested as a 64-bit value.
		/// </summary>
		public List<byte[]> RomIds;

		public string Pass;
		public string TitleAccessUser;
		public MirevelDeviceTyp DevTyp;
		public string ServCode;
		
		/// <summary>
		/// Each Visible flag decides whether Window_Loaded shows the matching option. Each Checked
		/// flag is that option's initial state and, after OK, its result.
		/// </summary>
		public bool IsAdminVisible;
		public bool IsAdminChecked;

		public bool IsSmsForPcnVisible;
		public bool IsSmsForPcnChecked;

		public bool IsGetSMSFromOperatorVisible;
		public bool IsGetSMSFromOperatorChecked;

		public bool IsTwophonesVisible;
		
		public bool IsTimeInSMSVisible;
		public bool IsTimeInSMSChecked;
		
		/// <summary>
		/// The constructor does not set this flag, so it stays false unless the caller sets it
		/// before showing the window.
		/// </summary>
		public bool IsFourKeysVisible;


		public WindowUser(ReadKeyCommandHandler callback)
		{
			_callback = callback;

			InitializeComponent();

			Image image1 = new Image();
			image1.Source = GuiImages.IconDelete.Source;
			button5.Content = image1;

			Image image2 = new Image();
			image2.Source = GuiImages.IconDelete.Source;
			button1.Content = image2;

			Image image3 = new Image();
			image3.Source = GuiImages.IconDelete.Source;
			button2.Content = image3;

			Image image4 = new Image();
			image4.Source = GuiImages.IconDelete.Source;
			button3.Content = image4;

			Image image5 = new Image();
			image5.Source = GuiImages.IconDelete.Source;
			button4.Content = image5;

			if (_callback == null)
				button3.Visibility = Visibility.Hidden;

			this.Owner = Program.CurrentWindow;


			// With DevTyp set to Unknow, UpdateLinkTitle takes its generic branch, and every
			// optional checkbox starts hidden and unchecked.
			DevTyp = MirevelDeviceTyp.Unknow;
			ServCode = "";

			IsAdminVisible = false;
			IsAdminChecked = false;
			IsSmsForPcnVisible = false;
			IsSmsForPcnChecked = false;
			IsGetSMSFromOperatorVisible = false;
			IsGetSMSFromOperatorChecked = false;

			IsTwophonesVisible = false;
			IsTimeInSMSVisible = false;
			IsTimeInSMSChecked = false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// This runs after the caller's field assignments, so values set between construction
			// and ShowDialog reach the controls.
			textEditPhone.Text = Phone;
			textEditPhone2.Text = Phone2;
			textBoxNameUser.Text = UserName;
			textEditPass.Text = Pass;


			UpdateLinkTitle();

			if (IsAdminVisible == false)
				PART_checkBoxAdmin.Visibility = Visibility.Collapsed;
			// The checked state is applied even when the box is collapsed, so OK returns it
			// unchanged.
			PART_checkBoxAdmin.IsChecked = IsAdminChecked;

			if (IsTimeInSMSVisible == false)
				PART_checkBoxTimeInSms.Visibility = Visibility.Collapsed;
			PART_checkBoxTimeInSms.IsChecked = IsTimeInSMSChecked;

			if (IsSmsForPcnVisible == false)
				PART_checkBoxSmsForPcn.Visibility = Visibility.Collapsed;
			PART_checkBoxSmsForPcn.IsChecked = IsSmsForPcnChecked;

			if (IsTwophonesVisible == false)
			{
				labelTextEditPhone2.Visibility = Visibility.Collapsed;
				textEditPhone2.Visibility = Visibility.Collapsed;
				button5.Visibility = Visibility.Collapsed;
			}

			if (IsGetSMSFromOperatorVisible == false)
				PART_checkBoxGetSMSFromOperator.Visibility = Visibility.Collapsed;
			PART_checkBoxGetSMSFromOperator.IsChecked = IsGetSMSFromOperatorChecked;
		}


		private void UpdateLinkTitle()
		{
			string title;

			// In four-key mode the single clear-key button is hidden, and the text only tells
			// whether any key exists in RomIds.
			if (IsFourKeysVisible == true)
			{
				button3.Visibility = Visibility.Hidden;

				// Это комбо (клавиатура + ключ)
				if (Ident == IdentTyp.IdentOpenCombo || Ident == IdentTyp.IdentCloseCombo || Ident == IdentTyp.IdentSensor ||
					Ident == IdentTyp.IdentInsuranceOpenCombo || Ident == IdentTyp.IdentInsuranceCloseCombo)
				{
					bool flag = false;

					// A key counts as set when its first 64 bits, read little-endian, are nonzero.
					// One set key is enough to switch the text from creating keys to viewing them.
					for (int i = 0; i < RomIds.Count; i++)
					{
						byte[] data = (byte[])RomIds[i];
						if (Mem.GetByte64(data, 0, Endianess.Little) != 0)
						{
							flag = true;
							break;
						}
					}

					if (flag == false)
						textLinkCode.Text = "Создать ключи доступа";
					else
						textLinkCode.Text = "Просмотреть ключи доступа";

					return;
				}

				// остальное не актуально
				textLinkCode.Text = "Не используется";

				return;
			}

			title = "";
			// A null RomId leaves the title empty, which ends in the not-configured text below.
			if (RomId != null)
			{
				// Only the first byte is tested for an empty key. A key cleared by button3 is
				// eight zero bytes and lands here.
				if (RomId[0] == 0)
				{
					if (Ident == IdentTyp.IdentOpenCombo || Ident == IdentTyp.IdentCloseCombo ||
						Ident == IdentTyp.IdentSensor || Ident == IdentTyp.IdentInsuranceOpenCombo || Ident == IdentTyp.IdentInsuranceCloseCombo)
					{
						title = "";
					}
					else if (DevTyp == MirevelDeviceTyp.IbacUniverBigBoard || DevTyp == MirevelDeviceTyp.IbacUniverSmallBoard)
					{
						// такие устройства не умеют вводить ключи
						title = "";
					}
					else
					{
						title = "Не используется";
					}
				}
				else
				{
					// On both board types a keyboard code always uses KeyToStr with 1. Otherwise
					// only the listed combo identities use KeyToStr with 2, and the title stays
					// empty for the rest.
					if (DevTyp == MirevelDeviceTyp.IbacUniverBigBoard)
					{
						if (DallasRomId.IsKeyTouchKeyboardCode(RomId, DevTyp))
						{
							title = DallasRomId.KeyToStr(RomId, 0, 1);
						}
						else
						{
							if (Ident == IdentTyp.IdentOpenCombo || Ident == IdentTyp.IdentCloseCombo || Ident == IdentTyp.IdentInsuranceCloseCombo)
								title = DallasRomId.KeyToStr(RomId, 0, 2);
						}
					}
					else if (DevTyp == MirevelDeviceTyp.IbacUniverSmallBoard)
					{
						if (DallasRomId.IsKeyTouchKeyboardCode(RomId, DevTyp))
						{
							title = DallasRomId.KeyToStr(RomId, 0, 1);
						}
						else
						{
							if (Ident == IdentTyp.IdentSensor)
								title = DallasRomId.KeyToStr(RomId, 0, 1);
							else if (Ident == IdentTyp.IdentOpenCombo || Ident == IdentTyp.IdentCloseCombo || Ident == IdentTyp.IdentInsuranceCloseCombo)
								title = DallasRomId.KeyToStr(RomId, 0, 2);
							else
								title = "";
						}
					}
					else
					{
						// On other devices, sensor and insurance-open identities use KeyToStr with
						// 1, combo identities use it with 2, and any other identity reads as not
						// used.
						if (Ident == IdentTyp.IdentSensor || Ident == IdentTyp.IdentInsuranceOpenCombo)
							title = DallasRomId.KeyToStr(RomId, 0, 1);
						else if (Ident == IdentTyp.IdentOpenCombo || Ident == IdentTyp.IdentCloseCombo || Ident == IdentTyp.IdentInsuranceOpenCombo || Ident == IdentTyp.IdentInsuranceCloseCombo)
							title = DallasRomId.KeyToStr(RomId, 0, 2);
						else
							title = "Не используется";
					}
				}
			}

			// Trailing spaces are trimmed, so a title made only of spaces also falls to the
			// not-configured text.
			if (title.TrimEnd(' ').Length == 0)
			{
				textLinkCode.Text = "Не настроен";
				return;
			}
			else
			{
				textLinkCode.Text = title.TrimEnd(' ');
				return;
			}
		}


		private void WindowUser_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter confirms the dialog the same way as OK, and the event arguments passed as null
			// are not read there.
			if (e.Key == Key.Return)
				buttonOk_Click(sender, null);
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			Phone = textEditPhone.Text;
			Phone2 = textEditPhone2.Text;
			UserName = textBoxNameUser.Text;
			Pass = textEditPass.Text;
			// TitleAccessUser receives the displayed link text, fallback texts included.
			TitleAccessUser = textLinkCode.Text;
			this.IsAdminChecked = PART_checkBoxAdmin.IsChecked == true;
			this.IsTimeInSMSChecked = PART_checkBoxTimeInSms.IsChecked == true;
			this.IsSmsForPcnChecked = PART_checkBoxSmsForPcn.IsChecked == true;
			this.IsGetSMSFromOperatorChecked = PART_checkBoxGetSMSFromOperator.IsChecked == true;

			DialogResult = true;
		}
		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void hyperLink_Click(object sender, RoutedEventArgs e)
		{
			if (_callback == null)
			{
				WindowMessageBox.ShowInformation("Для изменения кода ключа перейдите на закладку 'База электронных ключей'");
				return;
			}

	        WindowIdent wnd = new WindowIdent(_callback);
            wnd.IsFourKeysVisible = this.IsFourKeysVisible;
			wnd.Ident = Ident;
			wnd.RomId.Buffer = RomId;
			wnd.RomIds = RomIds;
			wnd.DevTyp = DevTyp;
			wnd.ServCode = ServCode;
			if (wnd.ShowDialog() == true)
			{
                // In single-key mode only a nonzero key from the dialog is adopted; otherwise the
                // current key and title stay as they were.
                if (IsFourKeysVisible == false)
                {
                    if (wnd.RomId.Value64 != 0)
                    {
                        RomId = wnd.RomId.Buffer;
                        UpdateLinkTitle();
                    }
                }
                else
                {
                    // In four-key mode a nonzero key also replaces the first list entry, and the
                    // title is refreshed either way.
                    if (wnd.RomId.Value64 != 0)
                    {
                        RomId = wnd.RomId.Buffer;
                        RomIds[0] = wnd.RomId.Buffer;
                    }
                    UpdateLinkTitle();
                }
			}
		}

		private void Clear_Click(object sender, RoutedEventArgs e)
		{
			// Each clear button is told apart by sender. Clearing resets the backing field as well
			// as the control, and the text-field buttons move focus to the emptied box.
			if (sender == button1)
			{
				UserName = "";
				textBoxNameUser.Text = UserName;
				textBoxNameUser.Focus();
			}
			else if (sender == button2)
			{
				Phone = "";
				textEditPhone.Text = Phone;
				textEditPhone.PART_textBox.Focus();
			}
			else if (sender == button3)
			{
				// The key is replaced with eight zero bytes rather than null, so the first-byte
				// test in UpdateLinkTitle applies.
				RomId = new byte[8];
				UpdateLinkTitle();
			}
			else if (sender == button4)
			{
				Pass = "";
				textEditPass.Text = Pass;
				textEditPass.PART_textBox.Focus();
			}
			else if (sender == button5)
			{
				Phone2 = "";
				textEditPhone2.Text = Phone2;
				textEditPhone2.PART_textBox.Focus();
			}
		}

    }
}
