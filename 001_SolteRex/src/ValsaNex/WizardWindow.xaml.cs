/*
 * Runs a page-by-page wizard that gathers a new device's settings into one shared WizardData and
 * builds a MirevelDeviceModel from it. Page descriptions come from an XML resource. Each page is
 * listed in a history column and is reached by index through SetIndex, which passes Data along
 * with the navigation so the loaded page receives it in SetData. Next and Prev step through the
 * pages and skip page 2 for two device types. Finish asks the shown page to save its input, builds
 * the model into Data.Model and sets AllComplete before closing.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Navigation;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for WizardWindow.xaml
    /// </summary>
    public partial class WizardWindow : Window
    {
        /// <summary>
        /// Loaded once in the constructor. Its order fixes both the page indexes and the history
        /// labels, which share the same positions.
        /// </summary>
        List<WizardPageDesc> _pages;
        /// <summary>
        /// Index of the page shown. It is -1 until Window_Loaded opens page 0, and SetFontHistory
        /// treats -1 as no label.
        /// </summary>
        int _index;
        public WizardData Data;
        /// <summary>
        /// Only Finish sets it true; Cancel, or closing the window any other way, leaves it false.
        /// </summary>
        public bool AllComplete = false;

        public WizardWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;

            PART_frame.NavigationService.LoadCompleted += new LoadCompletedEventHandler(NavigationService_LoadCompleted);

            _pages = (List<WizardPageDesc>)Xmler.LoadResource("pack://application:,,,/Controls/Wizard/Pages/Pages.xml", typeof(List<WizardPageDesc>));
            _index = -1;

            Data = new WizardData();

            foreach (WizardPageDesc item in _pages)
            {
                Label l = new Label();
                l.Content = item.Title;
                stackPanelHistory.Children.Add(l);
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            First();
        }

        /// <summary>
        /// The Data passed to Navigate arrives here as ExtraData, so every page gets the same
        /// WizardData instance once it has loaded. The content is cast with as and used directly,
        /// so every page in the list must derive from WizardPage.
        /// </summary>
        void NavigationService_LoadCompleted(object sender, NavigationEventArgs e)
        {
            WizardPage s = e.Content as WizardPage;
            s.SetData((WizardData)e.ExtraData);
        }

        void SetIndex(int index)
        {
            // An index at or past the end is ignored and nothing changes; the old page's label is
            // unbolded only after this check passes.
            if (index < _pages.Count)
            {
                PART_frame.Navigate(new Uri(_pages[index].Uri), Data);
                // Сбросить на уже пройденной
                SetFontHistory(_index, FontWeights.Normal);

                _index = index;

                buttonPrev.IsEnabled = index != 0;
                buttonNext.IsEnabled = index != (_pages.Count - 1);

                // Example: on page 0 with IsDetectedDevice false, Finish is off. On any later
                // page, or on page 0 once a device has been detected, it is on.
                if (index == 0 && !Data.IsDetectedDevice)
                {
                    buttonFinish.IsEnabled = false;
                }
                else
                {
                    buttonFinish.IsEnabled = true;
                }


                // Выделить текущую
                SetFontHistory(_index, FontWeights.Bold);
                SetHeader(_index, _pages[_index].Todo);
            }
        }

        void SetHeader(int index, string text)
        {
            labelHeader.Text = text;
        }

        void SetFontHistory(int index, FontWeight weight)
        {
            // The bounds check lets callers pass -1, meaning no page yet, without touching any
            // label.
            if (index >= 0 && index < stackPanelHistory.Children.Count)
            {
                (stackPanelHistory.Children[index] as Label).FontWeight = weight;
            }
        }

        void First()
        {
            SetIndex(0);
        }

        void Next()
        {
            // For AXR-01 and AX4-01, Next from page 1 goes straight to page 3, so page 2 is never
            // shown for them. The type is read from Data, so a choice made on an earlier page
            // takes effect here.
            if (Data.DeviceTyp == MirevelDeviceTyp.Mirag_AXR_01 || Data.DeviceTyp == MirevelDeviceTyp.Mirag_AX4_01)
            {
                if (_index == 1)
                {
                    SetIndex(_index + 2);
                }
                else
                {
                    SetIndex(_index + 1);
                }
            }
            else
            {
                SetIndex(_index + 1);
            }
        }

        void Prev()
        {
            // For AXR-01 and AX4-01, Prev from page 3 returns to page 1, passing over page 2, which
            // Next skipped.
            if (Data.DeviceTyp == MirevelDeviceTyp.Mirag_AXR_01 || Data.DeviceTyp == MirevelDeviceTyp.Mirag_AX4_01)
            {
                if (_index == 3)
                {
                    SetIndex(_index - 2);
                }
                else
                {
                    SetIndex(_index - 1);
                }
            }
            else
            {
                SetIndex(_index - 1);
            }
        }

        void CreateDeviceModel()
        {
            // Builds the model from whatever Data holds at Finish time. Values on pages that were
            // never visited keep their WizardData defaults.
            MirevelDeviceModel model = new MirevelDeviceModel(Data.DeviceTyp, Data.Serial);

            model.Title = Data.DeviceName;

            model.Config.BlockRcd.Ident = Data.Ident;

            // 111 # Установить число разделов
            if (Data.DeviceTyp != MirevelDeviceTyp.Mirag_AXR_01 && Data.DeviceTyp != MirevelDeviceTyp.Mirag_AX4_01)
            {
                // Partitions are numbered from 1, so RazdelCount 3 turns on Razdels[1]..[3] and
                // Razdels needs RazdelCount + 1 slots. AXR-01 and AX4-01 keep the model's own
                // partition setup.
                for (int i = 1; i <= Data.RazdelCount; i++)
                {
                    model.Config.BlockPartite.Razdels[i].Typ = MirevelPartitionTyp.Normal;
                    model.Config.BlockPartite.Razdels[i].Parent = -1;
                }
            }

            // 111 # Установить имена хозяев
            for (int i = 0; i < Data.UserNames.Length; i++)
            {
                // Each loop runs over the length of its Data array and writes the same index in
                // the model, so two-element arrays set slots 0 and 1 only.
                model.Config.BlockStrings.Users[i] = Data.UserNames[i];
            }

            // 111 # Установить телефоны хозяев
            for (int i = 0; i < Data.UserPhones.Length; i++)
            {
                model.Config.BlockUsers.Users[i].Phone = Data.UserPhones[i];
            }

            // 111 # Установить телефоны операторов
            for (int i = 0; i < Data.SimPhones.Length; i++)
            {
                model.Config.BlockSti.Nets[i].Phone = Data.SimPhones[i];
            }

            // 111 # Установить пины операторов
            for (int i = 0; i < Data.SimPins.Length; i++)
            {
                model.Config.BlockSti.Nets[i].Pin = Data.SimPins[i];
            }

            // 111 # Установить операторов
            for (int i = 0; i < Data.SimOps.Length; i++)
            {
                model.Config.BlockMi.Isp[i].Provider = Data.SimOps[i];

                // Only these seven types get login, password and APN filled from the provider
                // table. For AXR-01 and AX4-01 only the provider name is set.
                if (Data.DeviceTyp == MirevelDeviceTyp.Mirag_A4_02 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A4_03 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A8_01 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A8_03 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A4_04 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A8_04 ||
                    Data.DeviceTyp == MirevelDeviceTyp.Mirag_A8_05)
                {
                    foreach (CellProvider item in CellProviderTypes.List)
                    {
                        // The operator name is matched exactly against each known provider. The
                        // first match is copied and the search stops; with no match, those three
                        // fields stay as the model had them.
                        if (Data.SimOps[i] == item.Name)
                        {
                            model.Config.BlockMi.Isp[i].Login = item.Login;
                            model.Config.BlockMi.Isp[i].Pass = item.Pass;
                            model.Config.BlockMi.Isp[i].Apn = item.Apn;
                            break;
                        }
                    }
                }
            }

            // 111 # Установить USSD запрос
            for (int i = 0; i < Data.SimUssds.Length; i++)
            {
                model.Config.BlockSti.Nets[i].Ussd = Data.SimUssds[i];
            }

            // 111 # Установить баланс номеров
            for (int i = 0; i < Data.SimBalances.Length; i++)
            {
                model.Config.BlockSti.Nets[i].Balance = Data.SimBalances[i];
            }

            // Data.Model stays null until this runs, and only Finish runs it.
            Data.Model = model;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            AllComplete = false;
            this.Close();
        }

        private void buttonFinish_Click(object sender, RoutedEventArgs e)
        {
            // The model is built before AllComplete is set, so a caller that sees AllComplete true
            // also finds Data.Model filled. Cancel leaves Model null.
            // The page shown is still loaded, so its input is copied into Data first.
            WizardPage page = PART_frame.Content as WizardPage;
            if (page != null)
            {
                page.SaveData();
            }
            CreateDeviceModel();
            AllComplete = true;
            Close();
        }

        private void buttonPrev_Click(object sender, RoutedEventArgs e)
        {
            Prev();
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            Next();
        }

    }
}
