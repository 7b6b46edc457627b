/*
 * Takes its view model in the constructor and sets it as DataContext before InitializeComponent
 * creates the bindings.
 */
using System.Windows.Controls;
using Sage.PL.JPK.ViewLayer.ViewModels;

namespace Sage.PL.JPK.ViewLayer.Controls
{
    public partial class SelectDeclarationControl : UserControl
    {
        public SelectDeclarationControl(JpkParamsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
