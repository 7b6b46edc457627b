/*
 * Shows a view through the shell's IShellNavigator when one is given, and otherwise hosts the view
 * itself in a topmost StyledDXWindow. In that fallback the view's close action is wired to the
 * window, and its OpenViewParams set the window's title and size. The window disposes its content
 * when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.JPK.ViewLayer.Windows;
using Sage.PL.Navigation.Interfaces;

namespace Sage.PL.JPK.ViewLayer.Services
{
    public class ShellNavigatorProxy
    {
        private readonly IShellNavigator shellNavigator;

        public ShellNavigatorProxy(IShellNavigator shellNavigator)
        {
            this.shellNavigator = shellNavigator;
        }

        public TView ShowView<TView>(Func<TView> viewSupplier, bool createNew = false, Action<TView> showAction = null) where TView : class
        {
            if (shellNavigator != null)
            {
                // With a navigator every argument, including createNew and showAction, is passed
                // on unchanged; the fallback path uses only viewSupplier.
                return this.shellNavigator.ShowView(viewSupplier, createNew, showAction);
            }
            else
            {
                // The fallback calls the supplier at once and works with the view as a
                // UserControl, since the close action and open parameters are set and read on it.
                var view = viewSupplier();
                var userControl = view as UserControl;
                var wnd = new StyledDXWindow { Content = userControl, Topmost = true };
                // Lets the view close its host window through its close action.
                userControl.SetCloseAction(() => wnd.Close());
                var openViewParams = userControl.GetOpenViewParameters() as OpenViewParams;
                if (openViewParams != null)
                {
                    if (openViewParams.Size.HasValue)
                    {
                        wnd.SetSize(openViewParams.Size.Value);
                        // The minimum size equals the size just set, so with 480 by 680 from the
                        // parameters service the window can grow but cannot shrink.
                        wnd.MinHeight = wnd.Height;
                        wnd.MinWidth = wnd.Width;
                    }
                    wnd.Title = openViewParams.Title;
                }


                wnd.Closed += Wnd_Closed;

                // Show is non-modal, so the view is returned while its window is still open.
                wnd.Show();

                return view;
            }
        }

        private void Wnd_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                // The view is disposed when its window closes if it implements IDisposable; this
                // handler is attached only in the fallback path.
                var disposable = window.Content as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
