/*
 * Edits one identifier key, or four, for a device in a modal dialog, storing each key as an 8-byte
 * array: the first in RomId.Buffer and the others in RomIds[1] to RomIds[3]. Text boxes bind to
 * KeyText and Key2Text–Key4Text with this window as DataContext. Getters format the bytes through
 * DallasRomId. Setters validate the typed text and either store the converted bytes or show an
 * error and schedule a rebind that restores the stored value. Ident chooses keyboard-code mode,
 * touch-key mode or a disabled dialog, and DevTyp RecDat or RecPin limits the dialog to a single
 * field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace SolteRex
{
    //---------------------------------------------------------------
    public partial class WindowIdent : Window
    {
        /// <summary>
        /// Invoked by button1_Click to read a key: it returns the bytes and reports failures
        /// through its ref string. When it is null, that handler only shows a not-implemented
        /// message.
        /// </summary>
        public ReadKeyCommandHandler _callback;

        /// <summary>
        /// IbuttonKeyboard or IbuttonKeyboard3 selects typed codes, Touch, Touch3 or Touch4 selects
        /// touch keys, and any other value makes Window_Loaded disable editing.
        /// </summary>
        public IdentTyp Ident;
        /// <summary>
        /// Holds the first key. Accepted edits and clears replace its Buffer with a new array,
        /// while button1_Click applies Mem.Copy to the existing Buffer.
        /// </summary>
        public DallasRomId RomId;
        /// <summary>
        /// Never created here, so the caller must supply it. Its indexes 1 to 3 must hold 8-byte
        /// arrays whenever the extra rows or CheckFreePlaceForKey read them, since they are indexed
        /// directly. Only Clear_Click touches index 0.
        /// </summary>
        public List<byte[]> RomIds;
        /// <summary>
        /// When true, the three extra rows are shown, and in touch mode the read button is enabled
        /// only while some slot is empty.
        /// </summary>
        public bool IsFourKeysVisible;

        public MirevelDeviceTyp DevTyp;
        /// <summary>
        /// For RecDat and RecPin devices, a new code that is non-empty and equal to this value is
        /// refused.
        /// </summary>
        public string ServCode;

        //---------------------------------------------------------------
        public string KeyText
        {
            get
            {
                string res = "";
                // Keyboard codes are always formatted with a last KeyToStr argument of 1. Touch
                // keys use 1 only when IsKeyTouchKeyboardCode accepts the bytes, and 0 otherwise.
                if(this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
                {
                    res = DallasRomId.KeyToStr(this.RomId.Buffer, 0, 1);
                }
                else
                {
                    if (DallasRomId.IsKeyTouchKeyboardCode(RomId.Buffer, DevTyp))
                        res = DallasRomId.KeyToStr(this.RomId.Buffer, 0, 1);
                    else
                        res = DallasRomId.KeyToStr(this.RomId.Buffer, 0, 0);
                }

                // Sixteen zeros mark an empty slot, so the box shows blank. CheckFreePlaceForKey
                // and button1_Click test the same string to find free slots.
                if (res == "0000000000000000")
                    return "";
                return res;
            }

            set
            {
                // A null coming from the binding is ignored, and the stored key stays unchanged.
                if (value == null)
                    return;

                string val = value;

                // An empty value skips the service-code comparison, so clearing the field is still
                // allowed for these devices.
                if (this.DevTyp == MirevelDeviceTyp.RecDat || this.DevTyp == MirevelDeviceTyp.RecPin)
                {
                    if (this.ServCode == val && val != "")
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrectSameAsService").ToString()); RunUIUpdateTimer(); return;
                    }
                }

                if (this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
                {
                    // CheckPassword can rewrite val through ref, and the message shown depends on
                    // whether the checked text starts with '0'.
                    if (!DallasRomId.CheckPassword(ref val))
                    {
                        if (val[0] == '0')
                        {
                            WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrectZero").ToString()); RunUIUpdateTimer(); return;
                        }
                        else
                        {
                            WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrect").ToString()); RunUIUpdateTimer(); return;
                        }
                    }
                }
                else
                {
                    // For RecDat and RecPin, a failed CheckKey shows the four-digit code message;
                    // every other device type gets the generic key message.
                    if (!DallasRomId.CheckKey(ref val, this.DevTyp))
                    {
                        if(this.DevTyp == MirevelDeviceTyp.RecDat || this.DevTyp == MirevelDeviceTyp.RecPin)
                            WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrect4Digits").ToString());
                        else
                            WindowMessageBox.ShowError(Application.Current.FindResource("keyNotCorrect").ToString());
                        // Returning before Buffer is written keeps the old key, and the delayed
                        // rebind then puts that old value back in place of the rejected text.
                        RunUIUpdateTimer(); return;
                    }
                }
                
                if (this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
                {
                    // The choice of TextToKey mode mirrors the getter's choice of KeyToStr mode:
                    // keyboard mode always uses 1, and touch mode uses 1 only for text that
                    // IsKeyTouchKeyboardString accepts.
                    RomId.Buffer = DallasRomId.TextToKey(val, 1);
                }
                else
                {
                    if (DallasRomId.IsKeyTouchKeyboardString(val, this.DevTyp))
                        RomId.Buffer = DallasRomId.TextToKey(val, 1);
                    else
                        RomId.Buffer = DallasRomId.TextToKey(val, 0);
                }
                // Refreshes the read button, since this edit may have filled or emptied the first
                // slot.
                if (this.IsFourKeysVisible == true)
                    CheckFreePlaceForKey();
            }
        }

        //---------------------------------------------------------------
        public string Key2Text
        {
            get
            {
                return ShowKey(RomIds[1]);
            }
            set
            {
                SetKey(value, 1);
            }
        }

        //---------------------------------------------------------------
        public string Key3Text
        {
            get
            {
                return ShowKey(RomIds[2]);
            }
            set
            {
                SetKey(value, 2);
            }
        }

        //---------------------------------------------------------------
        public string Key4Text
        {
            get
            {
                return ShowKey(RomIds[3]);
            }
            set
            {
                SetKey(value, 3);
            }
        }

        //---------------------------------------------------------------
        public WindowIdent(ReadKeyCommandHandler callback)
        {
            this._callback = callback;

            // Must run before the button assignments below, because it creates those controls.
            InitializeComponent();

            this.Owner = Program.CurrentWindow;
            // A fresh RomId is made on every construction, so a caller can preload the first key
            // only after the constructor returns.
            this.RomId = new DallasRomId();

            // These defaults apply no RecDat or RecPin restrictions until the caller sets DevTyp
            // and ServCode.
            this.DevTyp = MirevelDeviceTyp.None;
            this.ServCode = "";

            System.Windows.Controls.Image img;

            // Each button gets its own Image because a WPF element can have only one parent; only
            // the image Source is shared.
            img = new System.Windows.Controls.Image();
            img.Source = GuiImages.IconDelete.Source;
            button1.Content = img;

            img = new System.Windows.Controls.Image();
            img.Source = GuiImages.IconDelete.Source;
            button2.Content = img;

            img = new System.Windows.Controls.Image();
            img.Source = GuiImages.IconDelete.Source;
            button3.Content = img;

            img = new System.Windows.Controls.Image();
            img.Source = GuiImages.IconDelete.Source;
            button4.Content = img;
        }

        //---------------------------------------------------------------
        private string ShowKey(byte[] key)
        {
            // Uses the same formatting rule as the KeyText getter, applied to an extra slot, and
            // an all-zero slot again shows as blank.
            string res = "";

            if(this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
            {
                res = DallasRomId.KeyToStr(key, 0, 1);
            }
            else
            {
                if (DallasRomId.IsKeyTouchKeyboardCode(key, this.DevTyp))
                    res = DallasRomId.KeyToStr(key, 0, 1);
                else
                    res = DallasRomId.KeyToStr(key, 0, 0);
            }

            if (res == "0000000000000000")
                return "";
            return res;
        }

        //---------------------------------------------------------------
        private void SetKey(string value, int index)
        {
            // Runs the same checks as the KeyText setter except the service-code test, and writes
            // RomIds[index] instead of RomId.Buffer. Key2Text–Key4Text pass an index from 1 to 3.
            if (value == null)
                return;

            string val = value;

            if (this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
            {
                if (!DallasRomId.CheckPassword(ref val))
                {
                    if (val[0] == '0')
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrectZero").ToString()); RunUIUpdateTimer(); return;
                    }
                    else
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("codeNotCorrect").ToString()); RunUIUpdateTimer(); return;
                    }
                }
            }
            else
            {
                if (!DallasRomId.CheckKey(ref val, this.DevTyp))
                {
                    // Unlike the KeyText setter, every device type gets the generic key message
                    // here.
                    WindowMessageBox.ShowError(Application.Current.FindResource("keyNotCorrect").ToString()); RunUIUpdateTimer(); return;
                }
            }

            if (this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3)
            {
                RomIds[index] = DallasRomId.TextToKey(val, 1);
            }
            else
            {
                if (DallasRomId.IsKeyTouchKeyboardString(val, this.DevTyp))
                    RomIds[index] = DallasRomId.TextToKey(val, 1);
                else
                    RomIds[index] = DallasRomId.TextToKey(val, 0);
            }

            // Called unconditionally, because CheckFreePlaceForKey itself returns early unless
            // touch mode shows four keys.
            CheckFreePlaceForKey();
        }

        //---------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RecDat and RecPin always get one field. In touch mode it accepts a key or a keyboard
            // code; otherwise only a typed code is accepted and reading is disabled.
            if (this.DevTyp == MirevelDeviceTyp.RecDat || this.DevTyp == MirevelDeviceTyp.RecPin)
            {
                if (IsTouch())
                {
                    PART_textBlockNaming.Text = "Электронный ключ/Код клавиатуры";
                    UpdateKeyText();
                }
                else
                {
                    PART_textBlockNaming.Text = "Код клавиатуры";
                    PART_buttonReadKey.IsEnabled = false;
                    UpdateKeyText();
                }

                // For these devices the extra rows and every clear button are hidden, including
                // button1 next to the first field.
                PART_editKey2.Visibility = System.Windows.Visibility.Hidden;
                PART_editKey3.Visibility = System.Windows.Visibility.Hidden;
                PART_editKey4.Visibility = System.Windows.Visibility.Hidden;
                button1.Visibility = System.Windows.Visibility.Hidden;
                button2.Visibility = System.Windows.Visibility.Hidden;
                button3.Visibility = System.Windows.Visibility.Hidden;
                button4.Visibility = System.Windows.Visibility.Hidden;
                label1.Visibility = System.Windows.Visibility.Hidden;
                label2.Visibility = System.Windows.Visibility.Hidden;
                label3.Visibility = System.Windows.Visibility.Hidden;
                label4.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // Outside RecDat and RecPin, the extra rows appear only with IsFourKeysVisible,
                // and in that case the read button state follows the free slots.
                if (this.IsFourKeysVisible == false)
                {
                    PART_editKey2.Visibility = System.Windows.Visibility.Hidden;
                    PART_editKey3.Visibility = System.Windows.Visibility.Hidden;
                    PART_editKey4.Visibility = System.Windows.Visibility.Hidden;
                    button1.Visibility = System.Windows.Visibility.Hidden;
                    button2.Visibility = System.Windows.Visibility.Hidden;
                    button3.Visibility = System.Windows.Visibility.Hidden;
                    button4.Visibility = System.Windows.Visibility.Hidden;
                    label1.Visibility = System.Windows.Visibility.Hidden;
                    label2.Visibility = System.Windows.Visibility.Hidden;
                    label3.Visibility = System.Windows.Visibility.Hidden;
                    label4.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    CheckFreePlaceForKey();
                }

                // Keyboard mode disables reading because codes are typed. Touch mode allows
                // reading. Any other Ident disables every box and button and skips the rebind.
                if (IsKeyboard())
                {
                    PART_textBlockNaming.Text = "Код клавиатуры";
                    PART_buttonReadKey.IsEnabled = false;
                    UpdateKeyText();
                }
                else if (IsTouch())
                {
                    PART_textBlockNaming.Text = "Электронный ключ";
                    UpdateKeyText();
                }
                else
                {
                    PART_textBlockNaming.Text = "Не используется";
                    PART_buttonReadKey.IsEnabled = false;

                    PART_editKey.IsEnabled = false;
                    PART_editKey2.IsEnabled = false;
                    PART_editKey3.IsEnabled = false;
                    PART_editKey4.IsEnabled = false;

                    button1.IsEnabled = false;
                    button2.IsEnabled = false;
                    button3.IsEnabled = false;
                    button4.IsEnabled = false;
                }
            }
        }

        //---------------------------------------------------------------
        private void UpdateKeyText()
        {
            // Сброс привязки
            PART_editKey.DataContext = null;
            PART_editKey2.DataContext = null;
            PART_editKey3.DataContext = null;
            PART_editKey4.DataContext = null;

            // Clearing DataContext first and then reassigning it makes every binding on the four
            // boxes re-read its getter, so bytes changed in code reach the screen. Assigning the
            // same object without clearing would raise no change.
            PART_editKey.DataContext = this;
            PART_editKey2.DataContext = this;
            PART_editKey3.DataContext = this;
            PART_editKey4.DataContext = this;
        }

        //---------------------------------------------------------------
        private void CheckFreePlaceForKey()
        {
            // The read button is managed here only in touch mode with four keys shown; in other
            // cases it keeps the state Window_Loaded gave it.
            if (!IsTouch())
                return;

            if (this.IsFourKeysVisible == false)
                return;

            // Stays enabled while any slot is empty. For example, with the main key and RomIds[2]
            // filled but RomIds[1] empty, reading stays on; once all four slots are filled it
            // turns off.
            if (DallasRomId.KeyToStr(RomId.Buffer, 0, 0) == "0000000000000000" ||
                DallasRomId.KeyToStr(RomIds[1], 0, 0) == "0000000000000000" ||
                DallasRomId.KeyToStr(RomIds[2], 0, 0) == "0000000000000000" ||
                DallasRomId.KeyToStr(RomIds[3], 0, 0) == "0000000000000000")
            {
                PART_buttonReadKey.IsEnabled = true;
            }
            else
            {
                PART_buttonReadKey.IsEnabled = false;
            }
        }

        //---------------------------------------------------------------
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if(this._callback != null)
            {
                string error = "";
                // The callback fills error through ref, and a non-empty error ends the handler
                // with no change and no message here.
                byte[] res = _callback(this, ref error);
                if (error == "")
                {
                    // Only an 8-byte result is used. A null result is ignored silently, and any
                    // other length shows a format error.
                    if (res != null && res.Length == 8)
                    {
                        // With one key, the result goes to the main key. With four, it goes to the
                        // first empty slot, checked in the order main key, RomIds[1], RomIds[2],
                        // RomIds[3], and it is dropped if none is empty.
                        if (this.IsFourKeysVisible == false)
                            Mem.Copy(RomId.Buffer, res);
                        else
                        {
                            if (DallasRomId.KeyToStr(RomId.Buffer, 0, 0) == "0000000000000000")
                                Mem.Copy(RomId.Buffer, res);
                            else if (DallasRomId.KeyToStr(RomIds[1], 0, 0) == "0000000000000000")
                                Mem.Copy(RomIds[1], res);
                            else if (DallasRomId.KeyToStr(RomIds[2], 0, 0) == "0000000000000000")
                                Mem.Copy(RomIds[2], res);
                            else if (DallasRomId.KeyToStr(RomIds[3], 0, 0) == "0000000000000000")
                                Mem.Copy(RomIds[3], res);

                            CheckFreePlaceForKey();
                        }
                        // Rebinds so the boxes show the bytes just written.
                        UpdateKeyText();
                    }
                    else if (res != null)
                        WindowMessageBox.ShowError("Неправильный формат пакета");
                }
            }
            else 
                WindowMessageBox.ShowError("Функция не реализована");
        }

        //---------------------------------------------------------------
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        //---------------------------------------------------------------
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and makes ShowDialog return false.
            this.DialogResult = false;
        }

        //---------------------------------------------------------------
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // The sender tells which slot to clear. That slot gets a new zeroed array so it reads
            // as empty, and focus returns to its box for retyping.
            if (sender == button1)
            {
                PART_editKey.Text = "";
                // Clearing the first slot resets both RomId.Buffer and RomIds[0], each to its own
                // new array.
                RomId.Buffer = new byte[8];
                RomIds[0] = new byte[8];
                PART_editKey.Focus();

                if (this.IsFourKeysVisible == true)
                    CheckFreePlaceForKey();
            }
            else if(sender == button2)
            {
                PART_editKey2.Text = "";
                RomIds[1] = new byte[8];
                PART_editKey2.Focus();

                CheckFreePlaceForKey();
            }
            else if (sender == button3)
            {
                PART_editKey3.Text = "";
                RomIds[2] = new byte[8];
                PART_editKey3.Focus();

                CheckFreePlaceForKey();
            }
            else if (sender == button4)
            {
                PART_editKey4.Text = "";
                RomIds[3] = new byte[8];
                PART_editKey4.Focus();

                CheckFreePlaceForKey();
            }
        }

        //---------------------------------------------------------------
        private bool IsKeyboard()
        {
            return this.Ident == IdentTyp.IbuttonKeyboard || this.Ident == IdentTyp.IbuttonKeyboard3;
        }

        //---------------------------------------------------------------
        private bool IsTouch()
        {
            // Touch, Touch3 and Touch4 count as touch mode. An Ident that is neither keyboard nor
            // touch leaves the dialog disabled.
            return this.Ident == IdentTyp.Touch || this.Ident == IdentTyp.Touch3 || this.Ident == IdentTyp.Touch4;
        }

        //---------------------------------------------------------------
        // Важно обновить привязку, но не так, чтобы значения 1 и 0 приводило к пере-привязке, как есть например, когда произошёл update в связанном объекте, и Binding сработал с updateSourceTrigger = PropertyChanged.
        // Пере-привязка, не даст сработать проверке, потому что как только неправильный ключ вводиться, initialization, вызывает КОМАНДУ извне(она обновляет связанные объекты), тем самым вызывая пере-привязку, а то как раз и не надо, для проверки свойств, иначе нет предупреждений, ini строится по старому и ошибки чтения.
        //---------------------------------------------------------------
        public void RunUIUpdateTimer()
        {
            // Each call makes a new timer, so two rejected edits in a row start two timers. Each
            // fires once after 100 ms on the UI dispatcher and rebinds only then, after the
            // binding write that called the setter has finished.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);

            dispatcherTimer.Tick += new EventHandler(OnTimer);
            dispatcherTimer.Start();
        }
        //---------------------------------------------------------------
        private void OnTimer(object sender, EventArgs e)
        {
            // The sender is the timer that fired; stopping it and removing the handler makes each
            // timer tick just once.
            DispatcherTimer d = sender as DispatcherTimer;
            d.Stop(); d.Tick -= new EventHandler(OnTimer);
            // Правильное обновление UI
            // Но нужно юзать DispatcherTimer
            UpdateKeyText();
        }
    }
    //---------------------------------------------------------------
}
