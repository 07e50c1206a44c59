using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Paged view of a collection, which can be sorted by properties that allow it.
    /// </summary>
    public interface IMessageList<T>
    {
        /// <summary>
        /// Вернуть количество доступных объектов.
        /// </summary>
        Task<long> GetCountAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Вернуть страницу с информацией о сообщениях.
        /// </summary>
        /// <param name="page">Порядковый номер страницы (начиная с 0).</param>
        /// <param name="pageSize">Sколько объектов на одну страницу (0 - использовать размер по умолчанию).</param>
        Task<IReadOnlyList<T>> GetPageAsync(int? page = null, int? pageSize = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Указать поле по которому будет производиться сортировка списка.
        /// Сортировка по возрастанию.
        /// </summary>
        /// <param name="propertySelector">Выражение для указания поля для сортировки.</param>
        /// <returns>Объект со списком отсортированных сообщений.</returns>
        IMessageList<T> OrderBy<TProperty>(Expression<Func<T, TProperty>> propertySelector);

        /// <summary>
        /// Указать поле по которому будет производиться сортировка списка.
        /// Сортировка по убыванию.
        /// </summary>
        /// <param name="propertySelector">Выражение для указания поля для сортировки.</param>
        /// <returns>Объект со списком отсортированных сообщений.</returns>
        IMessageList<T> OrderByDescending<TProperty>(Expression<Func<T, TProperty>> propertySelector);
    }
}
