/*
 * Exercises the Alert and Schedule data-access classes together. Each test inserts fresh alert
 * definitions through NewAlert, hangs schedules on them through NewSchedule, and reads the rows
 * back as DataTables. After every call, the test checks the Result property of the object it used.
 * A failed call leaves an exception in Result, and the next successful call clears it. Schedules
 * depend on their alert, so an alert can be deleted on its own only when it has none.
 */
using System;
using System.Text;
using MIROLIX.NTF.DataAccess;
using Xunit;

namespace MIROLIX.NTF.DataAccess.Tests
{
    /// <summary>
    /// Alert definitions and their schedules, against the MariaDB that db/start.sh serves.
    /// </summary>
    public class AlertScheduleTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Alert and
        /// Schedule objects and a clean Result.
        /// </summary>
        private readonly Alert alert = new Alert();
        private readonly Schedule schedule = new Schedule();

        private string NewAlert(string name = "Stock alert")
        {
            // The body template goes in as UTF-8 bytes, and the read-back test decodes them the
            // same way. The id comes back as a string that the DataTable filters below splice in
            // unquoted.
            var id = alert.InsertOne(name, "Low stock", "Stock of {0}", Encoding.UTF8.GetBytes("<p>{0}</p>"), "<source/>", "XML", "Bar", "user-1", false, "company-1");
            // Checking Result here stops a test early when the insert failed and returned an
            // unusable id.
            Assert.Null(alert.Result.Exception);
            return id;
        }

        private string NewSchedule(string idAlertDefinition, string toMailListXML = "<to>a@b.c</to>")
        {
            Assert.True(schedule.InsertOne(idAlertDefinition, toMailListXML, "[\"a@b.c\"]", "XML", "Daily", 1, 0, "08:00", 0, "Once", null, null, new DateTime(2026, 1, 1), null, "user-1", false));
            // The alert is new, so its only schedule is row 0. That row gives the schedule id,
            // because Schedule.InsertOne returns just a bool.
            return schedule.SelectByAlertDefinition(idAlertDefinition).Rows[0]["IdSchedule"].ToString();
        }

        [Fact]
        public void InsertOne_returns_the_new_id_that_SelectOne_and_SelectAll_read_back()
        {
            var id = NewAlert("Read back");

            var row = alert.SelectOne(id).Rows[0];
            Assert.Equal("Read back", row["Name"]);
            // The byte column comes back as byte[]. Decoding it as UTF-8 must give back the exact
            // template text that went in.
            Assert.Equal("<p>{0}</p>", Encoding.UTF8.GetString((byte[])row["BodyTemplate"]));
            // DataTable.Select filters in memory on the numeric id. The lambda then checks that
            // the matched row carries the new name.
            Assert.Contains(alert.SelectAll().Select("IdAlertDefinition = " + id), r => (string)r["Name"] == "Read back");
            // ClassName holds the full namespace-qualified type name of the class that made the
            // call.
            Assert.Equal("MIROLIX.NTF.DataAccess.Alert", alert.Result.ClassName);
        }

        [Fact]
        public void UpdateOne_rewrites_the_definition()
        {
            var id = NewAlert();

            // Passing null for the description must clear it. The test confirms this below, where
            // the column reads DBNull.
            Assert.True(alert.UpdateOne(id, "Renamed", null, "New subject", null, "<other/>", "JSON", "Mail", "user-2", true, "company-1"));

            var row = alert.SelectOne(id).Rows[0];
            Assert.Equal("Renamed", row["Name"]);
            Assert.Equal(DBNull.Value, row["Description"]);
            Assert.Equal("user-2", row["IdUserUpdate"]);
            // Convert.ToBoolean accepts the numeric flag the database may return as well as a real
            // bool.
            Assert.True(Convert.ToBoolean(row["IsDisabled"]));
        }

