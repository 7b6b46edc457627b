using System.Windows;
using DevExpress.Xpf.Core;

namespace Sage.PL.JPK.ViewLayer.Windows
{
    /// <summary>The standalone window that shows a view when the host has no shell navigator.</summary>
    public class StyledDXWindow : DXWindow
    {
        public StyledDXWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public void SetSize(Size size)
        {
            Width = size.Width;
            Height = size.Height;
        }
    }
}
