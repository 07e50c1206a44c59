/*
 * Code-behind for a MahApps settings flyout. Save asks a bound ServiceModel to update itself.
 * Double-clicking a folder text box opens a WinForms folder picker and writes the chosen path into
 * that box. The code finds the box by its Name, so a text box renamed in XAML no longer gets
 * filled.
 */
namespace CYVANO.Gateway.Windows
{
    using Forms = System.Windows.Forms;
    using System.Windows;
    using System.Windows.Input;
    using MahApps.Metro.Controls;
    using Models;

    public partial class SettingsFlyout : Flyout
    {
        public SettingsFlyout()
        {
            this.InitializeComponent();
        }

        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Save does nothing unless the DataContext is a ServiceModel.
            if (this.DataContext is ServiceModel)
            {
                (this.DataContext as ServiceModel).Update();
            }
        }

        private void MessagesFolder_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var name = string.Empty;

            if (sender is System.Windows.Controls.TextBox)
            {
                name = (sender as System.Windows.Controls.TextBox).Name;
            }

            var dlg = new Forms.FolderBrowserDialog();

            // A cancelled dialog leaves the text unchanged. If the sender is not a TextBox, name
            // stays empty and the switch falls to default.
            if (dlg.ShowDialog() == Forms.DialogResult.OK && name != null)
            {
                switch(name)
                {
                    case "OutFolderTextBox":
                        this.OutFolderTextBox.Text = dlg.SelectedPath;
                    break;

                    case "InFolderTextBox":
                        this.InFolderTextBox.Text = dlg.SelectedPath;
                    break;

                    case "SentFolderTextBox":
                        this.SentFolderTextBox.Text = dlg.SelectedPath;
                    break;

                    case "ErrorFolderTextBox":
                        this.ErrorFolderTextBox.Text = dlg.SelectedPath;
                    break;

                    case "DraftFolderTextBox":
                        this.DraftFolderTextBox.Text = dlg.SelectedPath;
                    break;
                    default:
                    break;
                }
            }
        }
    }
}
