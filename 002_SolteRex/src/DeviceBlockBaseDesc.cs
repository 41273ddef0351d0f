using System;
using System.Collections.Generic;

namespace SolteRex
{
	/// <summary>
	/// Шапка блока данных
	/// </summary>
	public class DeviceBlockBaseDesc
	{
		public DeviceBlockBaseTyp Typ;
		public int Size;
		public MsrvCommandCode CmdWrite;
		public MsrvCommandCode CmdRead;
		public string Desc;
	}

	/// <summary>
	/// Таблица типов блоков данных
	/// </summary>
	public class DeviceBlockBaseTable
	{
		private const string XML_PATH = @"pack://application:,,,/SLibX;component/Mirevel/Device/Base/Base.xml";

		private static List<DeviceBlockBaseDesc> _items;

		/// <summary>
		/// The table is static, so the setter replaces it for all callers.
		/// </summary>
		public static List<DeviceBlockBaseDesc> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		/// <summary>
		/// Loaded once from the embedded Base.xml resource on first use of the class. If loading
		/// throws, every later access to the class fails with TypeInitializationException.
		/// </summary>
		static DeviceBlockBaseTable()
		{
            _items = (List<DeviceBlockBaseDesc>)Xmler.LoadResource(XML_PATH, typeof(List<DeviceBlockBaseDesc>));
		}

		/// <summary>
		/// Linear search. With duplicate Typ entries the first one in the table wins; a type not in
		/// the table gives null.
		/// </summary>
		private static DeviceBlockBaseDesc Search(DeviceBlockBaseTyp typ)
		{
			foreach (DeviceBlockBaseDesc item in Items)
			{
				if (item.Typ == typ)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Код команды для блока типа typ
		/// </summary>
		/// <param name="typ">Тип блока</param>
		/// <param name="write">Направление команды [на чтение / на запись]</param>
		/// <returns>Код команды</returns>
		public static MsrvCommandCode GetCommandCode(DeviceBlockBaseTyp typ, bool write)
		{
			DeviceBlockBaseDesc item = Search(typ);

			if (item != null)
			{
				if(write == true)
				{
					return item.CmdWrite;
				}

				return item.CmdRead;
			}

			// Unknown block types give MSRV_UNKNOW here, and size 0 or an empty description in the
			// getters below, instead of throwing.
			return MsrvCommandCode.MSRV_UNKNOW;
		}

		/// <summary>
		/// Получить размер блока типа typ
		/// </summary>
		/// <param name="typ">Тип блока</param>
		/// <returns>Размер</returns>
		public static Int32 GetSize(DeviceBlockBaseTyp typ)
		{
			DeviceBlockBaseDesc item = Search(typ);

			if(item != null)
			{
				return item.Size;
			}

			return 0;
		}

		/// <summary>
		/// Получить описание блока типа typ
		/// </summary>
		/// <param name="typ">Тип блока</param>
		/// <returns>Описание</returns>
		public static String GetDesc(DeviceBlockBaseTyp typ)
		{
			DeviceBlockBaseDesc item = Search(typ);

			if (item != null)
			{
				return item.Desc;
			}

			return "";
		}
	}
}
