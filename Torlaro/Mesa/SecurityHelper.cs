namespace Mesa 
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Runtime.Serialization.Formatters.Soap;
	using Mesa;
	using CBServer;

	using MesaUtilities;
	using MesaUtilitiesBase;

	/// <summary>
	/// Security helpers: user settings storage and authorization checks.
	/// </summary>
	public static class SecurityHelper
	{

		public static bool HasSecurityRights( MesaDAL dal, Guid userId, MesaUtilities.UserPermissions permissions )
		{
			// System administrators pass before any settings are read from the database.
			if( ServerHelper.IsSysAdmin( userId ) )
				return true;
			DateTime maxUpdate;
			// Settings type 10 holds the security configuration that is checked below.
			string userConfiguration = GetUserSettings( dal, userId, 10, out maxUpdate );
			bool isAdminUser = ServerHelper.IsUserAdmin( dal, userId );

			return MesaUtils.HasSecurityRights( userConfiguration, permissions, isAdminUser );
		}

		static public string GetUserSettings( MesaDAL dal, Guid userId, int settingsType, out DateTime lastUpdate )
		{
			lastUpdate = DateTime.MinValue;
			int id = settingsType;
			SqlParameter[] sqlParameters = { MesaDAL.MakeInParamGuid( "@userid", userId ), MesaDAL.MakeInParam( "@datafunction", SqlDbType.Int, 0, id ) };
			using( SqlDataReader rdr = dal.RunProcReader( "cb_MesaUserSettings_Get", sqlParameters ) )
			{
				if( rdr.Read() )
				{
					lastUpdate = rdr["lastupdate"].ParseDate();
					return rdr["settingsXML"].ParseString();
				}
			}
			// Returning an empty string leaves lastUpdate at DateTime.MinValue, so callers can
			// tell that no row exists.
			return string.Empty;
		}
		/// <summary>
		/// Saves the User Settings of the given type, for the chosen user
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="userSettingsType"></param>
		/// <param name="userConfigurationXml">Must be completed formated xml string</param>
		static public void SaveUserSettings( MesaDAL dal, Guid userId, int settingsType, string userConfigurationXml )
		{
			// The limit matches the VarChar(8000) parameter below, so longer XML is rejected here
			// instead of being cut short. A null string throws here.
			if( userConfigurationXml.Length > 8000 )
			{
				string errorMsg = string.Format( "Settings size is > 8000 characters.  Unable to save the settings for type {0}.", settingsType.ToString() );
				throw new ArgumentOutOfRangeException( "userConfigurationXml", errorMsg );
			}

			SqlParameter[] sqlParameters;

			sqlParameters = new SqlParameter[3];
			sqlParameters[0] = MesaDAL.MakeInParam( "@userid", SqlDbType.UniqueIdentifier, 0, userId );
			sqlParameters[1] = MesaDAL.MakeInParam( "@datafunction", SqlDbType.Int, 0, settingsType );
			sqlParameters[2] = MesaDAL.MakeInParam( "@settingsXML", SqlDbType.VarChar, 8000, userConfigurationXml );
			dal.RunProc( "cb_MesaUserSettings_Set", sqlParameters );
		}

		public static bool IsAuthorized( MesaDAL dal, Guid objectId, params SecurityRights[] rights )
		{
			// Object type 0 is passed when the caller gives none.
			return IsAuthorized( dal, objectId, 0, rights );
		}

		public static bool IsAuthorized( MesaDAL dal, Guid objectId, int objectType, params SecurityRights[] rights )
		{
			bool isAdmin = false;
			/*
			 NOTE:  there is a potential bug here.  
			 We hit the DB each time we check authorization.  It does not compare users who are trying to get in. 
			 We will need to compare 2 users by objectid and the context.  What if the user's group has changed?  
			 What if the object's permission has changed?
			 */
			int objectRights = GetSecurityRights( dal, objectId, objectType, out isAdmin );
			// Administrators skip the bit checks and pass whatever rights are requested.
			if( isAdmin )
				return true;
			return IsAuthorized( objectRights, rights );
		}

		private static int GetSecurityRights( MesaDAL dal, Guid objectId, int objectType, out bool isAdmin )
		{
			SqlParameter[] sqlParameters = { MesaDAL.MakeInParamGuid( "@objectId", objectId ), MesaDAL.MakeOutParam( "@isAdmin", SqlDbType.Bit, 0 ), 
				MesaDAL.MakeOutParam( "@securityRights", SqlDbType.Int, 0 ) };
			dal.RunProc( "cb_Security_GetRights", sqlParameters );
			isAdmin = sqlParameters[1].Value.ParseBoolean( false ); //if the isAdministrator column contains a null, then false is returned
			// A null rights output becomes 0, which denies every non-administrator request.
			int objectRights = sqlParameters[2].Value.ParseInteger( 0 );
			return objectRights;
		}

		public static bool IsAuthorized( int objectRights, params SecurityRights[] rights )
		{
			if( rights == null )
				return false;
			int authRights = 0;
			int permissions = 0;
			for( int rightsIndex = 0; rightsIndex < rights.Length; rightsIndex++ )
			{
				SecurityRights right = rights[rightsIndex];
				// Each requested value is tested for all four flags, so one combined enum value
				// counts the same as passing its flags as separate arguments.
				if( MesaUtilsBase.EnumHasSetting( (int)right, SecurityRights.Supervisor ) )
				{
					permissions |= (int)SecurityRights.NoSupervisor;
					authRights |= (int)SecurityRights.Supervisor;
				}
				if( MesaUtilsBase.EnumHasSetting( (int)right, SecurityRights.Blocked ) )
				{
					permissions |= (int)SecurityRights.NotBlocked;
					authRights |= (int)SecurityRights.Blocked;
				}
				if( MesaUtilsBase.EnumHasSetting( (int)right, SecurityRights.Write ) )
				{
					permissions |= (int)SecurityRights.NoWrite;
					authRights |= (int)SecurityRights.Write;
				}
				if( MesaUtilsBase.EnumHasSetting( (int)right, SecurityRights.Readonly ) )
				{
					permissions |= (int)SecurityRights.NoReadonly;
					authRights |= (int)SecurityRights.Readonly;
				}
			}
			// A null array was already rejected; an empty array, or values carrying none of the
			// four flags, also deny.
			if( permissions == 0 || authRights == 0 )
				return false;
			// Zero or negative object rights never authorize, so an object with no stored rights
			// denies everything that is not an administrator request.
			if( objectRights > 0 )
			{
				// A right is refused when any of its paired negative flags is set on the object,
				// even if the positive flag is also set.
				if( ( permissions & objectRights ) > 0 ) //user tries to get rights he doesn't have
					return false;
				// Every requested positive flag must be present; for example, asking for Write and
				// Readonly needs both bits set in objectRights.
				if( ( authRights & objectRights ) == authRights ) //all rights needed are there
					return true;
			}
			return false;
		}

		public static bool HasSecurityRights( MesaDAL dal, UserPermissions permissions )
		{
			Guid userId = ServerHelper.GetCurrentUserId( dal );
			return HasSecurityRights( dal, userId, permissions );
		}
	}
}
