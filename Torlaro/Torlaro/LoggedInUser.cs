using System;
using System.Data;
using Mesa;
using MesaUtilities;

namespace Torlaro
{

	     /// <summary>    
         /// This class holds a central record of each currently logged in user. It is the primary class 
         /// used by the server-side business logic and database access classes to identify the 
         /// currently logged in user. It is passed into every server-side business logic method. 
         /// It subclasses the generic LoggedInUserInfo, to implement app-specific members if 
         /// needed. 
         /// </summary> 

        // Note: Since CBHostLib has no executable of its own, no "public static CBHostLib Instance" is possible
        [Serializable]
	public sealed class LoggedInUser : LoggedInUserInfo
	{
		
		/// <summary>
		/// Fixed key of the system admin user in the central database.
		/// </summary>
		private static readonly Guid SYSADMINID				//the system admin user (central database) key.
			= new Guid("a3f13d51-9f5a-4088-bf5e-f701cd31bc59");
        private string _sqlUserName = string.Empty;
		private MesaDAL _dal;
        private Version _applicationVersion = new Version();
		private Guid _contactId = Guid.Empty;
		private string _contactName = string.Empty;
        private string _connectionString;
        private string _applicationKey;

        #region public properties

        /// <summary>
        /// Gets the MesaDAL object for the current enterprise database.
        /// </summary>
        public MesaDAL mesaDAL
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // A DAL passed to the constructor is reused. Otherwise each read builds a new
                // MesaDAL from the connection string, so two reads give different instances.
                if (_dal != null)
                    return _dal;

