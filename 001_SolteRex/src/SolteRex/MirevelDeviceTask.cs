/*
 * Defines a task record whose type, active state and index are XmlIgnore, so a reloaded task gets
 * the constructor values Unknown, 0 and -1. Also defines a generic table that maps combo box
 * indexes to values and display text. Indexes are assigned in insertion order, and a lookup falls
 * back to the first item or returns -1. A subclass fills the text for OutputTactic from
 * Attributes.ToText.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolteRex
{
	public class MirevelDeviceTask
	{
		[XmlIgnore]
		public TaskType TaskTyp
		{
			get;
			set;
		}
		public bool TaskIsEnabled
		{
			get;
			set;
		}
		[XmlIgnore]
		public int TaskActiveState
		{
			get;
			set;
		}
		public int TaskError
		{
			get;
			set;
		}
		public string TaskStatus
		{
			get;
			set;
		}
		public string TaskTimestamp
		{
			get;
			set;
		}
		public string TaskParam1 //время начала задачи
		{
			get;
			set;
		}
		[XmlIgnore]
		public int TaskIndex
		{
			get;
			set;
		}

		public MirevelDeviceTask()
		{
			TaskTyp = TaskType.Unknown;
			TaskIsEnabled = false;
			TaskActiveState = 0;
			TaskError = 0;
			TaskStatus = "";
			TaskTimestamp = "";
			TaskParam1 = "";
			TaskIndex = -1;
		}

		/// <summary>
		/// Runs the default constructor first, so every other field keeps its default and only the
		/// type is set.
		/// </summary>
		public MirevelDeviceTask(TaskType typ)
			: this()
		{
			TaskTyp = typ;
		}
	}


  public class ComboBoxConverterItem<T>
  {
    public int Index;
    public T Value;
    public string Text;

    public override string ToString()
    {
      return Text;
    }
  }

  public class ComboBoxConverterTable<T>
  {
    private List<ComboBoxConverterItem<T>> _items;
    public List<ComboBoxConverterItem<T>> Items
    {
      get { return _items; }
      set { _items = value; }
    }

    public ComboBoxConverterTable()
    {
      _items = new List<ComboBoxConverterItem<T>>();
    }
    public void Clear()
    {
      _items.Clear();
    }

    public void Add(T value, string text)
    {
      ComboBoxConverterItem<T> itm = new ComboBoxConverterItem<T>();
      // Each Add takes the current count as its index, so indexes run 0, 1, 2 in insertion order,
      // as long as Items is not replaced or trimmed.
      itm.Index = _items.Count;
      itm.Value = value;
      itm.Text = text;
      _items.Add(itm);
    }
    public T IndexToValue(int index)
    {
      foreach (ComboBoxConverterItem<T> item in Items)
      {
        if (item.Index == index)
        {
          return item.Value;
        }
      }
      // An unknown index returns the first item's value. On an empty list this line throws
      // ArgumentOutOfRangeException.
      return Items[0].Value;
    }
    /// <summary>
    /// The first item whose value Equals the argument wins. A null stored value throws on the
    /// Equals call, and no match returns -1.
    /// </summary>
    public int ValueToIndex(T value)
    {
      foreach (ComboBoxConverterItem<T> item in Items)
        if (item.Value.Equals(value))
          return item.Index;
      return -1;
    }
  }

  public class ComboBoxOutputTacticConvertorTable : ComboBoxConverterTable<OutputTactic>
  {
    public void Add(OutputTactic tactic)
    {
      ComboBoxConverterItem<OutputTactic> itm = new ComboBoxConverterItem<OutputTactic>();
      itm.Index = Items.Count;
      itm.Value = tactic;
      itm.Text = Attributes.ToText(tactic);
      Items.Add(itm);
    }
  }
}
