using System;
using System.Xml.Serialization;

namespace SolteRex {
	// Описывает тач-память
	public class DallasRomId {
		private byte[] _buffer;

		/// <summary>
		/// Layout is byte 0 family, bytes 1 to 6 data and byte 7 CRC over the first seven.
		/// </summary>
		public byte Family {
			get { return _buffer[0]; }
		}

		public byte[] Data {
			get { return Mem.Clone(_buffer, 1, 6); }
		}

		public byte Crc {
			get { return _buffer[7]; }
		}

		// Value как ULONG64
		[XmlIgnore]
		public ulong Value64 {
			// возвать ключ из буфера
			get { return Mem.GetByte64(_buffer, 0, Endianess.Little); }
			// перевести ключ в буфер
			set { Mem.PutByte64(_buffer, 0, value, Endianess.Little); }
		}

		[XmlIgnore]
		public byte[] Buffer {
			get { return _buffer; }
			set { _buffer = value; }
		}

		public string Text {
			get { return ToString(); }
			// The setter parses with format 3, which does not reverse. The string constructor uses
			// format 2, which does reverse.
			set { _buffer = TextToKey(value, 3); }
		}

		public DallasRomId() : this(new byte[8]) { }

		/// <summary>
		/// The array is kept by reference, not copied. Any length other than 8 is replaced by an
		/// all-zero key.
		/// </summary>
		public DallasRomId(byte[] buffer) {
			if(buffer.Length == 8) Buffer = buffer;
			else Buffer = new byte[8];
		}

		public DallasRomId(ulong value) : this() {
			Value64 = value;
		}

		// Преобразовать текст в ключ
		public DallasRomId (string value) {
			// ключ в текстовом формате
			Buffer = TextToKey(value, 2);		
		}
	
		public override string ToString() {
			return ToString(3);
		}

		public string ToString(int format) {
			return KeyToStr(Buffer, 0, format);
		}


		#region Тач Код

		/// <summary>
		/// Перевести TouchMemory код в буфер
		/// </summary>
		/// <param name="text">Массив</param>
		/// <param name="format">Формат</param>
		/// <returns></returns>
		public static byte[] TextToKey(string text, int format) {
			// Format 1 right-aligns up to 12 decimal digits into bytes 1 to 6, reverses them, then
			// sets family 0x01 and the CRC. For example, "123" gives 01 23 01 00 00 00 00 crc.
			byte[] buffer = new byte[8];

			if(format == 1) { // один
				byte b, c;

				int len = text.Length;

				if(len > 0) {
					int index = 0, i2 = 1;
					for(int i1 = 12; i1 > 0; ) {
						if(i1-- > len) b = 0;
						else b = (byte)(Conv.CharToByte(text[index++]) & 0x0F);
						if(i1-- > len) c = 0;
						else c = (byte)(Conv.CharToByte(text[index++]) & 0x0F);

						buffer[i2++] = (byte)((b << 4) | c);
					}

					buffer = Mem.Reverse(buffer);

					buffer[0] = 0x01;
					buffer[7] = CRC8.Get(buffer, 0, 7);
				}

			} else {
				// Other formats strip spaces and pad or cut to 16 hex characters. Formats 0 and 2
				// then reverse the byte order.
				text = text.Replace(" ", "");

				if(text.Length < 16) {
					text = text.PadRight(16, '0');
				} else if(text.Length > 16) {
					text = text.Substring(0, 16);
				} 

				buffer = Conv.AsciiToBuffer(text);

				if(format == 0 || format == 2) {
					buffer = Mem.Reverse(buffer);
				}
			}

			return buffer;
		}

		/// <summary>
		/// Перевести TouchMemory код в строку
		/// </summary>
		/// <param name="buffer">Массив</param>
		/// <param name="format">Формат</param>
		/// <returns></returns>
		public static string KeyToStr(byte[] buffer, int offset, int format) {
			// Eight bytes are copied from offset. Format 3 keeps stored order, and the other
			// formats reverse it.
			buffer = Mem.Clone(buffer, offset, 8);

			byte[] buf = (format == 3) ? 
				buffer : Mem.Reverse(buffer);

			string res = Conv.BufferToAscii(buf);

			if(format == 1) {
				// Format 1 drops family and CRC and keeps the 12 digits without leading zeros. An
				// all-zero key gives an empty string.
				res = res.Remove(0, 2); //family => remove first 2
				res = res.Remove(12, 2); //crc => remove last 2
													
				for(int i = Math.Min(res.Length, 12); i > 0 && res[0] == '0'; res = res.Remove(0,1), i--) ; //remove zeros
			} else if(format == 2 || format == 3) {
				// Formats 2 and 3 give 8 space-separated hex pairs.
				string key = "";
				for(int i = 0; i < 8; i++) {
					key += res.Substring((i*2), 2) + " ";
				}
				res = key.TrimEnd(' ');
			}

			return res;
		}

