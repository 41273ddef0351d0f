using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SolteRex;
using System.Windows.Media.Imaging;

namespace ValsaNex
{
	/// <summary>
	/// Тип контрола группы элементов графического интерфейса Partite
	/// </summary>
	public partial class PartiteGroupControl : UserControl
	{
		// Типы списков элементов
		private List<PartiteListControl> _items;

		// Ссылка на родительский контрол
		private PartiteControl _baseControl;

		// Состояние связи
		private PartiteStateLink _stateLink;

		// Признак, что контрол в данный момент отображается
		private bool _showed;

		// Режим охраны раздела. Только для групп контролов разделов
		private RazdelGuardMode _guardMode;

		public static DependencyProperty MasterProperty;
		public static DependencyProperty IsDragRunProperty;
		public static DependencyProperty IsDragOverProperty;

		#region EVENT

		public event PartiteLinkClickHandler OnLinkClick;

		public static readonly RoutedEvent OnShowEvent =
			EventManager.RegisterRoutedEvent("OnShow", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(PartiteGroupControl));

		public event RoutedEventHandler OnShow
		{
			add { AddHandler(OnShowEvent, value); }
			remove { RemoveHandler(OnShowEvent, value); }
		}

		public static readonly RoutedEvent OnHideEvent =
			EventManager.RegisterRoutedEvent("OnHide", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(PartiteGroupControl));

		public event RoutedEventHandler OnHide
		{
			add { AddHandler(OnHideEvent, value); }
			remove { RemoveHandler(OnHideEvent, value); }
		}

		public static readonly RoutedEvent OnModeOnEvent =
			EventManager.RegisterRoutedEvent("OnModeOn", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(PartiteGroupControl));

		public event RoutedEventHandler OnModeOn
		{
			add { AddHandler(OnModeOnEvent, value); }
			remove { RemoveHandler(OnModeOnEvent, value); }
		}

		public static readonly RoutedEvent OnModeOffEvent =
			EventManager.RegisterRoutedEvent("OnModeOff", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(PartiteGroupControl));

		public event RoutedEventHandler OnModeOff
		{
			add { AddHandler(OnModeOffEvent, value); }
			remove { RemoveHandler(OnModeOffEvent, value); }
		}

		#endregion

		/// <summary>
		/// Setter only. It relies on _items, so it must not run before the constructor has filled
		/// the list.
		/// </summary>
		public bool DesignMode
		{
			set
			{
				if (value == true)
				{
					this.BorderThickness = new Thickness(1);
				}
				else
				{
					this.BorderThickness = new Thickness(0);
				}
				borderBefore.BorderThickness = this.BorderThickness;
				// Перебрать все вложенные списки и установить там режим дизайна
				for (int q = 0; q < _items.Count; q++)
				{
					_items[q].DesignMode = value;
				}
			}
		}

		public bool IsDragRun
		{
			get { return (bool)GetValue(IsDragRunProperty); }
			set { SetValue(IsDragRunProperty, value); }
		}

		public bool IsDragOver
		{
			get { return (bool)GetValue(IsDragOverProperty); }
			set { SetValue(IsDragOverProperty, value); }
		}

		// Для группы контрола раздела переключить видимость
		public bool IsRazdelContainer
		{
			// Hidden keeps the razdel column's width so content lines up between groups. The link
			// button is also switched by Master and EnableSlaveButton, and whichever setter runs
			// last wins.
			set
			{
				if (value == true)
				{
					borderRazdel.Visibility = Visibility.Hidden;
					borderBottom.Visibility = Visibility.Visible;
					controlCaption.Visibility = Visibility.Collapsed;
					buttonLink.Visibility = Visibility.Collapsed;
				}
				else
				{
					borderRazdel.Visibility = Visibility.Visible;
					borderBottom.Visibility = Visibility.Hidden;
					controlCaption.Visibility = Visibility.Visible;
					buttonLink.Visibility = Visibility.Visible;
				}
			}
		}

		// Признак уже показанного контрола
		public bool IsShowed
		{
			get { return _showed; }
			set { _showed = value; }
		}

		// Признак подчиненного устройства
		public int Master
		{
			get { return (int)GetValue(MasterProperty); }
			// Passing the value down to the lists and the link button happens only in this CLR
			// setter. A binding or a direct SetValue on MasterProperty skips both.
			set
			{
				SetValue(MasterProperty, value);
				// Если это подчиненный контрол, то сразу у вложенных контролов 
				// включить данную возможность
				foreach (PartiteListControl item in _items)
				{
					item.Master = value;
				}
				// Any nonzero value shows the link button and zero collapses it, so Master works
				// as a flag here.
				if (value != 0)
				{
					buttonLink.Visibility = Visibility.Visible;
				}
				else
				{
					buttonLink.Visibility = Visibility.Collapsed;
				}
			}
		}

