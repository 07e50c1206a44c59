/*
 * Code-behind for the draft messages view: the WPF handlers here hold no message data of their own
 * and forward each user action to the model held in DataContext. Most actions go through IModel,
 * while posting, deleting and copying cast DataContext to DraftMessagesModel. Creating and editing
 * drafts opens pages on the local self-hosted server in the system's default URL handler. The
 * create-message menu stays empty until outside code calls CreateMessageContexMenu_Initialized
 * with the available forms.
 */
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using CYVANO.Gateway.Properties;
using CYVANO.Gateway.Service;
using CYVANO.Forms.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Web;

namespace CYVANO.Gateway.Controls
{
    /// <summary>
    /// Логика взаимодействия для DraftMessagesControl.xaml
    /// </summary>
    public partial class DraftMessagesControl : UserControl
    {
        /// <summary>
        /// Map from message code to form data, stored by CreateMessageContexMenu_Initialized. Its
        /// keys are the same codes the create-menu items carry.
        /// </summary>
        private Dictionary<string, EditTemplateFormData> _codeToTemplateFormData;

        public DraftMessagesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Switches the filter panel between shown and collapsed. Any state other than Collapsed,
        /// including Hidden, leads to Collapsed.
        /// </summary>
        private void Button_FiltersWindow_Show_Click(object sender, RoutedEventArgs e)
        {
            if (filtersGrid.Visibility == Visibility.Collapsed)
            {
                filtersGrid.Visibility = Visibility.Visible;
            } else
            {
                filtersGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// KeyUp bubbles up from child controls, so pressing Enter in any field inside this control
        /// moves keyboard focus to the grid.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                DraftMessagesDataGrid.Focus();
            }
        }

        private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IModel).ClearFilters();
        }

        /// <summary>
        /// The select-all checkbox passes its new state to the model, which marks the current
        /// items.
        /// </summary>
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
        /// Opens the button's own context menu under it on a left click. PlacementTarget anchors
        /// the menu to the button so that Bottom places it directly below.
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
        /// The button stays disabled while the fetch runs, so repeated clicks cannot start
        /// overlapping fetches. The finally block re-enables it even when GetAllMessages throws.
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

        /// <summary>
        /// Unlike the IModel handlers, this one needs the DataContext to be a DraftMessagesModel.
        /// </summary>
        private async void Button_SentSelectedMessages_Click(object sender, RoutedEventArgs e)
        {
            await (this.DataContext as DraftMessagesModel).PostMessages();
        }

        private void ViewEditXmlItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item inherits the row's data context, which is the draft shown in that row.
            var draft = (sender as MenuItem).DataContext as DraftMessage;
            Process.Start($"http://localhost:{ServiceWindow.SelfHostServerPort}/draft/{draft.Id}");
        }

        private void Button_CreateMessage_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = sender as Button;
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Adds one menu item per entry in forms, using the Russian description as the header and
        /// the key as the code. Items are appended without clearing any that are already there.
        /// </summary>
        public void CreateMessageContexMenu_Initialized(Dictionary<string, EditTemplateFormData> forms)
        {
            _codeToTemplateFormData = forms;
            // Loads and parses the embedded JSON resource. A parse failure throws before any menu
            // item is added.
            var editFormsJson = Forms.Controllers.GetResource.GetResourceString(
                "CYVANO.Forms.wwwroot.src.editforms.config.json");
            JObject config = JObject.Parse(editFormsJson);
                
            foreach (var form in forms)
            {
                var item = new CreateMessageMenuItem()
                {
                    Header = form.Value.Description.Ru,
                    MessageCode = form.Key
                };
                item.Click += CreateMessageContexMenuItem_Click;
                ContexMenu_CreateMessage.Items.Add(item);
            }
        }

        private void CreateMessageContexMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Encodes the code so it fits in one path segment, for example a code of "A B" becomes
            // "A+B".
            var messageCode = HttpUtility.UrlEncode((sender as CreateMessageMenuItem).MessageCode);
            Process.Start($"http://localhost:{ServiceWindow.SelfHostServerPort}/new/{messageCode}");
        }

        private void Button_DeleteSelectedMessages_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DraftMessagesModel).DeleteSelectedMessages();
        }

        /// <summary>
        /// Because the handler is async void, an exception from the copy is raised on the UI
        /// dispatcher rather than returned to a caller.
        /// </summary>
        private async void Button_CopySelectedMessages_Click(object sender, RoutedEventArgs e)
        {
            await (this.DataContext as DraftMessagesModel).CopySelectedMessagesAsync();               
        }
    }
}
