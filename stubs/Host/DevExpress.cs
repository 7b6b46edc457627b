// Stand-in for the DevExpress WPF editors and window (DevExpress.Xpf.Core, DevExpress.Xpf.Editors), which no
// registry here serves: plain WPF controls with the members and the XAML namespace the view layer uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class LookUpEditBase : ComboBox
    {
        /// <summary>Bubbles from the editor when its selection changes after it has loaded.</summary>
        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LookUpEditBase));

        public event RoutedEventHandler SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }

        public string DisplayMember
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The bound selection is set before this runs; changes made while the editor is built are not reported.
            if (IsLoaded)
            {
                RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, this));
            }
        }
    }

    public class ComboBoxEdit : LookUpEditBase
    {
    }

    public class TextEdit : TextBox
    {
    }
}