		// Индекс контрола в списке групп
		public int Index { get; set; }

		// Ссылка на родительский контрол
		public PartiteControl BaseControl
		{
			get { return _baseControl; }
			// Lists pass this reference on to items only when items are added. Set it before
			// filling the group, or earlier items keep the old reference.
			set
			{
				_baseControl = value;
				for (int q = 0; q < _items.Count; q++)
				{
					_items[q].BaseControl = value;
				}
			}
		}

		// Контрол раздела для группы контролов раздела
		public PartiteBaseControl SelfRazdel
		{
			get { return borderRazdel.Child as PartiteBaseControl; }
			set
			{
				// The reset must happen while the old razdel is still in place, because the
				// GuardMode setter ignores changes when SelfRazdel is null.
				if (value == null)
				{
					GuardMode = RazdelGuardMode.Unknow;
				}
				borderRazdel.Child = value;
			}
		}

		// Имя контрола раздела для группы контролов раздела
		public string SelfCaption
		{
			get { return controlCaption.Caption; }
			set { controlCaption.Caption = value; }
		}

		// подгруппы элементов DIN1
		public PartiteListControl Razdels
		{
			get { return controlRazdels; }
		}

		// подгруппы элементов DIN2
		public PartiteListControl Tiles
		{
			get { return controlTiles; }
		}

		// подгруппы элементов DIN3
		public PartiteListControl Outputs
		{
			get { return controlOutputs; }
		}

		// подгруппы элементов DIN4
		public PartiteListControl Users
		{
			get { return controlUsers; }
		}

		// список всех внутренних списков
		public List<PartiteListControl> Items
		{
			get { return _items; }
		}

		// получить состояние связи
		public PartiteStateLink StateLink
		{
			get { return _stateLink; }
			set
			{
				_stateLink = value;
				string res;
				// Установить картинку при отсутствии связи
				if (value == PartiteStateLink.None)
				{
					res = "pack://application:,,,/Controls/Partite/Image/partite_none.png";
				}
				else
				{
					res = "pack://application:,,,/Controls/Partite/Image/partite_present.png";
				}
				BitmapImage bi = new BitmapImage(new Uri(res));
				imageLink.Source = bi;
			}
		}

		public RazdelGuardMode GuardMode
		{
			get { return _guardMode; }
			set
			{
				// Проверить наличие элемента раздела
				if ((SelfRazdel != null) && (_guardMode != value))
				{
					// The field is stored before the events are raised, so handlers already read
					// the new mode. Only Unknow resets the background here.
					_guardMode = value;
					if (value == RazdelGuardMode.Unknow)
					{
						// режим не определен
						borderRazdel.Background = Brushes.Transparent;
					}
					else if (value == RazdelGuardMode.Off)
					{
						// генерация события снятия с охраны
						RoutedEventArgs args = new RoutedEventArgs(OnModeOffEvent);
						RaiseEvent(args);
					}
					else
					{
						// генерация события постановки на охрану
						RoutedEventArgs args = new RoutedEventArgs(OnModeOnEvent);
						RaiseEvent(args);
					}
				}
			}
		}

		// Режим доступности кнопки связи с другим устройством
		public bool EnableSlaveButton
		{
			get { return (buttonLink.Visibility == Visibility.Visible); }
			set
			{
				if (value == true)
				{
					// Unlike Master and IsRazdelContainer, this setter hides with Hidden, so the
					// button keeps its space.
					buttonLink.Visibility = Visibility.Visible;
				}
				else
				{
					buttonLink.Visibility = Visibility.Hidden;
				}
			}
		}

		static PartiteGroupControl()
		{
			MasterProperty = DependencyProperty.Register("Master",
				typeof(int), typeof(PartiteGroupControl));

			IsDragRunProperty = DependencyProperty.Register("IsDragRun",
				typeof(bool), typeof(PartiteGroupControl));

			IsDragOverProperty = DependencyProperty.Register("IsDragOver",
				typeof(bool), typeof(PartiteGroupControl));
		}

		public PartiteGroupControl()
		{
			InitializeComponent();
			// controlCaption.Typ is set in XAML during InitializeComponent, so the Caption check
			// inside passes and the caption control is created here.
			controlCaption.CreateCaptionElement();
			StateLink = PartiteStateLink.None;
			// This has no effect yet: SelfRazdel is still null, so the setter skips it.
			GuardMode = RazdelGuardMode.Unknow;
			// Добавить все контролы в общий список
			_items = new List<PartiteListControl>();
			// The order fixes each list's Index: Razdels 0, Tiles 1, Outputs 2, Users 3, Caption
			// 4.
			_items.Add(controlRazdels);
			_items.Add(controlTiles);
			_items.Add(controlOutputs);
			_items.Add(controlUsers);
			_items.Add(controlCaption);
			// Установить всем контролам списка родительский контрол
			for (int q = 0; q < _items.Count; q++)
			{
				_items[q].Index = q;
				_items[q].ParentGroup = this;
			}
			// This starts the group as a normal partition group, with the caption and link button
			// visible until told otherwise.
			IsRazdelContainer = false;
		}

