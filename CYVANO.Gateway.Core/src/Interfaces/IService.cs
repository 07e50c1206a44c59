using System.Threading.Tasks;

namespace CYVANO.Gateway.Interfaces
{
    /// <summary>
    /// The gateway service as the window and the models see it; class CYVANO.Gateway.Service
    /// implements it over the repository's API.
    /// </summary>
    public interface IService
    {
        /// <summary>True between Start and Stop.</summary>
        bool IsRunning { get; }

        void Start();

        void Stop();

        /// <summary>Reads the in-messages stream again from the start: adds missing sent messages, updates statuses.</summary>
        Task GetAllSentMessagesAsync();

        /// <summary>Reads the out-messages stream again from the start: adds missing received messages.</summary>
        Task GetAllReceivedMessagesAsync();

        /// <summary>Signs and posts one message as the outgoing folder's files are posted, and records it as sent.</summary>
        Task PostXmlAsync(string fileName, string xml);

        /// <summary>The XML of a sent (in-) message, by its repository id.</summary>
        Task<string> GetSentMessageXmlAsync(string repositoryId);

        /// <summary>The XML of a received (out-) message, by its repository id.</summary>
        Task<string> GetReceivedMessageXmlAsync(string repositoryId);
    }
}
