/*
 * Drives the NTF data-access classes through three chains of inserts and read-backs: an alert and
 * its schedule, a mail message and its recipient, then a bar message with the bar's listing for
 * one user. Each id that an insert returns is passed to the calls after it, so the steps must run
 * in this order. The last step inserts a recipient for mail id "-1" and prints what that object's
 * Result then holds.
 */
using System;
using System.Data;
using MIROLIX.NTF.DataAccess;

namespace MIROLIX.NTF.Example
{
    /// <summary>
    /// Runs a few jobs of the NTF data-access library against the database that db/start.sh serves, and prints what comes back.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var alert = new Alert();
            var schedule = new Schedule();
            var idAlert = alert.InsertOne("Low stock", "Stock under its minimum", "Stock of {0} is low", null, "<source/>", "XML", "Bar", "user-1", false, "company-1");
            schedule.InsertOne(idAlert, "<to>ops@example.com</to>", null, "XML", "Daily", 1, 0, "08:00", 0, "Once", null, null, DateTime.Today, null, "user-1", false);
            // The schedule id is not taken from InsertOne; it is looked up by alert id, using the
            // first row, and Rows[0] throws IndexOutOfRangeException if no row comes back.
            var idSchedule = schedule.SelectByAlertDefinition(idAlert).Rows[0]["IdSchedule"].ToString();
            Console.WriteLine("Alert {0} '{1}', schedule {2} mails to {3}", idAlert, alert.SelectOne(idAlert).Rows[0]["Name"], idSchedule,
                schedule.SelectToMailList(idSchedule).Rows[0]["ToMailListXML"]);

            var mailMessage = new MailMessage();
            var mailRecipients = new MailRecipients();
            var idMailMessage = mailMessage.InsertOne("Stock is low", "<p>Stock is low</p>", "Stock is low", "company-1");
            var idMailRecipient = mailRecipients.InsertOne(idMailMessage, "ops@example.com", null, null);
            mailRecipients.UpdateStatusByMailMessage(idMailMessage, 1, "Sent", null);
            Console.WriteLine("Mail {0}, recipient {1}: emailed status {2}", idMailMessage, idMailRecipient,
                mailRecipients.SelectOne(idMailRecipient).Rows[0]["EmailedStatus"]);

            var barMessage = new BarMessage();
            var barRecipients = new BarRecipients();
            // The mail message id ties this bar message to the mail inserted above.
            var idBarMessage = barMessage.InsertOne("user-1", "Stock is low", "<p>Stock is low</p>", "Stock is low", "fa-bell", "Stock", idMailMessage, "company-1");
            Console.WriteLine("Bar message {0}: user-1 has {1} not showed", idBarMessage, barRecipients.SelectNotShowed("user-1", "company-1"));
            foreach (DataRow row in barRecipients.SelectForBarNotification("company-1", "user-1").Rows)
                Console.WriteLine("  in the bar: {0} ({1})", row["Subject"], row["CreatedDate"]);

            // The next line reads Result.Exception.Message, so it relies on this insert having
            // stored a FluxResult that carries an exception.
            var failed = mailRecipients.InsertOne("-1", "ops@example.com", null, null);
            Console.WriteLine("Recipient of mail -1: \"{0}\", {1} reported: {2}", failed, mailRecipients.Result.ClassName, mailRecipients.Result.Exception.Message);
        }
    }
}
