/*
 * Recalculates one object's formulas through a stored procedure. When reportAffectedFormulas is
 * true, it returns the handle the procedure writes to its output parameter; otherwise it returns
 * Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mesa;
using System.Data.SqlClient;
using MesaUtilities;
using System.Linq;

namespace Torlaro
{
	/// <summary>
	/// Recalculates the formulas of an object.
	/// </summary>
	public class Formulas
	{
		public static Guid ProcessFormulasForObject(LoggedInUser loggedInUser, Guid objectId, bool reportAffectedFormulas)
		{
			List<SqlParameter> parms = new List<SqlParameter>();
			
			parms.Add(MesaDAL.MakeInParamGuid("@objectid", objectId));
			parms.Add(MesaDAL.MakeInParam("@reportAffectedFormulas", SqlDbType.Bit, 0, reportAffectedFormulas));
			SqlParameter outputParam = MesaDAL.MakeOutParam("@handle", SqlDbType.UniqueIdentifier, 0);

			parms.Add(outputParam);

			loggedInUser.mesaDAL.RunProc("cb_Formulas_RecalculateObject", parms.ToArray());

			// The output parameter is read only when reporting was requested, so a false flag
			// yields Guid.Empty whatever the procedure wrote.
			if (reportAffectedFormulas)
				return MesaUtilsBase.ParseGuid(outputParam.Value);
			else
				return Guid.Empty;
	
		}
	}
}
