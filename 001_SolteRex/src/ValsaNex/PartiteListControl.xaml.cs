using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolteRex;
using System.Windows.Markup;
using System.Windows.Documents;

namespace ValsaNex
{
	/// <summary>
	/// Тип контрола, представляющей собой внутренний список элементов графического интерфейса Partite
	/// </summary>
	public partial class PartiteListControl : UserControl
	{
		// Список обрабатываемых элементов графического интерфейса
		private List<PartiteBaseControl> _items;

		// Контрол верхнего уровня списков элементов Partite
		private PartiteGroupControl _parentGroup;

		// Ссылка на родительский контрол
		private PartiteControl _baseControl;

		// Признак типа списка, собственно выполняющего сортировку
		public static DependencyProperty TypProperty;

		// Признак подчиненности устройства
		public static DependencyProperty MasterProperty;

		public List<PartiteBaseControl> Items
		{
			get { return _items; }
		}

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
				borderAfter.BorderThickness = this.BorderThickness;
			}
		}

		public int Master
		{
			get { return (int)GetValue(MasterProperty); }
			set { SetValue(MasterProperty, value); }
		}

		public PartiteTyp Typ
		{
			get { return (PartiteTyp)GetValue(TypProperty); }
			set { SetValue(TypProperty, value); }
		}

		public int Index { get; set; }

		// Контрол верхнего уровня списков элементов Partite
		public PartiteGroupControl ParentGroup
		{
			get { return _parentGroup; }
			set { _parentGroup = value; }
		}

		// Ссылка на родительский контрол
		public PartiteControl BaseControl
		{
			get { return _baseControl; }
			set { _baseControl = value; }
		}


		public string Caption
		{
			// Valid only for a Caption list after CreateCaptionElement. Otherwise Children[0] is
			// missing (out of range) or the "as" cast yields null, and either way this throws.
			get { return (stackPanel1.Children[0] as PartiteCaptionControl).Value; }
			set { (stackPanel1.Children[0] as PartiteCaptionControl).Value = value; }
		}

		static PartiteListControl()
		{
			TypProperty = DependencyProperty.Register("Typ",
				typeof(PartiteTyp), typeof(PartiteListControl));

			MasterProperty = DependencyProperty.Register("Master",
				typeof(int), typeof(PartiteListControl));
		}

		/// <summary>
		/// Конструктор контрола
		/// </summary>
		public PartiteListControl()
		{
			InitializeComponent();

			_items = new List<PartiteBaseControl>();
			_parentGroup = null;
			_baseControl = null;
		}

		/// <summary>
		/// Создать контрол для подписи раздела
		/// </summary>
		public void CreateCaptionElement()
		{
			// Typ must already be set, as it is by XAML. Calling this twice adds a second caption
			// control and leaves Caption reading the first.
			if (Typ == PartiteTyp.Caption)
			{
				PartiteCaptionControl caption = new PartiteCaptionControl();
				// Подключить событие на обработку изменения имени раздела
				caption.OnChangeRazdelName +=
					new ChangeRazdelNameHandler(OnChangeRazdelName);
				// Разместить контрол по центру строки
				caption.VerticalAlignment = VerticalAlignment.Center;
				stackPanel1.Children.Add(caption);
			}
		}

		/// <summary>
		/// Обработка события от контрола ввода имени раздела
		/// (признак того, что имя раздела было введено вручную)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="razdel"></param>
		/// <param name="text"></param>
		private void OnChangeRazdelName(object sender, int razdel, string text)
		{
			// Сразу сохранить конфигурацию, так как одной подписи данных нет
			BaseControl.Save();
		}

		/// <summary>
		/// Добавить элемент в список с сортировкой
		/// </summary>
		/// <param name="item">добавляемый элемент</param>
		private void AddSort(PartiteBaseControl item)
		{
			// Inserting after equal keys keeps the order in which items were added. Plain items:
			// [2,5] plus 5 gives [2,5,5].
			int i = 0;
			// Пользователь с кодом доступа и с разрешением постановки только на охрану
			// должен стоять последним в списке и по номеру и по разрешению постановки.
			// 
			// Рассмотрим сначала вариант, когда пользователь с данными характеристиками.
			if ((item.Typ == PartiteTyp.User) && (item.IsUserKey == true))
			{
				// Получить соответствующий код группы доступа
				int groupAdd = (item.Number - 1) / 8;
				// Получить соответствующий код разрешения постановки на охрану
				int codeAdd = (item.Number - 1) % 8;
				// Перебрать все элементы списка
				i = 0;
				while (i < _items.Count)
				{
					int groupItems = (_items[i].Number - 1) / 8;
					int codeItems = (_items[i].Number - 1) % 8;
					if ((codeAdd < codeItems) ||
						((groupAdd < groupItems) && (codeAdd == codeItems)))
					{
						break;
					}
					i++;
				}
			}
			else
			{
				// Найти место для вставки (по возрастанию номера)
				i = 0;
				while (i < _items.Count)
				{
					if (item.Number < _items[i].Number)
					{
						break;
					}
					i++;
				}
			}
			// _items and the panel children stay index-aligned. This holds only while the panel
			// has no other children, which is not true of a Caption list.
			_items.Insert(i, item);
			stackPanel1.Children.Insert(i, item);
		}

		/// <summary>
		/// Очистить список с одновременным удалением визуальных элементов
		/// </summary>
		public void Clear()
		{
			// A Caption list keeps its caption control and only loses its text. Other lists drop
			// all visuals.
			if (Typ == PartiteTyp.Caption)
			{
				Caption = "";
			}
			else
			{
				stackPanel1.Children.Clear();
			}
			_items.Clear();
		}

		/// <summary>
		/// Переместить все элементы в другой список
		/// </summary>
		/// <param name="dest">список, в который перемещаются все элементы</param>
		public void Move(PartiteListControl dest)
		{
			if (_items.Count > 0)
			{
				// Создать временный список
				List<PartiteBaseControl> temp = new List<PartiteBaseControl>();
				// A copy is needed because Delete changes _items. Enumerating _items directly
				// would throw InvalidOperationException.
				temp.AddRange(_items);
				// Перебрать элементы временного списка
				foreach (PartiteBaseControl q in temp)
				{
					Delete(q);
					// dest.Add retypes the item to dest's type and sorts it into place.
					dest.Add(q);
				}
			}
		}

		/// <summary>
		/// Обменять содержимое между текущим списком и списком из параметра
		/// </summary>
		/// <param name="dest">список, содержимое которого будет заменено</param>
		public void Exchange(PartiteListControl dest)
		{
			// Создать копию текущего списка
			List<PartiteBaseControl> destTemp = new List<PartiteBaseControl>();
			// Everything is removed from both panels before anything is added. Re-adding an item
			// while it is still in the other panel would give it two visual parents and throw.
			destTemp.AddRange(_items);
			// Создать копию списка назначения
			List<PartiteBaseControl> srcTemp = new List<PartiteBaseControl>();
			srcTemp.AddRange(dest.Items);
			// Очистить текущий список
			foreach (PartiteBaseControl q in destTemp)
			{
				Delete(q);
			}
			// Очистить список в параметре
			foreach (PartiteBaseControl q in srcTemp)
			{
				dest.Delete(q);
			}
			// Заполнить текущий список из копии
			foreach (PartiteBaseControl q in srcTemp)
			{
				Add(q);
			}
			// Заполнить список назначения из копии
			foreach (PartiteBaseControl q in destTemp)
			{
				dest.Add(q);
			}
		}

		/// <summary>
		/// Добавить в список элемент
		/// </summary>
		public void Add(int number)
		{
			PartiteBaseControl newControl = new PartiteBaseControl();
			newControl.Number = number;
			Add(newControl);
		}

		/// <summary>
		/// Добавить в список элемент
		/// </summary>
		/// <param name="item">добавляемый элемент</param>
		public void Add(PartiteBaseControl item)
		{
			// Установить ссылку на родительский элемент
			item.BaseControl = BaseControl;
			// Установить ссылку на контрол верхнего уровня
			item.ParentGroup = ParentGroup;
			// Установить ссылку на родительский список
			item.ParentList = this;
			// Установить тип добавляемого элемента
			item.Typ = Typ;
			AddSort(item);
		}

		/// <summary>
		/// Удалить элемент из списка
		/// </summary>
		/// <param name="item">удаляемый элемент</param>
		public void Delete(PartiteBaseControl item)
		{
			// Removing an item that is not in the list leaves _items unchanged.
			_items.Remove(item);
			stackPanel1.Children.Remove(item);
		}

		/// <summary>
		/// Установить элементу списка всплывающую подсказку
		/// </summary>
		/// <param name="number">номер элемента в списке</param>
		/// <param name="tooltip">Всплывающая подсказка</param>
		/// <returns>True - элемент с указанным номером был найден,
		/// false - элемент отсутствует в списке</returns>
		public bool SetToolTip(int number, string tooltip)
		{
			foreach (PartiteBaseControl q in Items)
			{
				if (q.Number == number)
				{
					// Only the first item with this number gets the tooltip. SetState also stops
					// at the first match.
					q.Hint = tooltip;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Установить тактику работы выхода
		/// </summary>
		/// <param name="number">Номер выхода</param>
		/// <param name="tactic">Тактика работы выхода/реле</param>
		/// <returns>true - выход с указанным номером был найден,
		/// false - выход отсутствует в списке</returns>
		public bool SetTactic(int number, OutputTactic tactic)
		{
			bool usage = false;
			foreach (PartiteBaseControl q in Items)
			{
				// Unlike SetToolTip and SetState, every item with this number gets the tactic.
				if (q.Number == number)
				{
					q.Tactic = tactic;
					usage = true;
				}
			}
			return usage;
		}

		/// <summary>
		/// Установить состояние элемента
		/// </summary>
		/// <param name="number">номер элемента</param>
		/// <param name="state">задаваемое состояние</param>
		/// <returns></returns>
		public bool SetState(int number, PartiteState state)
		{
			foreach (PartiteBaseControl q in Items)
			{
				if (q.Number == number)
				{
					q.State = state;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Конвертер для типа списка контрола Partite
	/// </summary>
	public class PartiteListTypConverter : System.Windows.Data.IValueConverter
	{
		public PartiteListTypConverter()
		{
		}

		public object Convert(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			switch ((PartiteTyp)value)
			{
				case PartiteTyp.Razdel: return "Разделы";
				case PartiteTyp.Shl: return "Шлейфы";
				case PartiteTyp.User: return "Пользователи";
				case PartiteTyp.Output: return "Выходы";
				case PartiteTyp.Caption: return "Название раздела";
			}
			// Types not listed above show this fallback text.
			return "Не определено";
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
