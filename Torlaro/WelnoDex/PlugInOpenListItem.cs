/*
 * Wraps a description, a plug-in Type and an integer object type for one list entry; ToString
 * shows the description, and CompareTo orders entries by that same text, so a sorted list matches
 * what the user reads.
 */
using System;

namespace WelnoDex
{
	public class PlugInOpenListItem : IComparable
	{
		private string _description;
		private Type _plugInType;
		private int _objectType;

		public Type PlugInType
		{
			get{return _plugInType;}
		}

		public string Description
		{
			get{return _description;}
		}

		public int ObjectType
		{
			get {return _objectType;}
		}

		public PlugInOpenListItem(string description, Type plugInType, int objectType)
		{
			_description = description;
			_plugInType = plugInType;
			_objectType = objectType;
		}

		public override string ToString()
		{
			return this._description;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// A null argument fails this test too, so CompareTo(null) throws ArgumentException
			// instead of ranking null first.
			if (obj is PlugInOpenListItem)
			{
				PlugInOpenListItem pila = (PlugInOpenListItem)obj;

				return _description.CompareTo(pila.Description);
			}
			else throw new ArgumentException("object is not a PlugInOpenListItem");
		}

		#endregion
	}
}
