/*
 * Covers MailMessage, MailRecipients and RecipientRelation, which form a chain. A recipient points
 * at a mail message, and a recipient reference points at a recipient. The helpers insert a message
 * and then recipients under it. The tests then read, update and delete each level and check that
 * changes stay within the right parent.
 */
using System;
using MIROLIX.NTF.DataAccess;
using Xunit;

namespace MIROLIX.NTF.DataAccess.Tests
{
    /// <summary>
    /// Mail messages, their recipients and recipient references, against the MariaDB that db/start.sh serves.
    /// </summary>
    public class MailTests
    {
        private readonly MailMessage mailMessage = new MailMessage();
        private readonly MailRecipients mailRecipients = new MailRecipients();
        private readonly RecipientRelation recipientRelation = new RecipientRelation();

        private string NewMessage(string subject = "Stock is low")
        {
            // InsertOne returns the new message id as a string. A failure leaves the exception in
            // Result.
            var id = mailMessage.InsertOne(subject, "<p>Stock is low</p>", "Stock is low", "company-1");
            Assert.Null(mailMessage.Result.Exception);
            return id;
        }

        private string NewRecipient(string idMailMessage)
        {
            // Each call adds another recipient row to the same message, so one message can have
            // several recipients.
            var id = mailRecipients.InsertOne(idMailMessage, "a@b.c", "cc@b.c", null);
            Assert.Null(mailRecipients.Result.Exception);
            return id;
        }

        [Fact]
        public void Message_InsertOne_is_read_back_by_SelectOne_and_SelectAll_until_DeleteOne()
        {
            var id = NewMessage("Read back");

            Assert.Equal("Read back", mailMessage.SelectOne(id).Rows[0]["Subject"]);
            Assert.Single(mailMessage.SelectAll().Select("IdMailMessage = " + id));

            Assert.True(mailMessage.DeleteOne(id));
            Assert.Equal(0, mailMessage.SelectOne(id).Rows.Count);
        }

        [Fact]
        public void Recipient_is_inserted_read_back_updated_and_deleted()
        {
            var idMailMessage = NewMessage();
            var id = NewRecipient(idMailMessage);

            var row = mailRecipients.SelectOne(id).Rows[0];
            Assert.Equal("a@b.c", row["ToUsers"]);
            // A new recipient starts with EmailedStatus 0. The bulk status test relies on this to
            // tell untouched rows apart.
            Assert.Equal(0, row["EmailedStatus"]);
            Assert.Single(mailRecipients.SelectAll().Select("IdMailRecipient = " + id));

            Assert.True(mailRecipients.UpdateOne(id, idMailMessage, "x@y.z", null, null, 2, "Sent", null));
            row = mailRecipients.SelectOne(id).Rows[0];
            Assert.Equal("x@y.z", row["ToUsers"]);
            Assert.Equal(2, row["EmailedStatus"]);

            Assert.True(mailRecipients.DeleteOne(id));
            Assert.Equal(0, mailRecipients.SelectOne(id).Rows.Count);
            // Deleting a recipient does not remove its parent message.
            Assert.Equal(1, mailMessage.SelectOne(idMailMessage).Rows.Count);
        }

        [Fact]
        public void UpdateStatusByMailMessage_sets_every_recipient_of_that_message_only()
        {
            var idMailMessage = NewMessage();
            var first = NewRecipient(idMailMessage);
            var second = NewRecipient(idMailMessage);
            var other = NewRecipient(NewMessage());

            // The status, comment and error apply to every recipient of this message. The
            // recipient of the other message keeps status 0.
            Assert.True(mailRecipients.UpdateStatusByMailMessage(idMailMessage, 3, "Failed", "Mailbox full"));

            foreach (var id in new[] { first, second })
            {
                var row = mailRecipients.SelectOne(id).Rows[0];
                Assert.Equal(3, row["EmailedStatus"]);
                Assert.Equal("Mailbox full", row["EmailedError"]);
            }
            Assert.Equal(0, mailRecipients.SelectOne(other).Rows[0]["EmailedStatus"]);
        }

        [Fact]
        public void Reference_is_found_by_reference_and_date_then_by_its_id()
        {
            var idMailRecipient = NewRecipient(NewMessage());
            // A random reference keeps SelectByReference from matching rows left by earlier runs.
            var idRelation = Guid.NewGuid().ToString("N");

            Assert.True(recipientRelation.InsertOne(idMailRecipient, idRelation, "2026-12-10", "Order 42"));
            // The lookup needs both the reference and the date. The same reference on the next day
            // finds nothing.
            Assert.Equal(0, recipientRelation.SelectByReference(idRelation, "2026-12-11").Rows.Count);

            var found = recipientRelation.SelectByReference(idRelation, "2026-12-10");
            Assert.Equal(1, found.Rows.Count);
            var row = recipientRelation.SelectOne(found.Rows[0]["IdRecipientReference"].ToString()).Rows[0];
            Assert.Equal("Order 42", row["CommentsRelation"]);
            // IdMailRecipient reads back as an int, so the string id is parsed before comparing.
            Assert.Equal(int.Parse(idMailRecipient), row["IdMailRecipient"]);
        }

        [Fact]
        public void Recipient_of_a_message_that_does_not_exist_is_refused()
        {
            var idMailMessage = NewMessage();
            // The message is deleted first, so the recipient insert below points at a missing
            // parent. It returns an empty string with the exception in Result.
            Assert.True(mailMessage.DeleteOne(idMailMessage));

            Assert.Equal(string.Empty, mailRecipients.InsertOne(idMailMessage, "a@b.c", null, null));
            Assert.NotNull(mailRecipients.Result.Exception);
        }
    }
}
