/*
 * A WPF menu item that also carries a settable message code string.
 */
namespace CYVANO.Gateway.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    public class CreateMessageMenuItem : MenuItem
    {
        public string MessageCode { get; set; }
        public CreateMessageMenuItem() : base() { }
    }
}
