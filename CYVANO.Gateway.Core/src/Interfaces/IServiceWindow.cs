using System.Windows.Threading;

namespace CYVANO.Gateway.Interfaces
{
    /// <summary>
    /// The main window as the models and the service see it.
    /// </summary>
    public interface IServiceWindow
    {
        /// <summary>
        /// The window's dispatcher: lists bound to the window change only on its thread.
        /// </summary>
        Dispatcher CurrentDispatcher { get; }

        /// <summary>
        /// The running service, or null before Start and after Stop.
        /// </summary>
        IService Service { get; }

        void AddNewServiceMessage(string message, ServiceMessageType type);
    }
}
