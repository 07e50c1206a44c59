/*
 * A MahApps flyout that edits settings: the save button hands the work to the ServiceModel set as
 * its DataContext, and double-clicking any of five folder text boxes opens a Windows Forms folder
 * picker whose choice is written into that box. The box is identified by its Name, so the handler
 * only works with those exact names.
 */
namespace CYVANO.Gateway.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using MessageBox = System.Windows.MessageBox;
    using Forms = System.Windows.Forms;

    using CYVANO.Gateway.Models;

    /// <summary>
    /// Flyout settings
    /// </summary>   
    public partial class SettingsFlyout : Flyout
    {
        public SettingsFlyout()
        {
            InitializeComponent();
        }

        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Save does nothing unless the DataContext is a ServiceModel; any other or null
            // context is ignored.
            if (this.DataContext is ServiceModel)
            {
                ServiceModel dc = this.DataContext as ServiceModel;
                dc.Update();
            }
        }

        private void MessagesFolder_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string textBoxName = string.Empty;

            // If the sender is not a TextBox the name stays empty, the dialog still opens, and the
            // chosen path is dropped by the default case.
            if (sender is TextBox)
            {
                textBoxName = (sender as TextBox).Name;
            }
            
            var folderDialog = new Forms.FolderBrowserDialog();
            
            Forms.DialogResult result = folderDialog.ShowDialog();

            if(result == Forms.DialogResult.OK)
            {
                switch (textBoxName)
	            {
                    case "OutFolderTextBox":
                        this.OutFolderTextBox.Text = folderDialog.SelectedPath;
                        break;
                    case "InFolderTextBox":
                        this.InFolderTextBox.Text = folderDialog.SelectedPath;
                        break;
                    case "SentFolderTextBox":
                        this.SentFolderTextBox.Text = folderDialog.SelectedPath;
                        break;
                    case "ErrorFolderTextBox":
                        this.ErrorFolderTextBox.Text = folderDialog.SelectedPath;
                        break;
                    case "DraftFolderTextBox":
                        this.DraftFolderTextBox.Text = folderDialog.SelectedPath;
                        break;
                    default:                        
                        break;
	            }
            }
        }
    }
}