                // Throws when the DataRow constructor found no SQL user name or password, because
                // no connection string was then built.
                if (string.IsNullOrEmpty(_connectionString))
                    throw new Exception("Torlaro DAL has no connection string.");
                return new MesaDAL(_connectionString);
            }
        }
        
        /// <summary>
        /// Gets the user id of the current User.
        /// </summary>
        public Guid UserId
		{
			get 
			{
				return this.MesaUserId;
			}
		}

        /// <summary>
        /// Gets the SqlUserName for the current User.
        /// </summary>
        internal string SqlUserName
        {
            get
            {
                return _sqlUserName;
            }
        }

        /// <summary>
        /// Gets the Application Key for the current User.
        /// </summary>
        public string ApplicationKey
        {
            get
            {
                return _applicationKey;
            }
        }

        /// <summary>
        /// Gets the Application Version of the current User's Application.
        /// </summary>
        public Version ApplicationVersion
        {
            get
            {
                return this._applicationVersion;
            }
        }

        /// <summary>
        /// Gets the ContactId of the users's Contact.
        /// </summary>
        public Guid ContactId
        {
            get
            {
                return this._contactId;
            }
        }

        /// <summary>
        /// Gets the Name of the users's Contact.
        /// </summary>
        public string ContactName
        {
            get
            {
                return this._contactName;
            }
        }

        public TimeZoneInfo UserTimeZone { get; set; }

        /// <summary>
        /// Treats Local and Unspecified values as wall-clock time in the user's zone. Local values
        /// are re-tagged Unspecified because ConvertTimeToUtc rejects a Local kind paired with a
        /// non-local zone. Returns the value unchanged for MinValue input, for values already Utc, or
        /// when no zone is set.
        /// </summary>
        public DateTime ConvertToUtc(DateTime val)
        {
            if (UserTimeZone != null && val != DateTime.MinValue && val.Kind != DateTimeKind.Utc)
            {
                if (val.Kind == DateTimeKind.Local)
                    return TimeZoneInfo.ConvertTimeToUtc(new DateTime(val.Ticks, DateTimeKind.Unspecified), UserTimeZone);
                else
                    return TimeZoneInfo.ConvertTimeToUtc(val, UserTimeZone);
            }

            return val;
        }

        /// <summary>
        /// Any value not marked Local is taken as UTC. Returns the value unchanged for MinValue input,
        /// for Local values, or when no zone is set.
        /// </summary>
        public DateTime ConvertToLocal(DateTime val)
        {
            if (UserTimeZone != null && val != DateTime.MinValue && val.Kind != DateTimeKind.Local)
        {
                return TimeZoneInfo.ConvertTimeFromUtc(val, UserTimeZone);
            }

            return val;
        }
        #endregion

        /// <summary>
        /// Construct a logged in user object for web usage.  (Constructed at login time)
        /// Will likely be modified later to support default date formatting and other localization info.
        /// </summary>
        public LoggedInUser(string userName, Guid mesaUserId, string hostApplication, MesaDAL dal) : base(userName, mesaUserId, hostApplication)
        {
            _dal = dal;
            // Each user built this way gets a new session id; the DataRow constructor reads it
            // from the row instead.
            this.SessionId = Guid.NewGuid();

        }

        /// <summary>
        /// Construct a logged in user object for web usage.  (Constructed at login time)
        /// </summary>
        public LoggedInUser(DataRow userInformation, ServerConfig serverConfig) : base(null, Guid.Empty, null)
        {

            if (userInformation != null)
            {
                this.SessionId = MesaUtilsBase.ParseGuid(userInformation["sessionid"]);
                this.MesaUserId = MesaUtilsBase.ParseGuid(userInformation["userid"]);
                this.UserName = MesaUtilsBase.ParseString(userInformation["username"]);
                this.UserIsAdmin = MesaUtilsBase.ParseBoolean(userInformation["isadmin"], false);
                this._contactId = MesaUtilsBase.ParseGuid(userInformation["contactid"]);
                this._contactName = MesaUtilsBase.ParseString(userInformation["contactname"]);
                this._sqlUserName = MesaUtilsBase.ParseString(userInformation["sqluser"]);
                string sqlPassword = MesaUtilsBase.ParseString(userInformation["sqlpw"]);

                // The application key, version and time zone columns are optional; when a column
                // is absent the field keeps its default.
                if (userInformation.Table.Columns.Contains("applicationkey"))
                    this._applicationKey = MesaUtilsBase.ParseString(userInformation["applicationkey"]);

                if (userInformation.Table.Columns.Contains("version"))
                {
                    string version = MesaUtilsBase.ParseString(userInformation["version"]);
                    if (!string.IsNullOrEmpty(version))
                        this._applicationVersion = new Version(version);
                    else
                        this._applicationVersion = new Version();
                }

                if (userInformation.Table.Columns.Contains("timezoneid"))
                {
                    string userTimeZoneId = MesaUtilsBase.ParseString(userInformation["timezoneid"]);
                    // Throws when the id is not a system time zone.
                    UserTimeZone = TimeZoneInfo.FindSystemTimeZoneById(userTimeZoneId);
                }

          
                SetupDalConnection(serverConfig, sqlPassword);

            }

        }

        private void SetupDalConnection(ServerConfig serverConfig, string password)
        {

            // A connection string is built only when both user name and password are present.
            if (!string.IsNullOrEmpty(_sqlUserName) && !string.IsNullOrEmpty(password))
            {
                
                    this._connectionString = serverConfig.GetConnectionString(_sqlUserName, password);
                    
            }
        }

         /// <summary>
        /// Validates the mesaDAL for this user (tests the connection string). 
        /// </summary>
         internal void VerifyDalConnection()
         {   
             // mesaDAL throws rather than returning null when it has no connection string, so the
             // null check below is not reached in that case.
             MesaDAL dal = this.mesaDAL;

             if (dal == null)
                 throw new Exception(string.Format("The SQL connection for {0} has not been initialized.", this.UserName));

             try
             {
                string sqlCmd = "SELECT val FROM MesaSysSettings WHERE [desc] = 'EnterpriseServerId'";
                dal.ExecuteScalar(sqlCmd);
             }
             catch (Exception ex)
             {
                // A login failure is rethrown with the user's name; any other error is logged by
                // the handler, which rethrows it.
                if (ex.Message.StartsWith("Login failed for user"))
                    throw new Exception(string.Format("The SQL connection information for {0} is not correct", this.UserName), ex);
                else
                    CustomExceptionHandler.HandleException(ex, true);

             }

         }


        public override string ToString()
        {
            return this.UserName;
        }
    }
}
