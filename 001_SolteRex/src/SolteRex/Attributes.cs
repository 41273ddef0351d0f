using System;
using System.Reflection;


namespace SolteRex
{
	public static class Attributes
	{
		/// <summary>
		/// The text of the member's EnumText attribute; a member without one gives its name, a
		/// value that is no member gives its number.
		/// </summary>
		public static string ToText(this Enum value)
		{
			FieldInfo field = value.GetType().GetField(value.ToString());

			if (field != null)
			{
				var attr = (EnumTextAttribute)Attribute.GetCustomAttribute(field, typeof(EnumTextAttribute));

				if (attr != null)
				{
					return attr.Text;
				}
			}

			return value.ToString();
		}
	}
}
