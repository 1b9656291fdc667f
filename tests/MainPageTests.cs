/*
 * Runs the app's main page in the text emulator with typed commands and canned console answers. It
 * then compares the screens and console output with expected text built from today's date. xUnit
 * makes a new instance for each test, so the constructor gives every test an empty isolated store,
 * a trial licence and a fresh output writer. Save writes a day's file straight into the store, so
 * a test can seed history before Start builds a new page that reads it. Message-box answers go in
 * through console input before the page is made, because a question can come as soon as the page
 * loads.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Marketplace;
using WindowsPhone;
using Xunit;

// The tests share the console and the isolated store
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CarbCounter.Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// The application bar as Screen prints it: the icon buttons' x:Names in order, then the
        /// menu items'.
        /// </summary>
        private const string Bar = "app bar: appbar_Add appbar_Reset appbar_Help | menu: addPrevDayMenuItem rateReviewMenuItem\n";
        /// <summary>
        /// The reset question and its two buttons as printed while that panel is open.
        /// </summary>
        private const string Reset = "Reset today's total to 0?\n(resetConfirmYesButton)\n(resetConfirmCancelButton)\n";
        /// <summary>
        /// The page lists these same files as its history, so Save and DeleteFile here change what
        /// a new page shows.
        /// </summary>
        private IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        /// <summary>
        /// Collects message-box prompts and launcher lines; screens come back as strings from
        /// Screen and are never printed, because the tests call Do, not Run.
        /// </summary>
        private StringWriter output = new StringWriter();

        public MainPageTests()
        {
            foreach (string name in store.GetFileNames())
            {
                store.DeleteFile(name);
            }
            LicenseInformation.FullForTest = false;
            Console.SetOut(output);
        }

        // Starts the app as the example does, then types the commands; answers are read by message boxes
        private Emulator Start(string answers, params string[] commands)
        {
            // Set before the page is made, because the emulator's constructor raises Loaded and a
            // prompt may read its answer then.
            Console.SetIn(new StringReader(answers));
            Emulator phone = new Emulator(new MainPage());
            foreach (string command in commands)
            {
                // Do returns false only once back has closed the app, so each command given here
                // must leave it open.
                Assert.True(phone.Do(command));
            }
            return phone;
        }

        private static string Screen(string total, string rest)
        {
            // The long date line, then the total line, then the rest; Screen("0", Bar) expects a
            // page with no history and the bar showing.
            return "----\n" + DateTime.Now.ToLongDateString() + "\n" + total + "\n" + rest;
        }

        private static string Day(int daysAgo)
        {
            // For daysAgo 2 it names the day-before-yesterday's file, with underscores between
            // year, month and day.
            return DateTime.Now.AddDays(-daysAgo).ToString("yyyy_MM_dd") + ".txt";
        }

        private static string Row(int daysAgo, int total)
        {
            // A history row is two indented lines, short date then total, because the emulator
            // indents list items by two spaces.
            return "  " + DateTime.Now.AddDays(-daysAgo).ToShortDateString() + "\n  " + total + "\n";
        }

        private void Save(int daysAgo, int total)
        {
            // FileMode.Create overwrites any file already there, so a day holds just the last
            // total written.
            using (StreamWriter writer = new StreamWriter(store.OpenFile(Day(daysAgo), FileMode.Create)))
            {
                writer.WriteLine(total);
            }
        }

        [Fact]
        public void StartShowsTodaysTotalAndTheHistoryNewestFirst()
        {
            Assert.Equal(Screen("0", Bar), Start("").Screen());
            Save(9, 12);
            Save(0, 40);
            Save(2, 7);
            // Saved out of order, but the rows must come newest first.
            Assert.Equal(Screen("40", Row(0, 40) + Row(2, 7) + Row(9, 12) + Bar), Start("").Screen());
            store.DeleteFile(Day(0));
            // With today's file gone, the total drops to 0 while the older rows stay.
            Assert.Equal(Screen("0", Row(2, 7) + Row(9, 12) + Bar), Start("").Screen());
        }

        [Fact]
        public void AddSavesTodaysTotalAndRejectsWhatIsNotANumber()
        {
            Emulator phone = Start("", "tap appbar_Add", "type addToTotalTextBox 25", "tap addToTotalButton", "tap appbar_Add", "type addToTotalTextBox 10", "tap addToTotalButton");
            Assert.Equal(Screen("35", Row(0, 35) + Bar), phone.Screen());
            foreach (string entry in new[] { "ten", "" })
            {
                phone.Do("tap appbar_Add");
                phone.Do("type addToTotalTextBox " + entry);
                phone.Do("tap addToTotalButton");
                // Both "ten" and the empty entry leave Error in the box with the add panel still
                // open, and the bar line is missing while it is open.
                Assert.Equal(Screen("35", Row(0, 35) + "[addToTotalTextBox: Error]\n(addToTotalButton)\n(closeAddButton)\n"), phone.Screen());
                phone.Do("tap closeAddButton");
            }
            // A fresh page still shows 35, so the rejected entries saved nothing.
            Assert.Equal(Screen("35", Row(0, 35) + Bar), Start("").Screen());
        }

        [Fact]
        public void ResetDeletesTodaysFileOnlyWhenConfirmed()
        {
            Save(0, 30);
            Save(1, 5);
            Emulator phone = Start("", "tap appbar_Reset");
            Assert.Equal(Screen("30", Row(0, 30) + Row(1, 5) + Reset + Bar), phone.Screen());
            phone.Do("tap resetConfirmCancelButton");
            Assert.Equal(Screen("30", Row(0, 30) + Row(1, 5) + Bar), phone.Screen());
            phone.Do("tap appbar_Reset");
            phone.Do("tap resetConfirmYesButton");
            // Only the confirmed reset deletes today's file: the total is 0 and today's row is
            // gone, as the fresh start below confirms.
            Assert.Equal(Screen("0", Row(1, 5) + Bar), phone.Screen());
            Assert.Equal(Screen("0", Row(1, 5) + Bar), Start("").Screen());
        }

        [Fact]
        public void HelpOpensAndClosesAndEmailsSupport()
        {
            Emulator phone = Start("", "tap appbar_Help", "tap emailButton");
            Assert.EndsWith("daily totals.\n(emailButton)\n(closeHelpButton)\n", phone.Screen());
            Assert.Equal("email: new message to support@mail.example, subject: Counting Calories Support\n", output.ToString());
            phone.Do("tap closeHelpButton");
            Assert.Equal(Screen("0", Bar), phone.Screen());
        }

        [Fact]
        public void AddingAPastDayIsOfferedForSaleOnTheTrial()
        {
            // The first tap is answered "ok" and opens the marketplace page; the second is
            // answered "cancel" and prints nothing more.
            Emulator phone = Start("ok\ncancel\n", "tap addPrevDayMenuItem", "tap addPrevDayMenuItem");
            string ask = "Trial Version: This feature is only available in the full version. Tap OK to purchase. [ok/cancel]\n";
            Assert.Equal(ask + "marketplace: this app's page\n" + ask, output.ToString());
            Assert.Equal(Screen("0", Bar), phone.Screen());
        }

        [Fact]
        public void AddingAPastDaySavesThatDayOnTheFullVersion()
        {
            LicenseInformation.FullForTest = true;
            Save(0, 20);
            Emulator phone = Start("", "tap addPrevDayMenuItem", "type addDateTextBox x", "tap addDateButton");
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // An entry that is not a number shows Invalid Entry, and the picker still shows today.
            Assert.Equal(Screen("20", Row(0, 20) + "[datePicker: " + today + "]\n[addDateTextBox: Invalid Entry]\n(addDateButton)\n(closeAddDateButton)\n"), phone.Screen());

            // Without a picked date the picker's own date, today, is saved
            phone.Do("type addDateTextBox 22");
            phone.Do("tap addDateButton");
            phone = Start("", "tap addPrevDayMenuItem", "pick datePicker " + DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"), "type addDateTextBox 15", "tap addDateButton", "tap addPrevDayMenuItem", "tap closeAddDateButton");
            // Today went from 20 to 22, not 42, so adding a past day replaces that day's total
            // rather than adding to it.
            Assert.Equal(Screen("22", Row(0, 22) + Row(3, 15) + Bar), phone.Screen());
        }

        [Fact]
        public void RateAndReviewOpensTheReviewPage()
        {
            Start("", "tap rateReviewMenuItem");
            Assert.Equal("marketplace: this app's review page\n", output.ToString());
        }

        [Fact]
        public void BackClosesTheOpenPanelsInOrderThenTheApp()
        {
            LicenseInformation.FullForTest = true;
            Emulator phone = Start("", "tap appbar_Reset", "tap appbar_Add", "back");
            // One back closed only the add panel, opened last; the reset panel stays open.
            Assert.Equal(Screen("0", Reset + Bar), phone.Screen());
            phone = Start("", "tap appbar_Reset", "tap appbar_Add", "back", "back", "tap appbar_Help", "back", "tap addPrevDayMenuItem", "back");
            Assert.Equal(Screen("0", Bar), phone.Screen());
            // With no panel open, back is left uncancelled and the app closes.
            Assert.False(phone.Do("back"));
        }

        [Fact]
        public void TheTrialEndsWhenTheStoreHoldsMoreThanThreeFiles()
        {
            Save(1, 1);
            Save(2, 2);
            Save(3, 3);
            // Three files give no prompt; the output checked below holds only the prompt from the
            // start with four files.
            Start("");
            Save(4, 4);
            Assert.Contains(Row(4, 4), Start("ok\n").Screen());
            Assert.Equal("Trial Expired: Thank you for trying Counting Calories. Please purchase full app in Marketplace. [ok/cancel]\nmarketplace: this app's page\n", output.ToString());
            // When the expiry prompt is cancelled, building the page ends in a
            // DivideByZeroException.
            Assert.Throws<DivideByZeroException>(() => Start("cancel\n"));
            LicenseInformation.FullForTest = true;
            output.GetStringBuilder().Clear();
            Start("");
            // With a full licence, four files bring no prompt.
            Assert.Equal("", output.ToString());
        }
    }
}
