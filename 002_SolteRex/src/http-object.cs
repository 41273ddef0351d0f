/*
 * Parses and builds text lines of space-separated key="value" pairs. The pair keyed name fills
 * Name, and every other pair goes into an ordered attribute list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolteRex
{
	public class HttpAttribute
	{
		public string Name;
		public string Value;
	}

	public class HttpObject
	{
		public string Name;

		public List<HttpAttribute> Attributes = new List<HttpAttribute>();

		public void SetName(string NewName)
		{
			Name = NewName;
		}

		/// <summary>
		/// Returns the first attribute with this exact name, adding an empty one when none exists,
		/// so a lookup can grow the list.
		/// </summary>
		public HttpAttribute GetAttribyte(string AttributeName)
		{
			foreach(HttpAttribute A in Attributes)
			{
				if(A.Name == AttributeName)
					return A;
			}
			return AddAttribute(AttributeName);
		}
		
		public bool FromString(string StrObject)
		{
			String[] Tokens;
			String[] AttValue;
			// Attributes are cleared first. A token without an equals sign stops parsing with
			// false, keeping the attributes read so far.
			Attributes.Clear();
			Tokens = StrObject.Split(new char[]{' '});
			foreach(String S in Tokens)
			{
				AttValue = S.Split(new char[]{'='}, 2);
				if(AttValue.Length != 2)
					return false;
				if(AttValue[0] == "name")
				{
					Name = AttValue[1].Replace("\"", "");
				}
				else
				{
					HttpAttribute A;
					A = new HttpAttribute();
					A.Name = AttValue[0];
					A.Value = AttValue[1].Replace("\"", "");
					Attributes.Add(A);
				}
			}
			return true;
		}

		public override string ToString()
		{
			StringBuilder S = new StringBuilder("");
			
			S.Append("name=\"" + Name + "\"");
			
			foreach(HttpAttribute A in Attributes)
			{
				S.Append(" " + A.Name + "=\"" + A.Value + "\"");
			}
			// Every value is quoted and the line ends with CR LF, for example name="x" a="1".
			S.Append("\r\n");
			return S.ToString();
		}

		private HttpAttribute AddAttribute(string AttributeName)
		{
			HttpAttribute A = new HttpAttribute();
			A.Name = AttributeName;
			Attributes.Add(A);
			return A;
		}
	}
}
