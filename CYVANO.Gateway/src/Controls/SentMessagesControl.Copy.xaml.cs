/*
 * Code-behind for the sent messages view: the handlers hold no data and pass filter, selection,
 * download and fetch actions to the IModel in DataContext. Only panel visibility, focus and menu
 * placement are handled locally.
 */
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using CYVANO.Gateway.Properties;
using CYVANO.Gateway.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CYVANO.Gateway.Controls
{
    /// <summary>
    /// Логика взаимодействия для SentMessagesControl.xaml
    /// </summary>
    public partial class SentMessagesControl : UserControl
    {
        public SentMessagesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any visibility other than Collapsed, Hidden included, collapses the filter panel;
        /// Collapsed shows it.
        /// </summary>
        private void Button_FiltersWindow_Show_Click(object sender, RoutedEventArgs e)
        {
            if (filtersGrid.Visibility == Visibility.Collapsed)
            {
                filtersGrid.Visibility = Visibility.Visible;
            }
            else
            {
                filtersGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// KeyUp bubbles up from child fields, so Enter anywhere in the control moves focus to the
        /// grid.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SentMessagesDataGrid.Focus();
            }
        }

        private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).ClearFilters();
        }

        private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).CheckCurrentItems(true);
        }

        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).CheckCurrentItems(false);
        }

        private void DataGridItem_Checked(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).CheckCurrentItem();
        }

        /// <summary>
        /// Shows the button's context menu directly beneath it on a left click, anchored through
        /// PlacementTarget.
        /// </summary>
        private void Button_DownloadSelectedMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        private void MenuXmlItem_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).DownloadXmlSelectedMessages();
        }

        private void MenuCsvItem_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).DownloadCsvSelectedMessages();
        }

        /// <summary>
        /// The finally block re-enables the button even if the fetch throws, and the button stays
        /// disabled while a fetch is still running.
        /// </summary>
        private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;
            IModel model = this.DataContext as IModel;

            try
            {
                await model.GetAllMessages();
            }
            finally
            {
                (sender as Button).IsEnabled = true;
            }
        }
    }
}
