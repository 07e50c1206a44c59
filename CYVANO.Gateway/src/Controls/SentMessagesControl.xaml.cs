/*
 * Code-behind for a WPF user control that lists sent messages. It hands filter clearing,
 * select-all, row checks, XML or CSV export and reloading to the IModel view model in DataContext.
 * The filter panel toggle and the Return-key focus move are handled here in the view. Unlike the
 * draft list, it has no send, create, edit, delete or copy actions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CYVANO.Gateway.Interfaces;
using System.Windows.Controls.Primitives;

namespace CYVANO.Gateway.Controls
{
    /// <summary>
    /// Interaction logic for SentMessagesControl.xaml
    /// </summary>
    public partial class SentMessagesControl : UserControl
    {
		public SentMessagesControl()
		{
			InitializeComponent();
		}



		// Кнопка расширения(сужения) фильтров поиска сообщений
		private void Button_FiltersWindow_Show_Click(object sender, RoutedEventArgs e)
		{
			// A Hidden panel is treated like a Visible one and becomes Collapsed.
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
			// Return pressed in a filter field bubbles up here and moves focus to the grid.
			if (e.Key == Key.Return)
			{
				SentMessagesDataGrid.Focus();
			}
		}

		




		private void ClearFiltersButton_Click(object sender, RoutedEventArgs e)
		{
			// These handlers need DataContext to implement IModel; otherwise the cast yields null
			// and the call throws.
			IModel currentModel = this.DataContext as IModel;

			currentModel.ClearFilters();
		}


		#region SelectAll
		private void CheckBoxSelectAll_Checked(object sender, RoutedEventArgs e)
		{
			IModel currentModel = this.DataContext as IModel;
			// The flag tells the model whether to mark or unmark all current items.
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
			currentModel.CheckCurrentItem();
		}
		#endregion

		/// <summary>
		/// Opens the export menu directly below the button on a left click.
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

			// The button is disabled for the whole load, and finally re-enables it even if the
			// load fails.
			var dc = this.DataContext as IModel;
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
