/*
 * A WPF menu item that also carries a message code string.
 */
namespace CYVANO.Gateway.Controls
{
    using System.Windows.Controls;

    public class CreateMessageMenuItem: MenuItem
    {
        public string MessageCode { get; set; }
    }
}
