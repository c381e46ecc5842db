using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Mesa;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class TorlaroServerTests
    {
        [Fact]
        public void ServerWithoutALicenceRefusesARequestWithTheGenericCode()
        {
            CBResponse response = null;

            Assert.False(new TorlaroServer(true).Request(new CBRequest(RequestType.Get, RequestMethodId.GetMesaStatistics, 0), ref response));
            Assert.Equal(9999, response.ErrorCode);
            Assert.Contains("licence", response.ErrorText);
        }

        [Fact]
        public void ARecordsViewChangesAsksTheUsersReadRightWhileTheDeleteLogStaysForAdministrators()
        {
            RecordingServer client = new RecordingServer();
            MesaApiUi api = client.SignedIn();
            // As a record window's View Changes (MesaUIForm.ViewChanges) and the Delete Log's filter (DeleteLogForm) ask.
            using (MesaUI.ChangeTrackingForm form = new MesaUI.ChangeTrackingForm())
                form.Initialize(api, Guid.NewGuid());
            int rows;
            api.AuditLogFilterDeleteLog(Guid.Empty, 0, DateTime.MinValue, DateTime.MaxValue, new List<AuditLogSortCriteria>(), out rows);

            // The server's handlers behind its licence check, for a user who is no administrator (and has no database).
            TorlaroServerData server = (TorlaroServerData)FormatterServices.GetUninitializedObject(typeof(TorlaroServerData));
            LoggedInUser user = new LoggedInUser("ann", Guid.NewGuid(), "tests", null);
            CBResponse response = new CBResponse();

            Exception record = Assert.ThrowsAny<Exception>(() => server.Run_AuditLogFilterLog(user, client.Sent.Single(r => r.RequestMethodId == RequestMethodId.RunAuditLogFilterLog), ref response));
            Assert.Equal("Torlaro DAL has no connection string.", record.Message);   // the read right on the record is read from the database
            Assert.Contains("IsAuthorized", record.StackTrace);
            Exception deleted = Assert.ThrowsAny<Exception>(() => server.Run_AuditLogFilterDeleteLog(user, client.Sent.Single(r => r.RequestMethodId == RequestMethodId.RunAuditLogFilterDeleteLog), ref response));
            Assert.Equal("Only administrators are authorized to view the logs.", deleted.Message);
        }

        [Fact]
        public void DeletingTheRowsOfATableBackedListAsksTheUsersDeleteRightOnTheType()
        {
            // As a list of a type with its own table deletes its selected rows (TabularViewBase.DeleteItemsFromTable).
            TorlaroServerData server = (TorlaroServerData)FormatterServices.GetUninitializedObject(typeof(TorlaroServerData));
            LoggedInUser user = new LoggedInUser("ann", Guid.NewGuid(), "tests", null);
            System.Reflection.MethodInfo delete = typeof(TorlaroServerData).GetMethod("EntityDeleteRows", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            Exception error = Assert.ThrowsAny<Exception>(() => delete.Invoke(server, new object[] { user, 1000, "'" + Guid.NewGuid() + "'" }));
            Assert.Contains("CanDeleteObjectType", error.InnerException.StackTrace);   // the right is read from the database
        }

        [Fact]
        public void AContactListWithoutSavedColumnsShowsTheCompanyTheContactIsLinkedTo()
        {
            // The columns GetListSettings falls back to when a view has none (its view and grid reads need SQL Server).
            List<MesaUtilities.FieldInformation> columns = (List<MesaUtilities.FieldInformation>)typeof(ListHelper)
                .GetMethod("GetDefaultFieldInformationList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { MesaUtilities.MesaTypesBase.Contact });

            // A contact's company is its company look-up, the field the import wizard links a contact's company under.
            Assert.Equal(1025, columns[0].ItemType);
        }

        [Fact]
        public void AReportsStoredQueryThatTheServerCannotReadReturnsTheServersError()
        {
            // A user whose database cannot be reached: the stored query's conditions are not read.
            LoggedInUser user = new LoggedInUser("ann", Guid.NewGuid(), "tests", null);
            List<FindObject.Condition> conditions;
            MesaUtilities.ActiveObjects status;
            string classes;

            string error = new ServerRetrieverDataAccess(user).DataViewQueryRead(7, new List<FindObject.Field>(), out conditions, out status, out classes);

            // The report's recordset (VirtualRecordset) runs the search only when no error comes back.
            Assert.Equal("Torlaro DAL has no connection string.", error);
            Assert.Empty(conditions);
        }

        [Fact]
        public void AMergeOverAnEmptyResultSetReadsEmptyValuesAtTheFirstRecord()
        {
            // The reader as its constructor leaves it when the server's first page has no rows (the page read needs SQL Server).
            RecordReader reader = (RecordReader)FormatterServices.GetUninitializedObject(typeof(RecordReader));
            DataSet page = new DataSet();
            page.Tables.Add().Columns.Add("name");
            typeof(RecordReader).GetField("_dataSet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, page);
            typeof(RecordReader).GetField("_pageSize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(reader, 500);

            Assert.Equal(string.Empty, reader.Name);
        }
    }
}