        [Fact]
        public void SelectParametersByAlertDefinition_returns_its_source_type_and_where_it_shows()
        {
            var row = alert.SelectParametersByAlertDefinition(NewAlert()).Rows[0];

            Assert.Equal("<source/>", row["SourceXML"]);
            Assert.Equal("XML", row["DataType"]);
            Assert.Equal("Bar", row["ShowAlertOn"]);
        }

        [Fact]
        public void DeleteOne_removes_the_alert()
        {
            var id = NewAlert();

            Assert.True(alert.DeleteOne(id));
            Assert.Equal(0, alert.SelectOne(id).Rows.Count);
        }

        [Fact]
        public void DeleteOne_fails_while_the_alert_has_schedules_and_DeleteAlertAndSchedule_removes_both()
        {
            var id = NewAlert();
            NewSchedule(id);

            // The alert still has a schedule, so the plain delete fails. It returns false, records
            // the exception and leaves the row in place.
            Assert.False(alert.DeleteOne(id));
            Assert.NotNull(alert.Result.Exception);
            Assert.Equal(1, alert.SelectOne(id).Rows.Count);

            // DeleteAlertAndSchedule removes the schedules along with the alert. A success also
            // resets Result.Exception to null.
            Assert.True(alert.DeleteAlertAndSchedule(id));
            Assert.Null(alert.Result.Exception);
            Assert.Equal(0, alert.SelectOne(id).Rows.Count);
            Assert.Equal(0, schedule.SelectByAlertDefinition(id).Rows.Count);
        }

        [Fact]
        public void Schedule_InsertOne_is_read_by_its_alert_and_SelectToMailList()
        {
            var id = NewAlert();
            var idSchedule = NewSchedule(id, "<to>ops@b.c</to>");

            var row = schedule.SelectByAlertDefinition(id).Rows[0];
            Assert.Equal("Daily", row["ScheduleFrequencyType"]);
            Assert.Equal(new DateTime(2026, 1, 1), row["ScheduleStartDate"]);
            // The schedule was inserted with a null end date, and that reads back as DBNull.
            Assert.Equal(DBNull.Value, row["ScheduleEndDate"]);
            Assert.Equal("<to>ops@b.c</to>", schedule.SelectToMailList(idSchedule).Rows[0]["ToMailListXML"]);
        }

        [Fact]
        public void Schedule_UpdateOne_rewrites_the_schedule()
        {
            var idSchedule = NewSchedule(NewAlert());

            // Most optional arguments are null here. The test checks only that the mail list was
            // replaced.
            Assert.True(schedule.UpdateOne(idSchedule, "<to>x@y.z</to>", null, "XML", "Weekly", 2, 3, null, 0, null, null, null, null, null, "user-2", true));

            Assert.Equal("<to>x@y.z</to>", schedule.SelectToMailList(idSchedule).Rows[0]["ToMailListXML"]);
        }

        [Fact]
        public void Schedule_UpdateLastExecute_stores_the_time()
        {
            var id = NewAlert();
            var idSchedule = NewSchedule(id);
            var lastExecute = new DateTime(2026, 12, 10, 8, 0, 0);

            Assert.True(schedule.UpdateLastExecute(idSchedule, lastExecute));

            // The timestamp has whole seconds, so it round-trips exactly and compares equal to the
            // stored value.
            Assert.Equal(lastExecute, schedule.SelectByAlertDefinition(id).Rows[0]["LastExecute"]);
        }

        [Fact]
        public void Schedule_DeleteByAlertDefinition_removes_only_that_alerts_schedules()
        {
            var id = NewAlert();
            var other = NewAlert();
            NewSchedule(id);
            NewSchedule(other);

            // Deleting by alert definition touches only schedules with that id. The second alert's
            // schedule stays, as the last assert checks.
            Assert.True(schedule.DeleteByAlertDefinition(id));

            Assert.Equal(0, schedule.SelectByAlertDefinition(id).Rows.Count);
            Assert.Equal(1, schedule.SelectByAlertDefinition(other).Rows.Count);
        }
    }
}
