/*
 * Creates a user control whose content InitializeComponent loads from markup.
 */
using System.Windows.Controls;

namespace Sage.PL.JPK.ViewLayer.Controls
{
    public partial class DateControl : UserControl
    {
        public DateControl()
        {
            InitializeComponent();
        }
    }
}
