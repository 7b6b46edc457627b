/*
 * Keeps the list box and the view model in step in both directions. On load it selects the
 * inventories already in SelectedInventories. Each later change replaces SelectedInventories with
 * a new list of the selected tuples.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sage.PL.JPK.ViewLayer.ViewModels;

namespace Sage.PL.JPK.ViewLayer.Controls
{
    /// <summary>
    /// A ListBox's selected items can't be bound, so they are copied to and from SelectedInventories here.
    /// </summary>
    public partial class InventoryControl : UserControl
    {
        public InventoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws an InvalidCastException if DataContext is not a JpkParamsViewModel.
        /// </summary>
        private JpkParamsViewModel ViewModel => (JpkParamsViewModel)DataContext;

        private void lbInventories_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var inventory in ViewModel.SelectedInventories)
            {
                // Each Add raises SelectionChanged, which assigns a new list instead of changing
                // the one being enumerated, so the loop is not disturbed.
                lbInventories.SelectedItems.Add(inventory);
            }
        }

        private void lbInventories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectedInventories = lbInventories.SelectedItems.Cast<Tuple<int, string>>().ToList();
        }
    }
}
