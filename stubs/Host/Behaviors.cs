// Stand-in for the host program's view behaviours (Sage.PL.Common.Styles.Generic.Behaviors): help settings,
// and the close action, open parameters and activation of a view.
using System;
using System.Windows;

namespace Sage.PL.Common.Styles.Generic.Behaviors
{
    public static class HelpProvider
    {
        public static bool OnlineHelp { get; set; }
        public static string ModuleCode { get; set; }
        public static string ProductLine { get; set; }
        public static string ModuleVersion { get; set; }
        public static string Helpfile { get; set; }

        public static void ShowHelpTopic(string topic)
        {
            MessageBox.Show(string.Format("Pomoc {0}, temat {1} ({2} {3} {4})", Helpfile, topic, ProductLine, ModuleCode, ModuleVersion), "Pomoc");
        }
    }

    public class OpenViewParams
    {
        public Size? Size { get; set; }
        public string Title { get; set; }
    }

    public static class ViewHelper
    {
        private static readonly DependencyProperty CloseActionProperty =
            DependencyProperty.RegisterAttached("CloseAction", typeof(Action), typeof(ViewHelper));
        private static readonly DependencyProperty OpenViewParametersProperty =
            DependencyProperty.RegisterAttached("OpenViewParameters", typeof(object), typeof(ViewHelper));

        public static void SetCloseAction(this DependencyObject view, Action closeAction)
        {
            view.SetValue(CloseActionProperty, closeAction);
        }

        public static void CloseView(DependencyObject view)
        {
            (view.GetValue(CloseActionProperty) as Action)?.Invoke();
        }

        public static object GetOpenViewParameters(this DependencyObject view)
        {
            return view.GetValue(OpenViewParametersProperty);
        }

        public static void SetOpenViewParameters(this DependencyObject view, object parameters)
        {
            view.SetValue(OpenViewParametersProperty, parameters);
        }

        public static bool ActivateView(this DependencyObject view)
        {
            var window = Window.GetWindow(view);
            window?.Activate();
            return window != null;
        }
    }
}
