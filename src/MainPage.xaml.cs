/*
 * Runs a one-page daily carb counter that keeps each day's total as the first line of a text file
 * in isolated storage, named from the date as year_MM_dd.txt. On load the page shows today's total
 * and builds a history list from every stored file. Adding to today's total, resetting today, and
 * entering a value for another day each rewrite or delete a file and then call bindList again so
 * the list matches the store. Overlay canvases act as modal panels: opening one usually hides the
 * application bar, and the back key closes the open panel instead of leaving the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;

namespace CarbCounter
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Date chosen in the picker, already formatted as yyyy_MM_dd; it stays null until the
        /// picker raises ValueChanged, and addDateButton_Click falls back to the picker's current
        /// value in that case.
        /// </summary>
        private string addDateString;

        /// <summary>
        /// Queried on load and from the menu to decide whether the store's file count is limited
        /// and whether the previous-day feature is available.
        /// </summary>
        public LicenseInformation licenseInfo = new LicenseInformation();
        /// <summary>
        /// Shared by the trial prompts so that tapping OK opens this app's marketplace page.
        /// </summary>
        public MarketplaceDetailTask detailTask = new MarketplaceDetailTask();
        public MainPage()
        {
            InitializeComponent();
            // Binding roots for the XAML come from the application-wide view model, which
            // MainPage_Loaded fills only once.
            DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        // Load data for the ViewModel Items
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag stops a second load each time the page is loaded again, such as after
            // returning from another page.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
        }

            //start
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            
            //set date
            dateTextBlock.Text = DateTime.Now.ToLongDateString();

            //bind list
            bindList();

            //check if file for this day exists.
            StringBuilder fileNameBuilder = new StringBuilder();
            // Builds today's file name; month and day are zero-padded so names sort by date and
            // match the fixed substring positions bindList reads.
            fileNameBuilder.Append(DateTime.Now.Year);
            fileNameBuilder.Append("_");
            fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Month));
            fileNameBuilder.Append("_");
            fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Day));
            fileNameBuilder.Append(".txt");

            // Runs the trial file-count check before today's total is read, so its message box
            // appears first.
            GetFileNumber();

            
            string fileNameToCheck = fileNameBuilder.ToString();
            IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] filesNames = fileStore.GetFileNames();

            // The total is "0" when the last file checked is not today's, and it keeps the view's
            // "0" when the store has no files. The break stops the search once today's file is read.
            foreach (string fileName in filesNames)
            {
                if (fileName == fileNameToCheck)
                {
                    using (IsolatedStorageFileStream readStream = fileStore.OpenFile(fileName, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(readStream))
                        {
                            TotalTextBlock.Text = reader.ReadLine();
                            break;
                        }
                    }
                }
                else
                {
                    TotalTextBlock.Text = "0";
                }
            }
        }

        /// <summary>
        /// Only the first visible panel in this order is closed per back press; a second press is
        /// needed if two panels are open.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // If the add panel is visible...
            if (addCanvas.Visibility == Visibility.Visible)
            {
                // Cancel back (so the app doesn't close) and hide the add panel
                e.Cancel = true;
                addCanvas.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
            }
            else if (resetConfirmCanvas.Visibility == Visibility.Visible)
            {
                // The reset panel is opened without hiding the application bar, so this branch
                // leaves the bar alone.
                e.Cancel = true;
                resetConfirmCanvas.Visibility = Visibility.Collapsed;
            }
            else if (helpCanvas.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                helpCanvas.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
            }
            else if (addDateCanvas.Visibility == Visibility.Visible)
            {
                // Cancel back (so the app doesn't close) and hide the add date panel
                e.Cancel = true;
                addDateCanvas.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
            }
            else
            {
                // Otherwise, allow the application to close as normal
                base.OnBackKeyPress(e);
            }
        }

        /// <summary>
        /// Rebuilds the history list from scratch on every call, so it must be called after any
        /// file is written or deleted.
        /// </summary>
        private void bindList()
        {
            IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] filesNames = fileStore.GetFileNames();
            // Sorting then reversing puts the newest day first, because zero-padded yyyy_MM_dd
            // names sort lexicographically in date order.
            Array.Sort(filesNames);
            Array.Reverse(filesNames);
            List<History> histories = new List<History>();

            string year;
            string month;
            string day;
            DateTime convertDate;

            foreach (string fileName in filesNames)
            {
                // Skips the settings file kept in the same store; every other file is assumed to
                // follow the year_MM_dd.txt pattern.
                if (fileName != "__ApplicationSettings")
                {
                    // Fixed positions fit the name pattern: in YYYY_MM_DD.txt the year is
                    // characters 0 to 3, the month 5 to 6 and the day 8 to 9.
                    year = fileName.Substring(0, 4);
                    month = fileName.Substring(5, 2);
                    day = fileName.Substring(8, 2);

                    convertDate = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));

                    // Each day adds two rows: one carrying only the date and one carrying only
                    // that day's total.
                    histories.Add(new History { DateRecorded = convertDate.ToShortDateString() });

                    // read file
                    using (IsolatedStorageFileStream readStream = fileStore.OpenFile(fileName, FileMode.Open))
                    {
                        using (StreamReader reader = new StreamReader(readStream))
                        {
                            // Only the first line is read, matching the single WriteLine used when
                            // saving.
                            histories.Add(new History { NumberOfCarbs = reader.ReadLine() });
                        }
                    }
                }
            }

            historyListBox.ItemsSource = histories;
        }

        private void appbar_Add_Clicked(object sender, EventArgs e)
        {
            addCanvas.Visibility = Visibility.Visible;
            // Focusing the box raises its GotFocus handler, which clears any earlier text or error
            // message.
            addToTotalTextBox.Focus();
            ApplicationBar.IsVisible = false;
        }

        private void addToTotalTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            addToTotalTextBox.Text = "";
        }

        private void addToTotalButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both parses happen before the display changes, so non-numeric input leaves the
                // shown total as it was and only puts the error text in the box. Example: a total
                // of 12 and an entry of 30 show and save 42.
                int total = int.Parse(TotalTextBlock.Text);
                int add = int.Parse(addToTotalTextBox.Text);
                total = total + add;
                TotalTextBlock.Text = total.ToString();
                addCanvas.Visibility = Visibility.Collapsed;
                addToTotalTextBox.Text = "";
                ApplicationBar.IsVisible = true;
                //save to isostore
                StringBuilder fileNameBuilder = new StringBuilder();
                fileNameBuilder.Append(DateTime.Now.Year);
                fileNameBuilder.Append("_");
                fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Month));
                fileNameBuilder.Append("_");
                fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Day));
                fileNameBuilder.Append(".txt");
                IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
                // OpenOrCreate writes the new total over the start of any existing file; only its
                // first line is read back later.
                using (IsolatedStorageFileStream saveStream = fileStore.OpenFile(fileNameBuilder.ToString(), FileMode.OpenOrCreate))
                {
                    using (StreamWriter writer = new StreamWriter(saveStream))
                    {
                        writer.WriteLine(total);
                    }
                }
                // Refreshes the list so today's row shows the new total.
                bindList();

            }
            catch (Exception)
            {
                // The entry box shows the error and the panel stays open, because the lines that
                // collapse it come after the parses.
                addToTotalTextBox.Text = "Error";
            }
        }

        private void closeAddButton_Clicked(object sender, RoutedEventArgs e)
        {
            addCanvas.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }

        private void appbar_Reset_Clicked(object sender, EventArgs e)
        {
            resetConfirmCanvas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Deletes only today's file; earlier days stay in the history.
        /// </summary>
        private void resetConfirmYesButton_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder fileNameBuilder = new StringBuilder();
            fileNameBuilder.Append(DateTime.Now.Year);
            fileNameBuilder.Append("_");
            fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Month));
            fileNameBuilder.Append("_");
            fileNameBuilder.Append(String.Format("{0:00}", DateTime.Now.Day));
            fileNameBuilder.Append(".txt");

            string fileNameToCheck = fileNameBuilder.ToString();
            IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
            string[] filesNames = fileStore.GetFileNames();

            foreach (string fileName in filesNames)
            {
                if (fileName == fileNameToCheck)
                {
                    fileStore.DeleteFile(fileNameToCheck);
                    // The total is reset only when today's file existed; otherwise the display
                    // keeps its current text.
                    TotalTextBlock.Text = "0";
                }
            }

            bindList();

            resetConfirmCanvas.Visibility = Visibility.Collapsed;
        }

        private void resetConfirmCancelButton_Click(object sender, RoutedEventArgs e)
        {
            resetConfirmCanvas.Visibility = Visibility.Collapsed;
        }

        private void appbar_Help_Clicked(object sender, EventArgs e)
        {
            ApplicationBar.IsVisible = false;
            helpCanvas.Visibility = Visibility.Visible;
        }

        private void closeHelpButton_Click(object sender, RoutedEventArgs e)
        {
            ApplicationBar.IsVisible = true;
            helpCanvas.Visibility = Visibility.Collapsed;
        }

        private void addPrevDayMenuItem_Click(object sender, EventArgs e)
        {
            // Only non-trial licenses can enter a value for another day; trial users get a
            // purchase prompt instead.
            if (!licenseInfo.IsTrial())
            {
                addDateCanvas.Visibility = Visibility.Visible;
                ApplicationBar.IsVisible = false;
                // Closes the reset prompt in case it was open, since this panel opens over the
                // same page.
                resetConfirmCanvas.Visibility = Visibility.Collapsed;
                addDateTextBox.Text = "";
            }
            else
            {
                MessageBoxResult response = MessageBox.Show("This feature is only available in the full version. Tap OK to purchase.", "Trial Version", MessageBoxButton.OKCancel);
                if (response == MessageBoxResult.OK)
                {
                    detailTask.Show();
                }
                
            }
        }

        private void closeAddDateButton_Click(object sender, RoutedEventArgs e)
        {
            addDateCanvas.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }

        private void datePicker_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            DateTime date = e.NewDateTime.Value;
            // Stored in the same format as today's file names, so entries for past days appear in
            // the same sorted history.
            addDateString = date.ToString("yyyy_MM_dd");
        }

        /// <summary>
        /// Unlike the add panel, this writes the entered number as that day's value, replacing what
        /// was stored instead of adding to it; it does not update the total shown for today, even
        /// if today is chosen.
        /// </summary>
        private void addDateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed first, so a non-numeric entry fails before any file is opened and the
                // picker fallback is never reached.
                int carbs = int.Parse(addDateTextBox.Text);

                if (addDateString == null && datePicker.Value.HasValue)
                {
                    addDateString = datePicker.Value.Value.ToString("yyyy_MM_dd");
                }

                StringBuilder fileNameBuilder = new StringBuilder();
                fileNameBuilder.Append(addDateString);
                fileNameBuilder.Append(".txt");

                IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
                using (IsolatedStorageFileStream saveStream = fileStore.OpenFile(fileNameBuilder.ToString(), FileMode.OpenOrCreate))
                {
                    using (StreamWriter writer = new StreamWriter(saveStream))
                    {
                        writer.WriteLine(carbs);
                    }
                }
                addDateCanvas.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
                bindList();
                
            }
            catch (Exception)
            {
                // The panel stays open with this text; focusing the box again clears it.
                addDateTextBox.Text = "Invalid Entry";
            }
            
        }

        private void addDateTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            addDateTextBox.Text = "";
        }

        private void rateReviewMenuItem_Click(object sender, EventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }

        /// <summary>
        /// Only trial licenses are checked; full licenses skip the count entirely.
        /// </summary>
        private void GetFileNumber()
        {
            if (licenseInfo.IsTrial())
            {
                //check number of files
                IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
                string[] filesNames = fileStore.GetFileNames();
                // Counts every file in the store, including the settings file if it exists, so
                // four or more files of any kind trigger the prompt.
                int i = 0;
                i = filesNames.Length;
                if (i > 3)
                {
                    MessageBoxResult response = MessageBox.Show("Thank you for trying Counting Calories. Please purchase full app in Marketplace.", "Trial Expired", MessageBoxButton.OKCancel);
                    if (response == MessageBoxResult.OK)
                    {
                        detailTask.Show();
                    }
                    else
                    {
                        //intentionally break
                        int j = 0;
                        int l = 1 / j;
                        
                    }
                }
            }
        }

        private void emailButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask composeTask = new EmailComposeTask();
            // Opens the phone's mail composer with the address and subject filled in; the user
            // still writes and sends the message.
            composeTask.To = "support@mail.example";
            composeTask.Subject = "Counting Calories Support";
            composeTask.Show();
        }
    }

    /// <summary>
    /// Row item for the history list; bindList sets only one of the two properties on each
    /// instance, so a date row and a carb row alternate.
    /// </summary>
    public class History
    {
        public string NumberOfCarbs { get; set; }
        public string DateRecorded { get; set; }
    }
}
