namespace CYVANO.Gateway.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Pleace Wait Control.xaml
    /// </summary>
    public partial class PleaseWaitControl : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML; all of the control's content comes from markup.
        /// </summary>
        public PleaseWaitControl()
        {
            InitializeComponent();
        }
    }
}
