using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using GartaTec;
using CBViews;
using MesaUtilities;

using AppConfig;


namespace Mesa
{

	public partial class FenriNor
	{
		#region alerts
		/// <summary>
		/// returns whether the user setting asks to avoid alerts
		/// </summary>
		internal bool ShouldAvoidAlerts()
		{
			// Defaults to false, so alerts stay on when the setting is missing or cannot be read
			// as a boolean.
			bool result = false;
			string valStr = string.Empty;
			if (mesaApiUi.GetUserSetting("AvoidAlerts", ref valStr))
			{
				result = MesaUtilsBase.ParseBoolean(valStr, false);
			}
			return result;
		}

		internal void GetAlertsAsync(bool forceAlertWindow)
		{
			if (forceAlertWindow)
				_showAlertsWindow = true;

			// The worker is created once and reused, so its handlers are attached only once.
			if (_alertsWorker == null)
			{
				_alertsWorker = new BackgroundWorker();
				_alertsWorker.DoWork += new DoWorkEventHandler(Alerts_DoWork);
				_alertsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Alerts_RunWorkerCompleted);
			}
			// A request made while a fetch is running is dropped, but a forced window request
			// still sets the flag, so the running fetch's completion shows the window.
			if (!_alertsWorker.IsBusy)
			{
				// The current collection goes to the worker, so the background fetch reuses it for
				// incremental retrieval.
				_alertsWorker.RunWorkerAsync(_alertsList);
			}
		}

		private void Alerts_DoWork(object sender, DoWorkEventArgs e)
		{
			AlertsCollection oldAlertData = e.Argument as AlertsCollection;
			GetAlertsData(ref oldAlertData);
			e.Result = oldAlertData;
		}

		private void GetAlertsData(ref AlertsCollection curAlerts)
		{
			if (curAlerts == null)
				curAlerts = new AlertsCollection();

			DateTime activitySync = DateTime.MinValue;
			// A full retrieval older than 12 hours forces a full reload: activitySync stays
			// MinValue, the list is cleared and refetched.
			if (curAlerts.FullRetrievalTime > DateTime.UtcNow.AddHours(-12))
			{
				activitySync = curAlerts.LastRetrievalTime;
			}

			if (activitySync == DateTime.MinValue)
				curAlerts.Clear();   //clean out old values..

			if (activitySync == DateTime.MinValue)
				curAlerts.FullRetrievalTime = DateTime.UtcNow;

			// Stamped before the call, so anything changed during the fetch is picked up by the
			// next incremental request.
			curAlerts.LastRetrievalTime = DateTime.UtcNow;

			DataSet ds = mesaApiUi.ActvitiesRefreshReminders(activitySync);
			if (MesaUtilsBase.DSHasTableAndRowCount(ds))
			{
				curAlerts.Update(ds);
			}
		}

		private void Alerts_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// When the user avoids alerts the timer is not re-enabled, so polling stops until
			// something else starts it.
			if (!ShouldAvoidAlerts())
			{
				if (e.Error != null)
				{
					AppConfig.CustomExceptionHandler.HandleException("Error retrieving alerts", e.Error);
					// Returns without re-enabling the timer, so a failed fetch stops further
					// polling.
					return;
				}
				_alertsList = e.Result as AlertsCollection;
				if (_alertsList == null)
					_alertsList = new AlertsCollection();

				// The window opens when forced or when the fetch brought changes; otherwise
				// polling continues silently.
				if (_showAlertsWindow || _alertsList.HasUpdates())
				{
					ShowAlertsForm(); // this won't be a model window        
				}
				this.timerGetAlerts.Enabled = true;
			}
		}

		private delegate void ShowAlertsDisplayFormDelegate();
		private void ShowAlertsForm()
		{
			if (this.InvokeRequired)
			{
				Invoke(new ShowAlertsDisplayFormDelegate(ShowAlertsForm));
				return;
			}
			AlertsForm alertsForm = MesaUIFormCache.Singleton.GetExistingForm<AlertsForm>();
			if (alertsForm == null)
			{
				// populate alert window with the current known instances of alerts
				alertsForm = new AlertsForm(this.mesaApiUi);
				NonModalFormOpened(alertsForm); // track this form in our list of open non-model forms
			}
			// A forced open shows no message; a window opened by new updates does.
			bool displayMsg = !_showAlertsWindow; // choose whether to display msg      	
			_showAlertsWindow = false;

			alertsForm.ShowAlerts(this, _alertsList, displayMsg); // this will update the contents of the alert window
		}

		#endregion


		internal void AlertFormShowRelatedList(Guid activityId)
		{
			if (this.InvokeRequired)
			{
				Invoke(new TakesGuidDelegate(ListActivityRelatedObjects), new object[] { activityId });
			}
			else
			{
				ListActivityRelatedObjects(activityId);
			}
		}

		internal void ListActivityRelatedObjects(Guid activityId)
		{
			// working on main thread -here
			if (activityId != Guid.Empty)
			{
				const int contactObjectType = 4;
				DataSet ds = null;
				int count = 0;
				mesaApiUi.GetAllRelatedObjects(activityId, 0, true, ref ds, ref count);
				LookupData searchObjects = new LookupData(ds);
				if (searchObjects.Count > 0)
				{
					// Let's check if there is a user contact - they are left out of the
					// list unless they are the only related objects.
					List<NameGuidType> userContacts = new List<NameGuidType>(searchObjects.Count);
					// Iterates backwards so RemoveAt does not shift indexes still to be visited.
					for (int index = searchObjects.Count - 1; index >= 0; index--)
					{
						NameGuidType objectNameType = searchObjects[index];
						// User contacts are removed here and added back below only if nothing else
						// remains.
						if (objectNameType.Type == contactObjectType && mesaApiUi.UserObjects.IsUserContact(objectNameType.GuidId))
						{
							userContacts.Add(objectNameType);
							searchObjects.RemoveAt(index);
						}
					}

					if (searchObjects.Count == 0)
					{
						// user contact is the only one
						for (int index = userContacts.Count - 1; index >= 0; index--)
						{
							searchObjects.Add(userContacts[index]);
						}
					}
				} // If we have activity objects
				ListLookupDataInObjectList(searchObjects);
				ShowTorlaro();
			}
		}

		internal void ListRelatedObjects(Guid objectId)
		{
			if (objectId != Guid.Empty)
			{
				DataSet ds = null;
				int count = 0;
				mesaApiUi.GetAllRelatedObjects(objectId, 0, true, ref ds, ref count);
				ListLookupDataInObjectList(new LookupData(ds));
				ShowTorlaro();
			}
		}
	}
}
