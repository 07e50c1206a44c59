using System.Collections.ObjectModel;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// The service messages list; ServiceWindow.AddNewServiceMessage adds to it on the window's
    /// thread.
    /// </summary>
    public class ServiceMessagesModel
    {
        public ObservableCollection<ServiceMessage> Messages { get; } = new ObservableCollection<ServiceMessage>();
    }
}
