/*
 * Code-behind for a WPF user control that lists draft messages and forwards nearly every user
 * action to the view model held in DataContext. Shared list actions, such as filters, select-all,
 * export and reload, go through IModel. Send, delete and copy need DataContext to be a
 * DraftMessagesModel. Viewing and creating drafts opens pages on the local self-host server in the
 * default browser. CreateMessageContexMenu_Initialized must be called with the form map before the
 * create menu has any entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CYVANO.Gateway.Interfaces;
using CYVANO.Gateway.Models;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using CYVANO.Forms.Common;
using CYVANO.Forms.Controllers;
using Newtonsoft.Json.Linq;
using System.Web;

namespace CYVANO.Gateway.Controls
{
    /// <summary>
    /// Interaction logic for DraftMessagesControl.xaml
    /// </summary>
    public partial class DraftMessagesControl : UserControl
    {
        /// <summary>
        /// Form data keyed by message code, stored by CreateMessageContexMenu_Initialized; null
        /// until that method runs.
        /// </summary>
        private Dictionary<string, EditTemplateFormData> _codeToTemplateFormData;

		public DraftMessagesControl()
		{
			InitializeComponent();
		}

		// Кнопка расширения(сужения) фильтров поиска сообщений
		private void Button_FiltersWindow_Show_Click(object sender, RoutedEventArgs e)
		{
			// Any state other than Collapsed, including Hidden, takes the else branch and becomes
			// Collapsed, so a Hidden panel needs two clicks to show.
			if (filtersGrid.Visibility == Visibility.Collapsed)
				filtersGrid.Visibility = Visibility.Visible;
			else
				filtersGrid.Visibility = Visibility.Collapsed;
		}


		/// <summary>
		/// перевод фокуса в таблицу по нажатию ентер в поля ввода фильтра
		/// </summary>

		private void UserControl_KeyUp(object sender, KeyEventArgs e)
		{
			// KeyUp bubbles up from the filter input fields to this control, so pressing Return in
			// any of them moves focus to the grid; other keys are left alone.
			if (e.Key == Key.Return)
			{
				DraftMessagesDataGrid.Focus();
			}
		}

      

		private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
		{
			// These handlers need DataContext to implement IModel; with any other DataContext the
			// cast yields null and the call throws.
			IModel currentModel = this.DataContext as IModel;

			currentModel.ClearFilters();
		}


		#region SelectAll
		private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
		{
			IModel currentModel = this.DataContext as IModel;
			// Checking select-all passes true and unchecking passes false, so the model sets or
			// clears the mark on all current items.
			currentModel.CheckCurrentItems(true);
		}

		private void CheckBoxSelectAll_Unchecked(object sender, RoutedEventArgs e)
		{

			IModel currentModel = this.DataContext as IModel;
			currentModel.CheckCurrentItems(false);
		}

		private void DataGridItem_Checked(object sender, RoutedEventArgs e)
		{
			IModel currentModel = this.DataContext as IModel;
			// A single row checkbox notifies the model, which updates the current item.
			currentModel.CheckCurrentItem();
		}
		#endregion

		/// <summary>
		/// Opens the button's context menu directly below it on a left click, which a context menu
		/// does not do by itself.
		/// </summary>
		private void Button_DownloadSelectedMessage_Click(object sender, RoutedEventArgs e)
		{
			//открываем выпадающее меню кнопки
			(sender as Button).ContextMenu.IsEnabled = true;
			(sender as Button).ContextMenu.PlacementTarget = (sender as Button);
			(sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
			(sender as Button).ContextMenu.IsOpen = true;
		}

		private void MenuXmlItem_Click(object sender, RoutedEventArgs e)
		{
			IModel currentModel = this.DataContext as IModel;
			currentModel.DownloadXmlSelectedMessages();
		}

		private void MenuCsvItem_Click(object sender, RoutedEventArgs e)
		{
			IModel currentModel = this.DataContext as IModel;
			currentModel.DownloadCsvSelectedMessages();
		}

		//получение сообщений из хранилища
		private async void Button_GetAllMessage_Click(object sender, RoutedEventArgs e)
		{
			(sender as Button).IsEnabled = false;

			// The button stays disabled while loading so repeated clicks cannot start overlapping
			// loads; finally re-enables it even if GetAllMessages throws.
			var dc = this.DataContext as IModel;
			try
			{
				await
				dc.GetAllMessages();
			}
			finally
			{
				(sender as Button).IsEnabled = true;
			}
		}

		private async void Button_SentSelectedMessages_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the shared handlers, this one needs DataContext to be DraftMessagesModel
			// specifically.
			var dc = this.DataContext as DraftMessagesModel;
			await dc.PostMessages();
		}

		private void ViewEditXmlItem_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			DraftMessage draftMessage = mi.DataContext as DraftMessage;
			// The menu item inherits the row's DraftMessage as its DataContext, and that draft's
			// Id selects the page to open.
			Process.Start($"http://localhost:{ServiceWindow.SelfHostServerPort}/draft/{draftMessage.Id}");
		}

		// Добавить новое сообщение
		private void Button_CreateMessage_Click(object sender, RoutedEventArgs e)
		{
			//открываем выпадающее меню кнопки
			(sender as Button).ContextMenu.IsEnabled = true;
			(sender as Button).ContextMenu.PlacementTarget = (sender as Button);
			(sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
			(sender as Button).ContextMenu.IsOpen = true;
		}

		public void CreateMessageContexMenu_Initialized(Dictionary<string, EditTemplateFormData> forms)
		{
			_codeToTemplateFormData = forms;

			// The embedded JSON resource is parsed here, so malformed JSON throws before any menu
			// item is added.
			string resourceJson = GetResource.GetResourceString("CYVANO.Forms.wwwroot.src.editforms.config.json");
			JObject jObject = JObject.Parse(resourceJson);

			// Заполнить контекстное меню
			foreach (var item in forms)
			{
				// Builds one item per form entry, with the Russian description as its header and
				// the dictionary key as its code; items are appended, so a second call adds a
				// second full set.
				CreateMessageMenuItem menuItem = new CreateMessageMenuItem { 
					Header = item.Value.Description.Ru,
					MessageCode = item.Key,
				};

				menuItem.Click += CreateMessageContexMenuItem_Click;
				ContexMenu_CreateMessage.Items.Add(menuItem);
			}
		}

		private void CreateMessageContexMenuItem_Click(object sender, RoutedEventArgs e)
		{
			CreateMessageMenuItem mi = sender as CreateMessageMenuItem;
			// Encoding keeps the code inside one path segment; for example, "A B/1" becomes
			// "A+B%2f1".
			string code = HttpUtility.UrlEncode(mi.MessageCode);
			Process.Start($"http://localhost:{ServiceWindow.SelfHostServerPort}/new/{code}");
		}

		//удаление выбранных сообщений
		private void Button_DeleteSelectedMessages_Click(object sender, RoutedEventArgs e)
		{
			// Deletion is synchronous, while copy and send are awaited.
			var dc = this.DataContext as DraftMessagesModel;

			dc.DeleteSelectedMessages();

		}

		//копирование выбранных сообщений
		private async void Button_CopySelectedMessages_Click(object sender, RoutedEventArgs e)
		{
			var dc = this.DataContext as DraftMessagesModel;
			await
				dc.CopySelectedMessagesAsync();
		}
	}
}
