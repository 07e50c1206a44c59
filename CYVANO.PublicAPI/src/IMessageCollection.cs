using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    public interface IMessageCollection<T>
    {
        /// <summary>
        /// Change feed by revision, for following updates.
        /// </summary>
        IMessageStream<T> Stream { get; }

        /// <summary>
        /// Paged and sortable view of the collection.
        /// </summary>
        IMessageList<T> List { get; }

        /// <summary>
        /// Получить информацию об одном объекте.
        /// </summary>
        /// <param name="id">Идентификатор сообщения.</param>
        /// <param name="sinceRevision">Если указано, то вернуть только если свойства объекта модифицировались с момента указанной ревизии.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Объект с информацией.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        /// <exception cref="NotModifiedException">Данные объекта в системе не изменялись с момента указанной ревизии.</exception>
        Task<T> GetMessageAsync(string id, long? sinceRevision = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Получить XML исходного сообщения.
        /// </summary>
        /// <param name="id">Идентификатор сообщения.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Объект с информацией.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<FileContent> GetMessageXmlAsync(string id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Получить печатную форму (XHTML визуализация) исходного сообщения.
        /// </summary>
        /// <param name="id">Идентификатор сообщения.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Объект с информацией.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<FileContent> GetMessagePrintFormAsync(string id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Получить вложенный файл (если он есть) в исходное сообщение.
        /// </summary>
        /// <param name="id">Идентификатор сообщения.</param>
        /// <param name="cancellationToken">Обработчик отмены.</param>
        /// <returns>Объект с информацией.</returns>
        /// <exception cref="RestApiException">Произошла ошибка.</exception>
        Task<FileContent> GetMessageAttachmentAsync(string id, CancellationToken cancellationToken = default(CancellationToken));
    }
}
