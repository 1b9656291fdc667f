// Stand-in for the phone's screen, touch and back key: shows a page as text and takes typed commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class Emulator
    {
        private PhoneApplicationPage page;
        private HashSet<object> shown = new HashSet<object>();

        // Shows the page, raising its Loaded
        public Emulator(PhoneApplicationPage page)
        {
            this.page = page;
            // On the phone, Loaded comes when the page enters the visual tree and can come again
            // after navigation; here it is raised once, as the page is made.
            page.RaiseLoaded();
        }

        // Reads commands from the console, printing the screen after each, until back closes the app
        public static void Run(PhoneApplicationPage page)
        {
            Emulator phone = new Emulator(page);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && phone.Do(line))
            {
                Console.Write(phone.Screen());
            }
        }

        // tap NAME, type NAME TEXT, pick NAME yyyy-MM-dd or back; false once the app has closed
        public bool Do(string command)
        {
            Screen();
            string[] words = command.Trim().Split(new[] { ' ' }, 3);
            if (words[0] == "back")
            {
                CancelEventArgs e = new CancelEventArgs();
                page.OnBackKeyPress(e);
                // On the phone, a back press that the page leaves uncancelled closes the app; here
                // that shows only as Do returning false.
                return e.Cancel;
            }
            object target = words.Length > 1 ? page.FindName(words[1]) : null;
            if (target == null || !shown.Contains(target))
            {
                Console.WriteLine((words.Length > 1 ? words[1] : command) + " is not on the screen");
            }
            else if (words[0] == "tap" && target is Button)
            {
                ((Button)target).RaiseClick();
            }
            else if (words[0] == "tap" && target is ApplicationBarMenuItem)
            {
                ((ApplicationBarMenuItem)target).RaiseClick();
            }
            else if (words[0] == "type" && target is TextBox)
            {
                ((TextBox)target).Focus();
                ((TextBox)target).Text = words.Length > 2 ? words[2] : "";
            }
            else if (words[0] == "pick" && target is DatePicker)
            {
                ((DatePicker)target).Value = DateTime.Parse(words[2]);
            }
            else
            {
                Console.WriteLine("unknown command: " + command);
            }
            return true;
        }

        // The screen as text: each visible element in order, then the application bar while it is visible
        public string Screen()
        {
            StringBuilder screen = new StringBuilder("----\n");
            shown.Clear();
            Show(page.Content, screen, "");
            ApplicationBar bar = page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                shown.UnionWith(bar.Buttons);
                shown.UnionWith(bar.MenuItems);
                screen.AppendLine("app bar: " + string.Join(" ", bar.Buttons.Select(NameOf)) + " | menu: " + string.Join(" ", bar.MenuItems.Select(NameOf)));
            }
            return screen.ToString();
        }

        private void Show(UIElement element, StringBuilder screen, string indent)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            shown.Add(element);
            if (element is Panel)
            {
                foreach (UIElement child in ((Panel)element).Children)
                {
                    Show(child, screen, indent);
                }
            }
            else if (element is ListBox && ((ListBox)element).ItemsSource != null)
            {
                foreach (object item in ((ListBox)element).ItemsSource)
                {
                    Show(((ListBox)element).ItemTemplate.LoadContent(item), screen, indent + "  ");
                }
            }
            else if (element is TextBlock && !string.IsNullOrEmpty(((TextBlock)element).Text))
            {
                screen.AppendLine(indent + ((TextBlock)element).Text);
            }
            else if (element is TextBox)
            {
                screen.AppendLine("[" + NameOf(element) + ": " + ((TextBox)element).Text + "]");
            }
            else if (element is Button)
            {
                screen.AppendLine("(" + NameOf(element) + ")");
            }
            else if (element is DatePicker)
            {
                screen.AppendLine("[" + NameOf(element) + ": " + ((DatePicker)element).Value.Value.ToString("yyyy-MM-dd") + "]");
            }
        }

        private string NameOf(object element)
        {
            return page.Names.First(name => name.Value == element).Key;
        }
    }
}
