/*
 * Shows the integration sensors of the bound device model as a list and lets the user add and
 * remove them. Setting Model rebuilds the list through Load, which creates an AstraShlViewModel
 * for every sensor slot whose Rpu is non-zero. Adding writes Rpu = 1 and default values into the
 * configuration, and deleting zeroes them, so the configuration and the list stay in step. The
 * collection is the only local state; all sensor data lives in the model.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows;
using System.Collections.Generic;
using SolteRex;
using System.Collections.ObjectModel;

namespace ValsaNex
{
	public partial class AstraControl : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Количество возможных датчиков
		/// </summary>
		private const int ASTRA_SENSORS_MAX_COUNT = 32;
		/// <summary>
		/// Начальный номер датчика
		/// </summary>
		public const int ASTRA_SENSORS_MIN_DIGIT = 5;
		/// <summary>
		/// Конечный номер датчика
		/// </summary>
		private const int ASTRA_SENSORS_MAX_DIGIT = 37;

		#region FIELDS
		/// <summary>
		/// Коллекция зон интеграции
		/// </summary>
		private ObservableCollection<AstraShlViewModel> _astraShlViewModelColl;
		#endregion
		
		#region PROPERTIES
		/// <summary>
		/// Registered with OnModelPropertyChanged, so every new Model value, including null,
		/// reloads the sensor list.
		/// </summary>
		public static DependencyProperty ModelProperty = 
			DependencyProperty.Register("Model", 
			typeof(MirevelDeviceModel), 
			typeof(AstraControl),
			new PropertyMetadata(OnModelPropertyChanged));
		/// <summary>
		/// Модель данных для привязки к элементам управления
		/// </summary>
		public MirevelDeviceModel Model
		{
			get { return (MirevelDeviceModel)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		public ObservableCollection<AstraShlViewModel> AstraShlViewModelColl
		{
			get
			{
				return this._astraShlViewModelColl;
			}
		}
		#endregion
		
		#region CONSTRUCTOR
		public AstraControl()
		{
			// infrastructure
			_astraShlViewModelColl = new ObservableCollection<AstraShlViewModel>();
			
			InitializeComponent();
			// The control is its own DataContext, so the XAML can bind to AstraShlViewModelColl,
			// which the constructor creates before anything else.
			DataContext = this;
			
			// buttons content
			var imageAdd = new Image(); imageAdd.Source = GuiImages.IconAdd.Source;
			PART_buttonAdd.Content = imageAdd;
			
			var imageDel = new Image(); imageDel.Source = GuiImages.IconDelete.Source;
			PART_buttonDel.Content = imageDel;
		}
		#endregion

		#region PRIVATE METHODS
		private static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			MirevelDeviceModel model = (MirevelDeviceModel)e.NewValue;

			AstraControl sampleCtrl = sender as AstraControl;
			// SetModel ignores its argument. By the time this callback runs the property already
			// holds the new value, which Load reads back through Model.
			sampleCtrl.SetModel(model);
		}
		private void SetModel(MirevelDeviceModel model)
		{
			this.Load();
		}
		/// <summary>
		/// Проброс события родительскому элементу
		/// </summary>
		private void ListViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var lv = sender as ListView;
			if (lv != null)
			{
				if (!e.Handled)
				{
					// The original event is marked handled, and a fresh MouseWheelEvent is raised
					// on the ListView's parent. This lets the parent element react to the wheel
					// instead of the ListView consuming it.
					e.Handled = true;
					var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
					eventArg.RoutedEvent = UIElement.MouseWheelEvent;
					eventArg.Source = sender;
					var parent = lv.Parent as UIElement;
					parent.RaiseEvent(eventArg);
				}
			}
		}
		private void buttonAdd_Click(object sender, RoutedEventArgs e)
		{
			// The count limit equals the number of valid sensor numbers, 5 to 36.
			if (_astraShlViewModelColl.Count < ASTRA_SENSORS_MAX_COUNT)
			{
				WindowPromt wp = new WindowPromt("Введите номер датчика от " + ASTRA_SENSORS_MIN_DIGIT.ToString() + " до " + (ASTRA_SENSORS_MAX_DIGIT - 1).ToString(), false, false);

				// формируем строку с номером датчика
				int num = ASTRA_SENSORS_MIN_DIGIT;

				// The suggested number is one past the highest number in use; with sensors 5, 6
				// and 9 it proposes 10.
				foreach (var item in _astraShlViewModelColl)
				{
					if (item.Num >= num)
					{
						num = item.Num + 1; /* неиспользуемый номер (по умолчанию) */
					}
				}
				// When 36 is already taken, the suggestion reaches 37, so the search restarts at 5
				// and takes the first free number.
				if (num >= ASTRA_SENSORS_MAX_DIGIT)
				{
					num = ASTRA_SENSORS_MIN_DIGIT;
					for (; num < ASTRA_SENSORS_MAX_DIGIT; num++)
					{
						if (!this.IsSensorAlreadyExist(num))
						{
							break; /* найден неиспользуемый номер */
						}
					}
				}
				if (num >= ASTRA_SENSORS_MAX_DIGIT)
				{
					WindowMessageBox.ShowError("Ошибка при добавлении датчика");
					return;
				}
				wp.Text = num.ToString();

				if (wp.ShowDialog() == true)
				{
					int numDigit;
					try
					{
						numDigit = System.Convert.ToInt32(wp.Text);
					}
					catch (Exception ex)
					{
						WindowMessageBox.ShowError(ex.Message);
						return;
					}
					// Typed input is checked again for range and duplicates, because the user may
					// overwrite the suggestion.
					if (numDigit < ASTRA_SENSORS_MIN_DIGIT || numDigit >= ASTRA_SENSORS_MAX_DIGIT)
					{
						WindowMessageBox.ShowError("Значение вне диапазона");
						return;
					}
					if (this.IsSensorAlreadyExist(numDigit))
					{
						WindowMessageBox.ShowError("Датчик с указанным номером уже существует");
						return;
					}

					// AdrLog and Rpu = 1 are written into the configuration, which is what makes
					// Load list this sensor again.
					AstraShlViewModel astraShlVm = new AstraShlViewModel(MirevelDeviceModelConst.GetShlsCount(this.Model.Typ), numDigit, this.Model);
					astraShlVm.AdrLog = numDigit;
					astraShlVm.Rpu = 1;
					astraShlVm.AstraShlText = "Зона " + numDigit.ToString();
					// The new row is added directly; Load would list it too, since its Rpu is now
					// set.
					this._astraShlViewModelColl.Add(astraShlVm);
				}
			}
			else
			{
				WindowMessageBox.ShowWarning("Нельзя добавить более " + (ASTRA_SENSORS_MAX_COUNT).ToString() + " зон");
			}
		}
		private bool IsSensorAlreadyExist(int num)
		{
			foreach (var item in _astraShlViewModelColl)
			{
				if (item.Num == num)
				{
					return true;
				}
			}
			return false;
		}
		private void buttonDel_Click(object sender, RoutedEventArgs e)
		{
			// копируем
			var list = new List<AstraShlViewModel>();
			// SelectedItems is copied first, because removing items from the bound collection also
			// changes the selection that would still be enumerated.
			foreach(var item in PART_listView.SelectedItems)
			{
				list.Add((AstraShlViewModel)item);
			}
			if (list.Count > 0)
			{
				MessageBoxResult res;
				if (list.Count > 1)
				{
					res = WindowMessageBox.ShowQuestion("Удалить датчики?");
				}
				else
				{
					res = WindowMessageBox.ShowQuestion("Удалить датчик?");
				}
				if (res == MessageBoxResult.Yes)
				{
					for (int i = 0; i < list.Count; i++)
					{
						// Zeroing Rpu is what keeps Load from listing the sensor again. The
						// address, section and label are cleared along with it.
						list[i].AdrLog = 0;
						list[i].Razdel = 0;
						list[i].Rpu = 0;
						list[i].AstraShlText = "";
						this._astraShlViewModelColl.Remove(list[i]);
					}
				}
			}
			else
			{
				WindowMessageBox.ShowInformation("Для удаления одного или нескольких датчиков сделайте выбор из списка, затем нажмите 'Удалить'");
			}
		}
		#endregion

		#region PUBLIC METHODS
		public void Load()
		{
			MirevelDeviceModel model = this.Model;
			// The list is cleared first, so a null model or a missing BlockDvn or Astra block
			// leaves it empty.
			this._astraShlViewModelColl.Clear();
			if (model != null && model.Config.BlockDvn != null && model.Config.BlockDvn.Astra != null)
			{
				int numOffset = MirevelDeviceModelConst.GetShlsCount(model.Typ);
				for (int i = 0; i < ASTRA_SENSORS_MAX_COUNT; i++)
				{
					// Slot i + 1 holds sensor 5 + i, matching the index used in AstraShlViewModel.
					// For example, i = 0 checks Sensors[1], which is sensor 5.
					if (model.Config.BlockDvn.Astra.Sensors[i + 1].Rpu != 0)
					{
						this._astraShlViewModelColl.Add(new AstraShlViewModel(numOffset, ASTRA_SENSORS_MIN_DIGIT + i, model));
					}
				}
			}
		}
		#endregion
	}	
}
