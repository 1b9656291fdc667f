// Stand-in for the phone's Silverlight controls (System.Windows.Controls): only what the app's page uses.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public event RoutedEventHandler GotFocus;

        /// <summary>
        /// Raises GotFocus at once and always returns true; in Silverlight, Focus can return false
        /// when the control cannot take focus.
        /// </summary>
        public bool Focus()
        {
            if (GotFocus != null)
            {
                GotFocus(this, new RoutedEventArgs());
            }
            return true;
        }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Button : Control
    {
        public object Content { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }

    public class ListBox : Control
    {
        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }
}
