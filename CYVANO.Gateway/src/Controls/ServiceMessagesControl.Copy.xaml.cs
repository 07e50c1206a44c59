/*
 * Code-behind for a message list control that passes filter, selection, download and fetch actions
 * to the IModel in its DataContext. Each handler casts the DataContext again, so an IModel must be
 * bound before any control is used. Draft messages open through a local HTTP address built from
 * ServiceWindow's self-host port.
 */
namespace CYVANO.Gateway.Controls
{
    using System.Diagnostics;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Interfaces;
    using Models;

    /// <summary>
    /// Interaction logic for ServiceMessagesControl.xaml
    /// </summary>
    public partial class ServiceMessagesControl : System.Windows.Controls.UserControl
    {
        public ServiceMessagesControl()
        {
            this.InitializeComponent();
        }

        private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).ClearFilters();
        }

        /// <summary>
        /// The select-all box passes its state to the model, and the model decides which items
        /// count as current.
        /// </summary>
        private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).CheckCurrentItems(true);
        }

        private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).CheckCurrentItems(false);

        }

        private void DataGridItem_Checked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).CheckCurrentItem();
        }

        /// <summary>
        /// A left click opens the button's own context menu, anchored below the button.
        /// </summary>
        private void Button_DownloadSelectedMessage_Click(object sender, RoutedEventArgs e)
        {
           (sender as Button).ContextMenu.IsEnabled = true;
           (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
           (sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
           (sender as Button).ContextMenu.IsOpen = true;
        }

        private void MenuXmlItem_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).DownloadXmlSelectedMessages();
        }

        private void MenuCsvItem_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IModel).DownloadCsvSelectedMessages();
        }

        /// <summary>
        /// The button stays disabled while GetAllMessages runs, and finally re-enables it even if
        /// the call throws, so repeated clicks cannot start overlapping fetches.
        /// </summary>
        private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;
            var model = this.DataContext as IModel;

            try
            {
                await model.GetAllMessages();
            }
            finally
            {
                (sender as Button).IsEnabled = true;
            }
        }

        private void Button_SentSelectedMessages_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ViewEditXmlItem_Click(object sender, RoutedEventArgs e)
        {
            // UserId is URL-encoded so that slashes or spaces stay inside one path segment of the
            // draft URL.
            var userId = HttpUtility.UrlEncode(((sender as MenuItem).DataContext as DraftMessage).UserId);
            // Process.Start with a URL passes it to the system's default handler, normally the
            // browser.
            Process.Start($"http://localhost:{ServiceWindow.SelfHostServerPort}/draft/{userId}");
        }
    }
}