		/// <summary>
		/// The point and the bounds are both in this control's own coordinates, so scaling by the
		/// LayoutTransform does not throw off the hit test.
		/// </summary>
		public bool CheckDragOver(DragEventArgs e)
		{
			// Координаты указателя мыши в контроле
			Point p = e.GetPosition(this);
			// Проверить попадание указателя в прямоугольник контрола
			if (VisualTreeHelper.GetDescendantBounds(this).Contains(p))
			{
				return true;
			}
			// Указатель не попал в контрол
			return false;
		}

		/// <summary>
		/// Добавление элемента контрола раздела
		/// </summary>
		/// <param name="item"></param>
		private void AddRazdel(PartiteBaseControl item)
		{
			// Group 0 keeps razdels as items in its Razdels list. Every other group shows a single
			// razdel in borderRazdel, and a new one replaces the previous one.
			if (Index == 0)
			{
				// Для версии с одним разделом
				Razdels.Add(item);
			}
			else
			{
				// Для версии с несколькими разделами
				item.ParentList = null;
				item.ParentGroup = this;
				item.BaseControl = BaseControl;
				SelfRazdel = item;
			}
		}

		/// <summary>
		/// Удаление элемента контрола раздела
		/// </summary>
		/// <param name="item"></param>
		private void DeleteRazdel(PartiteBaseControl item)
		{
			if (Index == 0)
			{
				Razdels.Delete(item);
			}
			else
			{
				SelfRazdel = null;
			}
		}

		/// <summary>
		/// Очистить все контролы группы
		/// </summary>
		public void ClearAll()
		{
			SelfRazdel = null;
			foreach (PartiteListControl q in _items)
			{
				q.Clear();
			}
		}

