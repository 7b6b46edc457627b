/*
 * Creates a user control; InitializeComponent loads its content and bindings from markup.
 */
using System.Windows.Controls;

namespace Sage.PL.JPK.ViewLayer.Controls
{
    public partial class BankAccountNumberControl : UserControl
    {
        public BankAccountNumberControl()
        {
            InitializeComponent();
        }
    }
}
