// Stand-in for the phone's own types: the page and its application bar (Microsoft.Phone), the
// toolkit's DatePicker, the marketplace licence and the launchers. The phone cannot be had here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        public UIElement Content { get; set; }

        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }

        /// <summary>
        /// Protected internal so the emulator can call it; on the phone it is protected and only
        /// the system raises it.
        /// </summary>
        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    /// <summary>
    /// The toolkit's args also carry OldDateTime; this stub gives only the new value.
    /// </summary>
    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTime? NewDateTime { get; set; }
    }

    public class DatePicker : Control
    {
        private DateTime? value = DateTime.Now.Date;

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;

        public DateTime? Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                if (ValueChanged != null)
                {
                    ValueChanged(this, new DateTimeValueChangedEventArgs { NewDateTime = value });
                }
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();

        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Unlike the phone's ApplicationBarIconButton, which is not a menu item, this stub derives
    /// from ApplicationBarMenuItem and has no icon.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        // This app is unpaid: only a test's own call makes it a full licence
        internal static bool FullForTest { get; set; }

        public bool IsTrial()
        {
            return !FullForTest;
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    // The launchers print what the phone would open
    public class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("marketplace: this app's page");
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("marketplace: this app's review page");
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public void Show()
        {
            Console.WriteLine("email: new message to " + To + ", subject: " + Subject);
        }
    }
}
