/*
 * An ordered, untyped parameter list shared by the request and response envelopes. Callers append
 * values with Add, which converts enums and dates first. They read values back by position with
 * Get, the indexer or GetArray. The serialized RequestParameters property copies the list out on
 * get and in on set.
 */
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Domain
{
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIRequestResponseBase
	{
		private List<object> _parms;

		[DataMember]
		public Torlaro.RequestParameters RequestParameters
		{
			// Each get builds a new RequestParameters from a copy of the list, so changing the
			// returned object does not change this one.
			get
			{
				if (_parms != null)
				{
					Torlaro.RequestParameters rParams = new Torlaro.RequestParameters(_parms.Count);
					for (int i = 0; i < _parms.Count; i++)
					{
						rParams.Set(i, _parms[i]);
					}
					return rParams;
				}
				return new Torlaro.RequestParameters();
			}
			set
			{
				// A null or empty value resets the list to an empty one rather than leaving it
				// null.
				if (value != null && value.parms != null && value.parms.Length > 0)
				{
					_parms = new List<object>(value.parms);
				}
				else
				{
					_parms = new List<object>();
				}
			}
		}

		public int Count
		{
			get
			{
				if (_parms != null)
				{
					return _parms.Count;
				}
				return 0;
			}
		}

		public void Add(object parameter)
		{
			if (_parms == null)
			{
				_parms = new List<object>();
			}
			// Enums are stored as their int value, and DateTime values as whatever
			// DateMethods.ToIsoString returns; all other values are stored unchanged.
			if (parameter is Enum)
			{
				_parms.Add((int)parameter);
			}
			else if (parameter is DateTime)
			{
				_parms.Add(DateMethods.ToIsoString((DateTime)parameter));
			}
			else if (parameter is DateTime?)
			{
				DateTime? date = (DateTime?)parameter;
				if (date != null && date.HasValue)
				{
					_parms.Add(DateMethods.ToIsoString(date, false));
				}
				else
				{
					_parms.Add(null);
				}
			}
			else
			{
				_parms.Add(parameter);
			}
		}

		public object this[int index]
		{
			get
			{
				return Get(index);
			}
		}

		public object Get(int index)
		{
			// Returns null when nothing has been added or when the index is at or past the end of
			// the list.
			if (_parms != null && index < _parms.Count)
			{
				return _parms[index];
			}
			return null;
		}

		public T[] GetArray<T>(int index = 0)
		{
			// The stored value must be an object[]; each element is cast to T. An empty array or
			// any other value gives null.
			object[] retVals = Get(index) as object[];
			if (retVals != null && retVals.Length > 0)
			{
				T[] retArray = new T[retVals.Length];
				int i = 0;
				foreach (object retVal in retVals)
				{
					retArray[i++] = (T)retVal;
				}
				return retArray;
			}
			return null;
		}
	}
}