		/// <summary>
		/// Перевести буфер в TouchMemory код
		/// </summary>
		/// <param name="buffer">Буфер</param>
		/// <param name="offset">Смещение</param>
		/// <returns>TouchMemory код</returns>
		public static DallasRomId BufferToKey(byte[] buffer, int offset) {
			DallasRomId key = new DallasRomId();
			Mem.Copy(key.Buffer, 0, buffer, offset, 8);
			return key;
		}

		/// <summary>
		/// Проверить сумму первых 7 байт к 8
		/// </summary>
		/// <returns></returns>
		public bool IsCrcCorrect() {
			if(Buffer.Length != 8) return false;
			return Buffer[7] == CRC8.Get(Buffer, 0, 7);
		}

		/// <summary>
		/// Проверить ключ
		/// </summary>
		/// <param name="valChecked">Строка ключа</param>
		/// <param name="devTyp">Тип прибора</param>
		/// <returns>Ключ корректен</returns>
		public static bool CheckKey(ref string valChecked, MirevelDeviceTyp devTyp) {
			// An empty key is accepted. Otherwise it must round-trip as 16 hex characters with a
			// valid CRC, or pass the keyboard check for the device.
			if(valChecked == "") return true;
			valChecked = valChecked.ToUpperInvariant();
			DallasRomId key = new DallasRomId(TextToKey(valChecked, 0));
			string valChecked2 = KeyToStr(key.Buffer, 0, 0);
			if(valChecked.Length == 16 && valChecked == valChecked2) return key.IsCrcCorrect();
			if(IsKeyTouchKeyboardString(valChecked, devTyp)) return true;
			return false;
		}

		#endregion

		#region Тач Кодовая клавиатура

		/// <summary>
		/// Mirag devices accept exactly 4 digits from 1 to 4. STEMAX_RX410 accepts 1 to 12 decimal
		/// digits.
		/// </summary>
		public static bool IsKeyTouchKeyboardString(string valChecked, MirevelDeviceTyp devTyp) {
			if(devTyp == MirevelDeviceTyp.Mirag_AXR_01 || devTyp == MirevelDeviceTyp.Mirag_AX4_01) {
				// Для ключа кодовой клавиатуры разрешены только цифры 1234
				if(valChecked.Length == 4) {
					bool isOkKeyboard4Digits = true;
					for(int i = 0; i < valChecked.Length; i++) {
						if(valChecked[i] != '1' && valChecked[i] != '2' && valChecked[i] != '3' && valChecked[i] != '4') {
							isOkKeyboard4Digits = false;
						}
					}
					if(isOkKeyboard4Digits == true) return true;
				}
			} else if(devTyp == MirevelDeviceTyp.STEMAX_RX410 && valChecked.Length > 0 && valChecked.Length < 13) {
				// Разрешены только цифры, не более 12
				bool isOkDigits = true;
				for(int i = 0; i < valChecked.Length; i++) {
					if(valChecked[i] < '0' || valChecked[i] > '9') {
						isOkDigits = false;
						break;
					}
				}
				if(isOkDigits == true) return true;
			}
			return false;
		}

		/// <summary>
		/// Key bytes 1 and 2 hold the four digits as nibbles from 1 to 4, and bytes 3 to 6 must be
		/// zero.
		/// </summary>
		public static bool IsKeyTouchKeyboardCode(byte[] buf, MirevelDeviceTyp devTyp) {
			if(devTyp == MirevelDeviceTyp.Mirag_AXR_01 || devTyp == MirevelDeviceTyp.Mirag_AX4_01) {
				// Для ключа кодовой клавиатуры разрешены только цифры 1234
				if(buf.Length == 8 && buf[3] == 0 && buf[4] == 0 && buf[5] == 0 && buf[6] == 0) {
					bool isOkKeyboard4Digits = true;
					// перебираем первый и второй байт - производим биты в цифры
					for(int i = 0; i < 2; i++) {
						byte digit1 = (byte)(buf[i + 1] >> 4);
						byte digit2 = (byte)(buf[i + 1] & 0x0F);
						if(digit1 != 1 && digit1 != 2 && digit1 != 3 && digit1 != 4) {
							isOkKeyboard4Digits = false;
						}
						if(digit2 != 1 && digit2 != 2 && digit2 != 3 && digit2 != 4) {
							isOkKeyboard4Digits = false;
						}
					}
					if(isOkKeyboard4Digits == true) return true;
				}
			}
			return false;
		}

		#endregion

		#region Пароль управления

		/// <summary>
		/// Проверить пароль
		/// </summary>
		/// <param name="valChecked">Строка, в которой могут быть ошибки</param>
		/// <returns>Строка исправлена</returns>
		public static bool CheckPassword(ref string valChecked) {
			// An empty password is accepted. Otherwise it must survive a format 1 round trip, so
			// non-digits, leading zeros or more than 12 digits fail.
			if(valChecked == "") return true;
			string valChecked2 = DallasRomId.KeyToStr(DallasRomId.TextToKey(valChecked, 1), 0, 1);
			if(valChecked == valChecked2) return true;
			return false;
		}

		#endregion
	}
}
