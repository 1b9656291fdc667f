// Stand-in for the phone's Silverlight runtime (System.Windows): the elements' base types, message
// boxes and the loading of a page's XAML. The phone cannot be had here; this lets the app's code run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        // The x:Name of every element that the page's XAML made
        internal Dictionary<string, object> Names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;

        public object DataContext { get; set; }

        public object FindName(string name)
        {
            object element;
            Names.TryGetValue(name, out element);
            return element;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs());
            }
        }
    }

    public class DataTemplate
    {
        internal XElement Content;
        internal FrameworkElement Page;

        // Makes the template's elements for one item, its {Binding Name} values read from the item
        public UIElement LoadContent(object item)
        {
            // Silverlight's LoadContent takes no argument and leaves bindings to the DataContext;
            // this stub reads each {Binding Name} straight from the item passed in.
            return (UIElement)Application.Build(Content, Page, item);
        }
    }

    public class Application
    {
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        // Builds the tree of the page's embedded XAML under the page itself
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            using (System.IO.Stream stream = component.GetType().Assembly.GetManifestResourceStream(path.Substring(path.IndexOf("component/") + 10)))
            {
                Fill(component, XDocument.Load(stream).Root, (FrameworkElement)component, null);
            }
        }

        internal static object Build(XElement element, FrameworkElement page, object item)
        {
            string ns = element.Name.NamespaceName;
            string type = (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls") + "." + element.Name.LocalName;
            // The default xmlns holds System.Windows' types as well as the controls
            Assembly assembly = typeof(Application).Assembly;
            object target = Activator.CreateInstance(assembly.GetType(type) ?? assembly.GetType("System.Windows." + element.Name.LocalName, true));
            DataTemplate template = target as DataTemplate;
            if (template != null)
            {
                template.Content = (XElement)element.FirstNode;
                template.Page = page;
                return template;
            }
            Fill(target, element, page, item);
            return target;
        }

        private static void Fill(object target, XElement element, FrameworkElement page, object item)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                string text = attribute.Value;
                EventInfo handler = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                if (attribute.Name == XName.Get("Name", Xaml))
                {
                    page.Names[text] = target;
                }
                else if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, page, text));
                }
                else if (property != null && text.StartsWith("{Binding "))
                {
                    // A binding here is read once as the element is built and never updates,
                    // unlike a Silverlight binding, which follows property changes.
                    PropertyInfo source = item.GetType().GetProperty(text.Substring(9).TrimEnd('}'));
                    property.SetValue(target, source.GetValue(item));
                }
                else if (property != null)
                {
                    property.SetValue(target, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, text) : Convert.ChangeType(text, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                // Owner.Property elements set or fill that property; other children are the content
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    foreach (XElement value in child.Elements())
                    {
                        Add(target, type.GetProperty(parts[1]), Build(value, page, item));
                    }
                }
                else
                {
                    Add(target, type.GetProperty("Children") ?? type.GetProperty("Buttons") ?? type.GetProperty("Content"), Build(child, page, item));
                }
            }
        }

        private static void Add(object target, PropertyInfo property, object value)
        {
            IList list = property.GetValue(target) as IList;
            if (list != null)
            {
                list.Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }
    }

    /// <summary>
    /// Silverlight also has MessageBoxButton.OK; this stub has only OKCancel.
    /// </summary>
    public enum MessageBoxButton
    {
        OKCancel
    }

    /// <summary>
    /// Silverlight's MessageBoxResult also has None, Yes and No, and its OK and Cancel values are 1
    /// and 2, not 0 and 1.
    /// </summary>
    public enum MessageBoxResult
    {
        OK,
        Cancel
    }

    public static class MessageBox
    {
        // Asks on the console: "ok" is OK, anything else or the end of input is Cancel
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(caption + ": " + messageBoxText + " [ok/cancel]");
            string answer = Console.ReadLine();
            return answer != null && answer.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}
