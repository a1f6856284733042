/*
 * Drives the notification bar through BarMessage and BarRecipients. Inserting a bar message also
 * creates a recipient row for the given user and company. Bar() reads those rows the way the bar
 * shows them, and the tests mark them showed, read or discarded, then check the counts and the
 * history. Every test uses its own random user and company. That keeps counts like SelectNotShowed
 * free of rows left behind by other tests.
 */
using System;
using System.Data;
using MIROLIX.NTF.DataAccess;
using Xunit;

namespace MIROLIX.NTF.DataAccess.Tests
{
    /// <summary>
    /// The notification bar, against the MariaDB that db/start.sh serves; each test has a user and company of its own.
    /// </summary>
    public class BarTests
    {
        private readonly BarMessage barMessage = new BarMessage();
        private readonly BarRecipients barRecipients = new BarRecipients();
        /// <summary>
        /// Guid format "N" gives 32 hex digits with no hyphens. Each test instance therefore gets
        /// an id no other run shares.
        /// </summary>
        private readonly string idUser = "user-" + Guid.NewGuid().ToString("N");
        private readonly string idCompany = "company-" + Guid.NewGuid().ToString("N");

        private string NewMessage(string subject = "Stock is low")
        {
            // The seventh argument, null here, is the mail message slot. The refusal test puts an
            // id that does not exist in the same slot.
            var id = barMessage.InsertOne(idUser, subject, "<p>" + subject + "</p>", subject, "fa-bell", "Stock", null, idCompany);
            Assert.Null(barMessage.Result.Exception);
            return id;
        }

        private DataTable Bar()
        {
            return barRecipients.SelectForBarNotification(idCompany, idUser);
        }

        [Fact]
        public void Message_InsertOne_is_read_back_until_DeleteOne_removes_it_with_its_recipient()
        {
            var id = NewMessage("Read back");

            Assert.Equal("Read back", barMessage.SelectOne(id).Rows[0]["Subject"]);
            // Assert.Single confirms that exactly one row of the full table carries the new
            // message id.
            Assert.Single(barMessage.SelectAll().Select("IdBarMessage = " + id));
            var idBarRecipient = Bar().Rows[0]["IdBarRecipient"].ToString();

            Assert.True(barMessage.DeleteOne(id));
            Assert.Equal(0, barMessage.SelectOne(id).Rows.Count);
            // Deleting the message also removes its recipient row. This is checked by the
            // recipient id read from the bar before the delete.
            Assert.Equal(0, barRecipients.SelectOne(idBarRecipient).Rows.Count);
        }

        [Fact]
        public void SelectNotShowed_counts_until_UpdateShowed()
        {
            NewMessage();
            NewMessage();
            // The unread count comes back as a string. It is scoped by user and company, so the
            // same user in another company counts "0".
            Assert.Equal("2", barRecipients.SelectNotShowed(idUser, idCompany));
            Assert.Equal("0", barRecipients.SelectNotShowed(idUser, "other-company"));

            // Marking one recipient showed lowers the count from "2" to "1".
            Assert.True(barRecipients.UpdateShowed(Bar().Rows[0]["IdBarRecipient"].ToString(), 1, DateTime.Now, "Showed"));

            Assert.Equal("1", barRecipients.SelectNotShowed(idUser, idCompany));
        }

        [Fact]
        public void UpdateDiscardedFromBar_takes_the_message_out_of_the_bar_but_not_the_history()
        {
            var older = NewMessage("Older");
            NewMessage("Newer");
            var bar = Bar();
            // Bar() lists the newest message first, so the older message is row 1.
            Assert.Equal(new[] { "Newer", "Older" }, new[] { bar.Rows[0]["Subject"], bar.Rows[1]["Subject"] });

            Assert.True(barRecipients.UpdateDiscardedFromBar(bar.Rows[1]["IdBarRecipient"].ToString(), 1, "Read", 1, "Discarded"));

            Assert.Equal(1, Bar().Rows.Count);
            var history = barRecipients.SelectForHistory(idCompany, idUser);
            Assert.Equal(2, history.Rows.Count);
            // The discarded message stays in the history with DiscardedStatus 1, while the bar
            // itself keeps only the newer one.
            Assert.Equal(1, history.Select("IdBarMessage = " + older)[0]["DiscardedStatus"]);
        }

        [Fact]
        public void UpdateReaded_marks_the_recipient_read()
        {
            NewMessage();
            var idBarRecipient = Bar().Rows[0]["IdBarRecipient"].ToString();

            Assert.True(barRecipients.UpdateReaded(idBarRecipient, 1, "Read"));

            var row = barRecipients.SelectOne(idBarRecipient).Rows[0];
            Assert.Equal(1, row["ReadedStatus"]);
            Assert.Equal("Read", row["ReadedComments"]);
        }

        [Fact]
        public void UpdateOne_rewrites_the_recipient()
        {
            var idBarMessage = NewMessage();
            var idBarRecipient = Bar().Rows[0]["IdBarRecipient"].ToString();

            // Handing the recipient to another user removes it from this user's bar, so Bar() then
            // returns no rows.
            Assert.True(barRecipients.UpdateOne(idBarRecipient, idBarMessage, "someone-else", 1, "Showed", 1, "Read", 0, null));

            Assert.Equal("someone-else", barRecipients.SelectOne(idBarRecipient).Rows[0]["IdUser"]);
            Assert.Equal(0, Bar().Rows.Count);
            // The parameterless UpdateOne is only checked for returning true.
            Assert.True(barMessage.UpdateOne());
        }

        [Fact]
        public void InsertOne_adds_a_recipient_with_no_values_yet()
        {
            var before = barRecipients.SelectAll().Rows.Count;

            Assert.True(barRecipients.InsertOne());

            var all = barRecipients.SelectAll();
            Assert.Equal(before + 1, all.Rows.Count);
            // The last row of SelectAll is taken as the new one, and every column of that row,
            // including IdUser, is still DBNull.
            Assert.Equal(DBNull.Value, all.Rows[all.Rows.Count - 1]["IdUser"]);
        }

        [Fact]
        public void UpdateDiscardedAll_leaves_messages_created_after_LastDiscarded()
        {
            var first = NewMessage("First");
            // The first message's creation time becomes the cutoff. Messages created up to that
            // time are discarded, and the later "Second" stays in the bar.
            var lastDiscarded = (DateTime)barMessage.SelectOne(first).Rows[0]["CreatedDate"];
            NewMessage("Second");

            Assert.True(barRecipients.UpdateDiscardedAll(lastDiscarded, 1, DateTime.Now, "All discarded"));

            var bar = Bar();
            Assert.Equal(1, bar.Rows.Count);
            Assert.Equal("Second", bar.Rows[0]["Subject"]);
        }

        [Fact]
        public void Message_for_a_mail_message_that_does_not_exist_is_refused()
        {
            // A mail message id of "-1" has no row. The insert returns an empty string, records
            // the exception and adds nothing to the bar.
            Assert.Equal(string.Empty, barMessage.InsertOne(idUser, "Orphan", null, null, null, null, "-1", idCompany));
            Assert.NotNull(barMessage.Result.Exception);
            Assert.Equal(0, Bar().Rows.Count);
        }
    }
}
