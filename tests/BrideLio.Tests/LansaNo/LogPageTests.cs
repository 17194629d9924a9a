/*
 * Drives LogPage the way a running app does: the page sits in a NavigationPage set as an
 * Application's MainPage, and each action runs the command of the context-menu entry with that
 * title. A string queued in Forms.Answers becomes the text the page asks for, and Email.Composed
 * collects the mails the page composes. The constructor clears both queues, so each test starts
 * with no leftover answers or mails.
 */
using System;
using System.IO;
using System.Linq;
using FormsHost;
using LansaNo.Xamarin.Essentials.Logging;
using LansaNo.Xamarin.Essentials.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static BrideLio.Tests.Jobs.Pantalla;

namespace BrideLio.Tests.LansaNo
{
    // LogPage hosted as a program hosts it, run through its own menu; each test writes into its own BRIDELIO_DATA folder.
    [Collection(BrideLio.Tests.DataLayer.EstadoGlobal.Nombre)]
    public class LogPageTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "bridelio-logpage-" + Guid.NewGuid().ToString("N"));

        public LogPageTests()
        {
            Environment.SetEnvironmentVariable("BRIDELIO_DATA", data);
            Forms.Init();
            Forms.Answers.Clear();
            // The list is cleared under a lock on itself because Send fills it asynchronously,
            // which is why the test waits on it with Esperar.
            lock (Email.Composed)
                Email.Composed.Clear();
        }

        public void Dispose() => Directory.Delete(data, true);

        /// <summary>
        /// Single throws when no entry, or more than one entry, has the title, so a renamed or
        /// duplicated menu entry fails the test here.
        /// </summary>
        private static void Run(LogPage page, string entry) => page.ContextMenu.Single(e => e.Title == entry).Command.Execute(null);

        [Fact]
        public void SendMailsTheShownDayToTheTypedRecipientsAndDeleteLogEmptiesTheList()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1);
            AWLogger.Write(new AWLogRecord { LogTime = DateTime.Today.AddHours(9), LogLevel = AWLogLevel.WARNING, Message = "disk almost full" });
            AWLogger.Write(new AWLogRecord { LogTime = yesterday.AddHours(9), LogLevel = AWLogLevel.INFO, Message = "login ok" });
            var page = new LogPage();
            new Application { MainPage = new NavigationPage(page) };

            // Changing the picker's date changes the shown day, so Logs then holds only
            // yesterday's record.
            page.FindByName<DatePicker>("CurrentDatePicker").Date = yesterday;
            Assert.Equal(new[] { "login ok" }, page.Logs.Select(r => r.Message));

            // The answer separates two addresses with a comma and a space, and mail.To must come
            // back as the two trimmed addresses.
            Forms.Answers.Enqueue("hr@bride.example, it@bride.example");
            Run(page, "Send");
            Esperar(() => Email.Composed.Count == 1);
            EmailMessage mail = Email.Composed[0];
            Assert.Equal(new[] { "hr@bride.example", "it@bride.example" }, mail.To);
            // The subject ends with the shown day, written with two-digit day and month and a
            // four-digit year, separated by dots.
            Assert.EndsWith($"Log from {yesterday:dd.MM.yyyy}", mail.Subject);
            string attached = File.ReadAllText(Assert.Single(mail.Attachments).FullPath);
            Assert.Contains("[INFO] login ok", attached);
            Assert.DoesNotContain("disk almost full", attached);

            // An empty answer makes Send compose no second mail, which the final Assert.Single
            // confirms.
            Forms.Answers.Enqueue("");
            Run(page, "Send");
            Run(page, "Delete Log");
            Esperar(() => page.Logs.Count == 0);
            Assert.Single(Email.Composed);
        }
    }
}
