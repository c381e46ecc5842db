/*
 * Presents the rows of a linked recordset, fetched through the UI API, as a read-only IList whose
 * items are DataRow objects from the first table of the returned DataSet. The constructor fills
 * the DataSet and the recordset id by ref. Count and the indexer read from that table, and
 * CloseRecordset releases the results by that id once the caller is done. The mutating members
 * either do nothing or return -1.
 */
using System;
using System.Collections;
using System.Data;

namespace GartaTec
{
	[Serializable]
	public class SlimLinkedRecordset : IList, ICollection, IEnumerable
	{
		private DataSet _dataSet = null;
		private Guid _recordsetID;
		private Mesa.MesaApiUi _mesaApiUi;

        public SlimLinkedRecordset(Mesa.MesaApiUi mesaApiUI, 
                                   string parentChain, 
                                   Guid relatedTo)
		{
            _mesaApiUi = mesaApiUI;
            // With a null API object, _dataSet stays null, so Count is 0 and Contains and IndexOf
            // return false and -1 without touching the indexer.
            if (_mesaApiUi != null)
            {
                int queryMode = 0;
                // The query mode is 0 by default and becomes 2 when the UI shows inactive objects;
                // the value is passed straight to the API call.
                if (_mesaApiUi.ShowInactiveObjects)
                    queryMode = 2;

                _mesaApiUi.TabularGetSlimLinkedRecordset(relatedTo, parentChain, queryMode, ref _dataSet, ref _recordsetID);
            }
		}

		public void CloseRecordset()
		{
			_mesaApiUi.FindClearResults(_recordsetID);
		}

		#region IList Members

		public int Add(object value) 
		{
			return (-1);		// This is a read only collection
		}

		public void Clear() 
		{
		}

		public bool Contains(object value) 
		{
			bool found = false;
			
			for (int i = 0; i < this.Count; i++)
			{
				// == on object compares references, so only the very same DataRow instance
				// matches; a different row with equal values does not.
				if (this[i] == value)
				{
					found = true;
					break;
				}
			}

			return found;
		}

		public int IndexOf(object value)
		{
			int returnIndex = -1;

			for (int i = 0; i < this.Count; i++)
			{
				// Same reference comparison as Contains, so the first index holding that exact row
				// object is returned, or -1.
				if (this[i] == value)
				{
					returnIndex = i;
					break;
				}
			}

			return returnIndex;
		}

		public void Insert(int index, object value) 
		{
		}

		public bool IsFixedSize 
		{
			get {return true;}
		}

		public bool IsReadOnly 
		{
			get {return true;}
		}

		public void Remove(object value) 
		{
		}

		public void RemoveAt(int index) 
		{
		}

		public object this[ int rowNbr ] 
		{
			get
			{
				return (_dataSet.Tables[0].Rows[rowNbr]);
			}
			set
			{
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Count 
		{
			get 
			{
				if (_dataSet == null)
					return 0;
				else
					return _dataSet.Tables[0].Rows.Count;
			}
		}

		public bool IsSynchronized
		{
			get {return false;}
		}

		public object SyncRoot
		{
			get {return this;}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion

	}
}
