namespace CYVANO.Gateway.Controls
{
    using System.Diagnostics;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using MahApps.Metro.Controls;
    using Microsoft.Win32;
    using MessageBox = System.Windows.MessageBox;

    using CYVANO.Gateway.Interfaces;
    using CYVANO.Gateway.Models;
    using CYVANO.Gateway.Windows;

    /// <summary>
    /// Interaction logic for ServiceMessagesControl.xaml
    /// </summary>
    public partial class ServiceMessagesControl : UserControl
    {
        public ServiceMessagesControl()
        {
            InitializeComponent();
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
            (sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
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

        /// <summary>
        /// Обработчик для кнопки отправки ВСЕХ сообщений в RR
        /// </summary>  
        private void Button_SentSelectedMessages_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// View/Edit menu item click
        /// </summary>  
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewEditXmlItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            // This relies on the menu item inheriting the clicked row's DraftMessage as its
            // DataContext.
            DraftMessage draftMessage = menuItem.DataContext as DraftMessage;

            // The id is URL-encoded so it stays a single path segment; for example, "a b/c"
            // becomes "a+b%2fc".
            string messageIdEncoded = HttpUtility.UrlEncode(draftMessage.UserId);

            // Opens the draft in the default browser against the local server on
            // ServiceWindow.SelfHostServerPort.
            Process.Start(string.Format("http://localhost:{0}/draft/{1}", ServiceWindow.SelfHostServerPort, messageIdEncoded));
        }
    }
}