		/// <summary>
		/// Переместить элементы текущим группы в новую
		/// </summary>
		/// <param name="dest">Новая группа</param>
		public void MoveAll(PartiteGroupControl dest)
		{
			// Razdels stay with their group. Each list is moved into the first destination list of
			// the same type. The Caption list keeps its control outside _items, so its text is not
			// moved.
			foreach (PartiteListControl q in _items)
			{
				// Пропустить контрол раздела
				if (q.Typ != PartiteTyp.Razdel)
				{
					foreach (PartiteListControl w in dest.Items)
					{
						if (q.Typ == w.Typ)
						{
							q.Move(w);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Поменять местами элементы текущей и указанной группыпотомства
		/// </summary>
		/// <param name="dest">Группа с которой выполнить обмен</param>
		public void ExchangeAll(PartiteGroupControl dest)
		{
			// Pairs lists by type as MoveAll does. Razdels and caption text stay in place.
			foreach (PartiteListControl q in _items)
			{
				// Пропустить контрол раздела
				if (q.Typ != PartiteTyp.Razdel)
				{
					foreach (PartiteListControl w in dest.Items)
					{
						// Взять элемент с таким же признаком как и у текущего
						if (q.Typ == w.Typ)
						{
							q.Exchange(w);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Добавить элемент типа Partite в группу
		/// </summary>
		/// <param name="typ">Тип добавляемого элемента</param>
		/// <param name="number">Номер элемента</param>
		public void Add(PartiteTyp typ, int number)
		{
			// Создать новый элемента в группу
			PartiteBaseControl newControl = new PartiteBaseControl();
			newControl.Typ = typ;
			newControl.Number = number;
			Add(newControl);
		}

		/// <summary>
		/// Добавить элемент выхода типа Partite в группу
		/// </summary>
		/// <param name="typ">Тип добавляемого элемента</param>
		/// <param name="number">Номер элемента</param>
		/// <param name="outputStyleRDL">Тип выходного реле</param>
		public void GroupAddOutput(PartiteTyp typ, int number, int outputStyleRDL)
		{
			// Создать новый элемента в группу
			PartiteBaseControl newControl = new PartiteBaseControl();
			newControl.Typ = typ;
			newControl.Number = number;
			// Бит OutputStyleRDL определяет, что это релейный выход
			newControl.OutputStyleRDL = outputStyleRDL;
			Add(newControl);
		}

		/// <summary>
		/// Добавить элемент ключа типа Partite в группу
		/// </summary>
		/// <param name="typ">Тип добавляемого элемента</param>
		/// <param name="number">Номер элемента</param>
		public void GroupAddUserKey(PartiteTyp typ, int number)
		{
			// Создать новый элемента в группу
			PartiteBaseControl newControl = new PartiteBaseControl();
			newControl.Typ = typ;
			newControl.Number = number;
			// Бит IsUserKey определяет ключи, которые добавляются к следующему
			// номеру пользователя
			newControl.IsUserKey = true;
			Add(newControl);
		}

		/// <summary>
		/// Добавить элемент в группу
		/// </summary>
		/// <param name="item">Добавляемый элемент</param>
		public void Add(PartiteBaseControl item)
		{
			// Items of any other type, Caption among them, are silently ignored.
			switch (item.Typ)
			{
				case PartiteTyp.Output:
					Outputs.Add(item);
					break;
				case PartiteTyp.Shl:
					Tiles.Add(item);
					break;
				case PartiteTyp.User:
					Users.Add(item);
					break;
				case PartiteTyp.Razdel:
					AddRazdel(item);
					break;
			}
		}

		public void Delete(PartiteBaseControl item)
		{
			switch (item.Typ)
			{
				case PartiteTyp.Output:
					Outputs.Delete(item);
					break;
				case PartiteTyp.Shl:
					Tiles.Delete(item);
					break;
				case PartiteTyp.User:
					Users.Delete(item);
					break;
				case PartiteTyp.Razdel:
					DeleteRazdel(item);
					break;
			}
		}

		/// <summary>
		/// Установить всплывающую подсказку элементу
		/// </summary>
		/// <param name="typ">тип элемента</param>
		/// <param name="number">номер элемента</param>
		/// <param name="tooltip">всплывающая подсказка</param>
		/// <returns>Признак выполнения</returns>
		public bool SetToolTip(PartiteTyp typ, int number, string tooltip)
		{
			// Only the first list whose type matches is tried, and its result is returned even
			// when it is false.
			foreach (PartiteListControl q in Items)
			{
				if (q.Typ == typ)
				{
					if (q.SetToolTip(number, tooltip) == true)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Установить тактику работы выхода
		/// </summary>
		/// <param name="typ">Тип контрола</param>
		/// <param name="number">Номер выхода</param>
		/// <param name="tactic">Тактика работы выхода/реле</param>
		/// <returns>метод нашел необходимый спсок выходов и реле</returns>
		public bool SetTactic(PartiteTyp typ, int number, OutputTactic tactic)
		{
			bool usage = false;
			foreach (PartiteListControl q in Items)
			{
				if (q.Typ == typ)
				{
					if (q.SetTactic(number, tactic) == true)
					{
						usage = true;
					}
					// Если ищем разделы, то выходим сразу
					if (typ != PartiteTyp.Output)
					{
						return usage;
					}
				}
			}
			// Можно искать выходные реле
			return usage;
		}

		/// <summary>
		/// Установить состояние элемента
		/// </summary>
		/// <param name="typ">тип контрола</param>
		/// <param name="number">номер контрола</param>
		/// <param name="state">задаваемое состояние</param>
		/// <returns>Признак выполнения</returns>
		public bool SetState(PartiteTyp typ, int number, PartiteState state)
		{
			// Same rule as SetToolTip: the first list of the type decides the result.
			foreach (PartiteListControl q in Items)
			{
				if (q.Typ == typ)
				{
					if (q.SetState(number, state) == true)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			return false;
		}

		public void DragStart(PartiteBaseControl source)
		{
			IsDragRun = true;
		}

		public void DragStop()
		{
			IsDragRun = false;
			IsDragOver = false;
		}

		private void border1_MouseMove(object sender, MouseEventArgs e)
		{
		}

		private void border1_DragEnter(object sender, DragEventArgs e)
		{
			IsDragOver = true;
		}

		private void border1_DragLeave(object sender, DragEventArgs e)
		{
			IsDragOver = false;
		}

		private void Link_Click(object sender, RoutedEventArgs e)
		{
			// Throws NullReferenceException if nothing is subscribed. Attach a handler before the
			// button can be shown.
			OnLinkClick(this);
		}

		/// <summary>
		/// Скрыть контрол
		/// </summary>
		public void Hide()
		{
			// The event is raised before _showed changes, so handlers still see the previous
			// IsShowed value. Show follows the same order.
			RoutedEventArgs args = new RoutedEventArgs(OnHideEvent);
			RaiseEvent(args);
			_showed = false;
		}

		/// <summary>
		/// Показать контрол
		/// </summary>
		public void Show()
		{
			RoutedEventArgs args = new RoutedEventArgs(OnShowEvent);
			RaiseEvent(args);
			_showed = true;
		}
	}
}
