using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Коллекция контрагентов.
    /// </summary>
    public interface IPartyCollection
    {
        /// <summary>
        /// Получить информацию об УПР.
        /// </summary>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Информация об УПР.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<Party> GetOwnPartyAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Получить список известных сервису контрагентов.
        /// </summary>
        /// <param name="includePartyIdentifiers">Возвращать также данные о коде идентификации контрагента.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Список известных сервису контрагентов.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<IReadOnlyList<Party>> GetPartiesAsync(bool includePartyIdentifiers = false, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Получить информацию о контрагенте по его внутреннему идентификатору.
        /// </summary>
        /// <param name="id">Внутренний идентификатор контрагента.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Информация об УПР.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<Party> GetPartyAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Использовать внешний идентификатор контрагента для поиска его внутреннего идентификатора.
        /// </summary>
        /// <param name="identifier">Код идентификации.</param>
        /// <param name="identifierType">Код типа кода идентификации контрагента.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Информация об УПР.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<Party> FindPartyAsync(string identifier, string identifierType = PartyIdentifierTypes.REP, CancellationToken cancellationToken = default(CancellationToken));
    }
}
