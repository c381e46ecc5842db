using System;
using System.Data;
using System.Collections;

namespace MesaUtilities
{
	/// <summary>
	/// Summary description for ObjectIdAndOtherKey.
	/// </summary>
	public class ObjectIdAndOtherKey
	{
		public DataSet DSObjectIdAndOtherKey = new DataSet();
		private Hashtable colMesaObjects = new Hashtable();
		
		public ObjectIdAndOtherKey()
		{
		}

		/// <summary>
		/// Looks up MESA objectid that was assigned to the base system's primary key(other key)
		/// </summary>
		/// <param name="otherKey">External systems key</param>
		/// <param name="mesaObjId">mesa object id</param>
		/// <returns></returns>
		public bool GetMesaObjectIdWithOtherKey(string otherKey, ref Guid mesaObjId)
		{
			bool rslt = false;
			// An empty key never matches; a null key throws on Length.
			if((otherKey.Length > 0) && (colMesaObjects.ContainsKey(otherKey)))
			{
				try
				{
					mesaObjId = (Guid)colMesaObjects[otherKey];
					// A stored Guid.Empty counts as not found, though mesaObjId has already been
					// overwritten with it.
					rslt = Guid.Empty != mesaObjId;
				}
				catch{}
			}
			return rslt;
		}

		public int Count()
		{
			return colMesaObjects.Count;
		}
		
		/// <summary>
		/// Rebuilds the lookup from the dataset; the first row wins for a duplicate other key, and
		/// rows with a null other key are skipped.
		/// </summary>
		public void DSToHashTable()
		{
			this.colMesaObjects.Clear();
			string otherKey = string.Empty;
			if(this.DSObjectIdAndOtherKey.Tables.Contains("ObjectAndOtherKey"))
			{
				DataTable table = this.DSObjectIdAndOtherKey.Tables["ObjectAndOtherKey"];
				DataRow dr = null;
				for(int i = 0; i < table.Rows.Count; i++)
				{
					dr = table.Rows[i];
					if(System.DBNull.Value != dr["otherkey"])
					{
						otherKey = dr["otherkey"].ToString();
						if(!colMesaObjects.ContainsKey(otherKey))
							this.colMesaObjects.Add(otherKey, (Guid)dr["objectid"]);
					}
				}
				// The dataset is emptied after copying so the rows are not held twice; calling
				// again without refilling leaves the lookup empty.
				this.DSObjectIdAndOtherKey.Clear();
			}
		}
	}
}
