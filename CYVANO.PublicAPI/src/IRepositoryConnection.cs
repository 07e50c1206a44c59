using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Root object of the client; disposing it releases the shared HTTP connection used by all
    /// collections.
    /// </summary>
    public interface IRepositoryConnection : IDisposable
    {
        IIncomingMessageCollection IncomingMessages { get; }
        IOutgoingMessageCollection OutgoingMessages { get; }
        IMasterAgreementCollection MasterAgreements { get; }
        IMarginAmountsReportCollection MarginAmountsReports { get; }
        IFairValueReportCollection FairValueReports { get; }
        ITradeCollection RegisteredTrades { get; }
        IPartyCollection Parties { get; }

        /// <summary>
        /// Получить версию сервиса (можно использовать для проверки доступности сервиса).
        /// </summary>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Версия сервиса.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<ServerVersion> GetServerVersionAsync(CancellationToken cancellationToken = default(CancellationToken));
        
        /// <summary>
        /// Получить информацию об УПР.
        /// </summary>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Информация об УПР.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<Account> GetAccountAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
