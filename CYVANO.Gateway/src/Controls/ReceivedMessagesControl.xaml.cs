namespace CYVANO.Gateway.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MahApps.Metro.Controls;
    using MessageBox = System.Windows.MessageBox;

    using CYVANO.Gateway.Interfaces;
    using CYVANO.Gateway.Models;

    /// <summary>
    /// Interaction logic for ReceivedMessagesControl.xaml
    /// </summary>
    public partial class ReceivedMessagesControl : UserControl
    {
        public ReceivedMessagesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Показать панель с возможностями отбора/фильтрации сообщений
        /// </summary>  
        private void Button_FiltersWindow_Show_Click(object sender, RoutedEventArgs e)
        {
            // Only Collapsed switches to Visible; both Visible and Hidden switch to Collapsed.
            filtersGrid.Visibility = (filtersGrid.Visibility == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Обработчик для переключения с поля поиска с данными в таблицу с данными
        /// </summary>  
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp bubbles up from child controls, so Return pressed in the search field moves
            // focus into the grid.
            if(e.Key == Key.Return)
            {
                ReceivedMessagesDataGrid.Focus();
            }
        }

        /// <summary>
        /// Очистить фильтры просмотра сообщения
        /// </summary>  
        private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            // Filtering is delegated to the IModel bound as DataContext; this view keeps no filter
            // state of its own.
            IModel dc = this.DataContext as IModel;
            dc.ClearFilters();
        }

        /// <summary>
        /// Отметить все элементы для отправки в RR
        /// </summary>  
        private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            IModel dc = this.DataContext as IModel;
            // Select-all passes true, and the unchecked handler passes false for the same current
            // items.
            dc.CheckCurrentItems(true);
        }

        /// <summary>
        /// Убрать отметку ВСЕ элемента для отправки в RR
        /// </summary>  
        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            IModel dc = this.DataContext as IModel;
            dc.CheckCurrentItems(false);
        }

        /// <summary>
        /// Обработчик для изменения видимости кнопки отправки ВСЕХ сообщений в RR
        /// </summary>  
        private void DataGridItem_Checked(object sender, RoutedEventArgs e)
        {
            IModel dc = this.DataContext as IModel;
            // No item or checked state is passed, so the model receives only the notification.
            dc.CheckCurrentItem();
        }

        /// <summary>
        /// The button's own ContextMenu is opened on a normal click to offer the XML and CSV
        /// choices. PlacementTarget and Bottom anchor it under this button instead of at the mouse
        /// pointer.
        /// </summary>
        private void Button_DownloadSelectedMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Скачать выбранные сообщения в формате xml
        /// </summary>  
        private void MenuXmlItem_Click(object sender, RoutedEventArgs e)
        {
            IModel dc = this.DataContext as IModel;
            dc.DownloadXmlSelectedMessages();
        }

        /// <summary>
        /// Скачать выбранные сообщения в формате csv
        /// </summary>  
        private void MenuCsvItem_Click(object sender, RoutedEventArgs e)
        {
            IModel dc = this.DataContext as IModel;
            dc.DownloadCsvSelectedMessages();
        }

        /// <summary>
        /// Обработчик для кнопки загрузки ВСЕХ сообщений из WGE
        /// </summary>  
        private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;

            // The button is disabled before the await, so a second fetch cannot start while one is
            // running.
            IModel dc = this.DataContext as IModel;

            // The finally block re-enables the button whether GetAllMessages completes or throws.
            try
            {
                await dc.GetAllMessages();
            }
            finally
            {
                (sender as Button).IsEnabled = true;
            }
        }
    }
}
