/*
 * Edits the activity part of a report's criteria: activity type, priorities, status flags, a start
 * date range, and which users' activities are covered. StructureToScreen loads a ReportInfo into
 * the controls and ScreenToStructure writes the controls back into one. Every control handler ends
 * in FireChangedEvent, which raises Changed unless _bLoading is set, so values set by code during
 * loading are not reported as user edits. The selected-users list is filled from a lookup dialog
 * and pruned with the Delete key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Mesa;
using MesaUtilities;

namespace GartaTec
{
   public partial class MainCriteriaActivities : UserControl, IMainCriteria
   {
      #region Private Members
      MesaApiUi _mesaApiUi;
      ReportInfo _reportInfo;
      /// <summary>
      /// True only while StructureToScreen is setting controls, whose CheckedChanged handlers would
      /// otherwise raise Changed.
      /// </summary>
      bool _bLoading;

      #endregion

      #region Constructors
      public MainCriteriaActivities(MesaApiUi mesaApiUi, ReportInfo reportInfo)
      {
         _mesaApiUi = mesaApiUi;
         _reportInfo = reportInfo;
         InitializeComponent();

         // Must follow InitializeComponent, because dateStartRange is only created there.
         dateStartRange.FirstDayOfWeek = _mesaApiUi.FirstDayOfWeek;
      }
      #endregion

      /// <summary>
      /// Main criteria has been updated
      /// </summary>
      public event MainCriteriaChanged Changed;


      #region IMainCriteria Members

      /// <summary>
      /// Transfer data from screen to structures
      /// </summary>
      /// <param name="reportInfo">Report info structure</param>
      public void ScreenToStructure(ref ReportInfo reportInfo)
      {
         // Starts from None and ORs in one flag per checked box, so with neither box checked the
         // type stays None.
         ReportActivityTypes type = ReportActivityTypes.None;
         if (chkTask.Checked)
         {
            type |= ReportActivityTypes.Task;
         }

         if (chkAppointments.Checked)
         {
            type |= ReportActivityTypes.Appointment;
         }

         reportInfo.ActivityCriteria.Type = type;
         reportInfo.ActivityCriteria.DateRangeInfo.FromDateSelector(dateStartRange);

         reportInfo.ActivityCriteria.ScheduledFor = GetScheduledFor();

         // UserList is rewritten only in SelectedUsers mode; in the other modes the stored list is
         // left untouched, so the current user shown in the list box for JustMe or All is never
         // saved.
         if (reportInfo.ActivityCriteria.ScheduledFor == ReportActivitiesScheduledFor.SelectedUsers)
         {
            reportInfo.ActivityCriteria.UserList.Clear();
            
            // Every item in the list box is saved, not just the highlighted ones; highlighting
            // only matters for the Delete key.
            foreach (NameGuidType uType in lbxUsers.Items)
            {
               reportInfo.ActivityCriteria.UserList.Add(uType.GuidId);
            }
         }

         reportInfo.ActivityCriteria.ShowCompleted = chkCompleted.Checked;
         reportInfo.ActivityCriteria.ShowInactive = chkInactive.Checked;

         // Reset to 0 first so boxes that were cleared drop out; with Low and High checked the
         // result is the Low bit ORed with the High bit.
         reportInfo.ActivityCriteria.Priorities = 0;
         if (chkLow.Checked)
         {
            reportInfo.ActivityCriteria.Priorities |= (int)ReportPriorities.Low;
         }
         if (chkMedium.Checked)
         {
            reportInfo.ActivityCriteria.Priorities |= (int)ReportPriorities.Medium;
         }
         if (chkHigh.Checked)
         {
            reportInfo.ActivityCriteria.Priorities |= (int)ReportPriorities.High;
         }
      }

      private ReportActivitiesScheduledFor GetScheduledFor()
      {
         if (radioAllUsers.Checked) return ReportActivitiesScheduledFor.All;
         if (radioJustMe.Checked) return ReportActivitiesScheduledFor.JustMe;
         if (radioSelectedUsers.Checked) return ReportActivitiesScheduledFor.SelectedUsers;

         // Reached when no radio button is checked, for example before StructureToScreen has set
         // one.
         return ReportActivitiesScheduledFor.All;
      }

      /// <summary>
      /// Transfer data from structures to the screen
      /// </summary>
      /// <param name="reportInfo">Report info structure</param>
      public void StructureToScreen(ReportInfo reportInfo)
      {
         _bLoading = true;

         // Any other type value, such as None, leaves both check boxes as they were.
         switch (reportInfo.ActivityCriteria.Type)
         {
            case ReportActivityTypes.Appointment:
               chkTask.Checked = false;
               chkAppointments.Checked = true;
               break;

            case ReportActivityTypes.Task:
               chkTask.Checked = true;
               chkAppointments.Checked = false;
               break;

            case ReportActivityTypes.Both:
               chkTask.Checked = true;
               chkAppointments.Checked = true;
               break;
         }

         chkCompleted.Checked = reportInfo.ActivityCriteria.ShowCompleted;
         chkInactive.Checked = reportInfo.ActivityCriteria.ShowInactive;

         // Each box is a bit test: if Priorities holds only the Medium bit, only chkMedium ends up
         // checked.
         chkHigh.Checked = (reportInfo.ActivityCriteria.Priorities & (int)ReportPriorities.High) > 0;
         chkMedium.Checked = (reportInfo.ActivityCriteria.Priorities & (int)ReportPriorities.Medium) > 0;
         chkLow.Checked = (reportInfo.ActivityCriteria.Priorities & (int)ReportPriorities.Low) > 0;

         reportInfo.ActivityCriteria.DateRangeInfo.ToDateSelector(ref dateStartRange);

         switch (reportInfo.ActivityCriteria.ScheduledFor)
         {
            case ReportActivitiesScheduledFor.JustMe:
               radioJustMe.Checked = true;
               break;

            case ReportActivitiesScheduledFor.All:
               radioAllUsers.Checked = true;
               break;

            case ReportActivitiesScheduledFor.SelectedUsers:

               radioSelectedUsers.Checked = true;

               // Ids that are not found in the user list are skipped.
               UserList ul = _mesaApiUi.GetUserList();
               foreach (Guid id in reportInfo.ActivityCriteria.UserList)
               {
                  User u = ul[id];
                  if (u != null)
                  {
                     NameGuidType ut = u.ToNameGuidType();

                     if (!lbxUsers.Items.Contains(ut))
                     {
                        ut.Name = MesaUtilsBase.ParseName(ut.Name);
                        lbxUsers.Items.Add(ut);
                     }
                  }
               }
               break;
         }

         // If JustMe or All, add current user to test display,
         // but do not save this list
         if(reportInfo.ActivityCriteria.ScheduledFor != ReportActivitiesScheduledFor.SelectedUsers)
         {
            // The display name comes from the user's contact object when one exists; otherwise the
            // name returned by GetCurrentUserNameType is kept.
            UsersObject uo = _mesaApiUi.UserObjects;
            NameGuidType ngt = _mesaApiUi.GetCurrentUserNameType();
            NameGuidType contact = uo.GetContactObject(ngt.GuidId);
            if(contact != null)
            {
               ngt.Name = MesaUtilsBase.ParseName(contact.Name);
            }

            if (!lbxUsers.Items.Contains(ngt))
            {
               lbxUsers.Items.Add(ngt);
            }
         }

         // Brings the list box's enabled state in line with the radio button that was just loaded.
         UpdateUIElements();

         // Cleared last, so only edits made after loading raise Changed.
         _bLoading = false;
      }

      private void UpdateUIElements()
      {
         lbxUsers.Enabled = radioSelectedUsers.Checked;
      }


      /// <summary>
      /// Changed carries empty EventArgs, so subscribers must call ScreenToStructure to read the
      /// new values.
      /// </summary>
      private void FireChangedEvent()
      {
         if (!_bLoading)
         {
            if (Changed != null)
            {
               EventArgs e = new EventArgs();
               // Raised synchronously, on the UI thread.
               Changed(this, e);
            }
         }
      }

      private void OnActivityChanged(object sender, EventArgs e)
      {
         FireChangedEvent();
      }

      /// <summary>
      /// WinForms raises CheckedChanged on both the radio button being cleared and the one being
      /// set, so one switch fires Changed twice.
      /// </summary>
      private void OnScheduledForChanged(object sender, EventArgs e)
      {
         FireChangedEvent();

         UpdateUIElements();
      }

      /// <summary>
      /// Runs on every click of Selected users, even when it is already checked.
      /// </summary>
      private void OnScheduledUsersClicked(object sender, EventArgs e)
      {
         // show user selector
         ObjectLookupForm frm = new ObjectLookupForm(_mesaApiUi, (int)LookupObjectType.User, "");
         frm.MultiSelect = true;
         frm.HideTypeIfNotMulti = false;
         frm.MultiType = false;
         frm.DefaultType = (int)LookupObjectType.User;
         frm.StartUpGo = true;
         frm.CaptionText = "Select user";
         frm.StartPosition = FormStartPosition.Manual;
         Point pt = PointToScreen(new Point(0, 0));
         // Places the dialog just above the control: a control at screen point (100, 500) with a
         // 300-pixel-high dialog gives (100, 190).
         frm.Location = new Point(pt.X, pt.Y - frm.Height - 10);

         // On OK only items not already listed are appended; on cancel the list is unchanged, yet
         // Changed still fires below.
         if (DialogResult.OK == frm.ShowDialog())
         {
            LookupData data = frm.SelectedItems;
            for (int i = 0; i < data.Count; i++)
            {
               NameGuidType ut = data[i];
               if (!lbxUsers.Items.Contains(ut))
               {
                  lbxUsers.Items.Add(ut);
               }
            }
         }

         _mesaApiUi.GetUserList();

         FireChangedEvent();
      }

      private void OnStartDateChanged(object sender, System.EventArgs e)
      {
         FireChangedEvent();
      }

      private void OnSelectedUsersKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Delete)
         {
            // Selected items are copied first because removing from Items while enumerating
            // SelectedItems would change the collection being iterated.
            List<object> selected = new List<object>();
            foreach (object o in lbxUsers.SelectedItems)
            {
               selected.Add(o);
            }

            for (int i = 0; i < selected.Count; i++)
            {
               lbxUsers.Items.Remove(selected[i]);
            }

            // Fires on every Delete press, even when nothing was selected.
            FireChangedEvent();
         }

      }

      private void OnPrioritiesChanged(object sender, EventArgs e)
      {
         FireChangedEvent();
      }

      private void OnStatusChanged(object sender, EventArgs e)
      {
         FireChangedEvent();
      }

      #endregion
   }
}
