/*
 * Window that lists the device models held by a MirevelDeviceManager, grouped under each type's
 * description, and lets the user rename, add, delete or pick the current device. The constructor
 * wires a grouped view over an observable collection and fills it through BuildDeviceList, which
 * the add and delete handlers call again to refresh. Selection is read back through
 * GetSelectedModels. Setting the current device goes through the owning MainWindow, so the window
 * must be owned by one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Microsoft.Win32;
using SolteRex;

namespace ValsaNex
{
	/// <summary>
	/// Row of the list: Group is the text the view groups on, and Model is the device the row
	/// shows.
	/// </summary>
	public class DeviceListItem
	{
		public string Group { get; set; }
		public MirevelDeviceModel Model { get; set; }

		public DeviceListItem(string group, MirevelDeviceModel model)
		{
			Group = group;
			Model = model;
		}
	}

	public partial class WindowDeviceList : Window
    {
		MirevelDeviceManager _manager;
		/// <summary>
		/// Rows shown in the list. BuildDeviceList clears and refills it; nothing edits it item by
		/// item.
		/// </summary>
		ObservableCollection<DeviceListItem> _deviceList;

		public WindowDeviceList(MirevelDeviceManager manager)
		{
			InitializeComponent();
			// Owner is later cast to MainWindow in the button handlers, so the current window must
			// be of that type when this window is created.
			Owner = SolteRex.Program.CurrentWindow;
			ShowInTaskbar = false;
			DataContext = this;

			Image imageAdd = new Image();
			imageAdd.Source = SolteRex.GuiImages.IconAdd.Source;
			PART_buttonAddDevice.Content = imageAdd;

			Image imageDelete = new Image();
			imageDelete.Source = SolteRex.GuiImages.IconDelete.Source;
			PART_buttonDelDevice.Content = imageDelete;

			_manager = manager;

			_deviceList = new ObservableCollection<DeviceListItem>();

			// The grouping view wraps the collection, so rows added later show up under their
			// group without resetting ItemsSource.
			CollectionViewSource view = new CollectionViewSource();
			view.Source = _deviceList;
			view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
			PART_listViewDevices.ItemsSource = view.View;

			BuildDeviceList();
		}

		/// <summary>
		/// Adds models in a fixed type order, one full pass over the manager's models per type.
		/// Groups therefore appear in this order, and within a group models keep the manager's
		/// order. Models of any type not named here are left out of the list. Example: models
		/// [A8-01 x, A4-02 y] put y under the A4-02 group first, then x.
		/// </summary>
		void BuildDeviceList()
		{
			_deviceList.Clear();

			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A4_02)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A4_03)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A8_01)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A8_03)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_AXR_01)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_AX4_01)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A4_04)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A8_04)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
			foreach (MirevelDeviceModel model in _manager.Models)
			{
				if (model.Typ == MirevelDeviceTyp.Mirag_A8_05)
				{
					DeviceListItem item = new DeviceListItem(MirevelDevices.GetDesc(model.Typ), model);
					_deviceList.Add(item);
				}
			}
		}

		List<MirevelDeviceModel> GetSelectedModels()
		{
			List<MirevelDeviceModel> list = new List<MirevelDeviceModel>();
			// SelectedItems holds DeviceListItem rows, since the view's source is _deviceList. An
			// empty selection gives an empty list.
			foreach (DeviceListItem item in PART_listViewDevices.SelectedItems)
			{
				list.Add(item.Model);
			}
			return list;
		}

		void SetTitleClick(object sender, RoutedEventArgs e)
		{
			// The sender is the title link inside a row, and walking up to its ListViewItem gives
			// the row's DeviceListItem. The new title is saved to the model at once; the list is
			// not rebuilt.
			ListViewItem LVI = TreeVisual.FindAncestor<ListViewItem>(sender);
			if (LVI != null)
			{
				DeviceListItem device = (DeviceListItem)LVI.Content;
				WindowPromt promt = new WindowPromt("Введите имя прибора", false, false);
				promt.Text = ((TextLink)sender).Text;
				if (promt.ShowDialog() == true)
				{
					device.Model.Title = promt.Text;
					device.Model.Save();
				}
			}
		}

		private void buttonAddDevice_Click(object sender, RoutedEventArgs e)
		{
			MainWindow window = (MainWindow)Owner;
			// The wizard starts with serial 0 and type A4-02; the list is rebuilt only when it
			// reports success.
			if (window.ShowCreateDeviceWindow(0, MirevelDeviceTyp.Mirag_A4_02))
			{
				BuildDeviceList();
			}
		}

		private void buttonDelDevice_Click(object sender, RoutedEventArgs e)
		{
			List<MirevelDeviceModel> models = GetSelectedModels();
			if (models.Count > 0)
			{
				MessageBoxResult result;
				if (models.Count > 1)
				{
					result = WindowMessageBox.ShowQuestion("Удалить устройства?");
				}
				else
				{
					result = WindowMessageBox.ShowQuestion("Удалить устройство?");
				}
				if (result == MessageBoxResult.Yes)
				{
					// After the loop, index is the position the last selected model had just
					// before it was deleted, and the new current device is taken from there.
					// Example: models [A, B, C] with C selected give index 2; two models remain,
					// so index drops to 1 and B becomes current.
					int index = 0;

					for (int i = 0; i < models.Count; i++)
					{
						index = _manager.Models.IndexOf(models[i]);
						_manager.Delete(models[i].Serial);
					}

					if (_manager.Models.Count > 0)
					{
						// Если индекс сдвинулся больше максимума
						if (index >= _manager.Models.Count)
						{
							// Назначаем предыдущий
							index--;
						}
						_manager.Current = _manager.Models[index];
					}
					else
					{
						_manager.Current = null;
					}

					BuildDeviceList();
				}
			}
			else
			{
				WindowMessageBox.ShowInformation("Для удаления одного или нескольких устройств сделайте выбор из списка, затем нажмите 'Удалить'");
			}
		}

		private void buttonMakeActive_Click(object sender, RoutedEventArgs e)
		{
			MainWindow window = (MainWindow)Owner;
			List<MirevelDeviceModel> models = GetSelectedModels();

			if (models.Count == 1)
			{
				window.CurrentDeviceSet(models[0]);
				Close();
			}
			else if (models.Count > 1)
			{
				WindowMessageBox.ShowWarning("Невозможно сделать активным. В списке выделено несколько устройств, выберите одно");
			}
			else
			{
				WindowMessageBox.ShowWarning("Невозможно сделать активным. В списке нет выделенных устройств");
			}
		}

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			MainWindow window = (MainWindow)Owner;
			List<MirevelDeviceModel> models = GetSelectedModels();
			
			// OK makes a device current only when exactly one is selected, but it closes the
			// window in every case.
			if (models.Count == 1)
			{
				window.CurrentDeviceSet(models[0]);
			}
			Close();
		}

		private void listViewDevices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			MainWindow window = (MainWindow)Owner;
			List<MirevelDeviceModel> models = GetSelectedModels();
			if (models.Count == 1)
			{
				window.CurrentDeviceSet(models[0]);
				// Double-click changes the current device but, unlike the make-active button,
				// leaves the window open.
				e.Handled = true;
			}
		}

	}
}
