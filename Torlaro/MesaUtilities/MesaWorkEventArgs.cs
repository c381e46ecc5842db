/*
 * Event data carrying a work type and an arbitrary payload, with Result starting at -1 until a
 * handler sets it.
 */
using System;
using System.Collections;
using MesaUtilities;

namespace MesaUtilities
{
	/// <summary>
	/// Summary description for MesaWorkEventArgs.
	/// </summary>
	public class MesaWorkEventArgs : EventArgs
	{
		public MesaWorkType WorkType;
		public object Data;
		public int Result = -1;

		public MesaWorkEventArgs(MesaWorkType mesaWorkType, object data)
		{
			this.WorkType = mesaWorkType;
			this.Data = data;
		}

		public object[] ToObjectArray()
		{
			// Returns null unless Data is an ArrayList.
			object[] objectArray = null;
			if (this.Data is ArrayList)
			{
				objectArray = ((ArrayList)this.Data).ToArray();
			}
			return objectArray;
		}


	}
}
