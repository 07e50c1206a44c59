/*
 * An immutable, sortable paged view of a collection endpoint. Each OrderBy call returns a new list
 * with one sort key, taken from a SortBy attribute on a property of T. GetPageAsync sends the
 * page, the size and the sort as query parameters, while GetCountAsync reads only TotalCount.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class MessageList<T> : IMessageList<T>
    {
        private readonly HttpClientWrapper _http;
        private readonly string _url;
        private readonly string _sortByExpression;
        private readonly SortDirection _sortDirection;

        internal MessageList(HttpClientWrapper http, string url, string sortByExpression = null, SortDirection sortDirection = SortDirection.Asc)
        {
            _http = http;
            _url = url;
            _sortByExpression = sortByExpression;
            _sortDirection = sortDirection;
        }

        public async Task<long> GetCountAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Requests page 0 with pageSize 0 and no sort parameters; only TotalCount of the
            // returned page is used.
            var request = Request
                .Create(_url)
                .With("page", 0)
                .With("pageSize", 0);
            var response = await _http.GetAsync<ListPage<T>>(request, cancellationToken);
            return response.TotalCount;
        }

        public async Task<IReadOnlyList<T>> GetPageAsync(int? page = null, int? pageSize = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null page, pageSize or sort key is left out of the query, but sortdir is always
            // sent, as Asc or Desc.
            var request = Request
                .Create(_url)
                .With("page", page)
                .With("pageSize", pageSize)
                .With("sortby", _sortByExpression)
                .With("sortdir", _sortDirection);
            var response = await _http.GetAsync<ListPage<T>>(request, cancellationToken);
            return response.Messages;
        }

        public IMessageList<T> OrderBy<TProperty>(Expression<Func<T, TProperty>> propertySelector)
        {
            // The new instance leaves this list unchanged. Chaining OrderBy calls replaces the key
            // instead of adding a second one.
            return new MessageList<T>(_http, _url, GetSortByExpression(propertySelector), SortDirection.Asc);
        }

        public IMessageList<T> OrderByDescending<TProperty>(Expression<Func<T, TProperty>> propertySelector)
        {
            return new MessageList<T>(_http, _url, GetSortByExpression(propertySelector), SortDirection.Desc);
        }

        private static string GetSortByExpression<TProperty>(Expression<Func<T, TProperty>> propertySelector)
        {
            // Only a direct member access such as x => x.Id passes. A cast such as x =>
            // (object)x.Id wraps the body in a Convert node and is rejected.
            var member = propertySelector.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Malformed property selector");
            }

            var prop = member.Member as PropertyInfo;
            // The property must be declared on T itself. A property inherited from a base type
            // fails here, and so does one reached through another object, as in x.A.B, unless it
            // is declared on T.
            if (prop == null || prop.DeclaringType != typeof(T))
            {
                throw new ArgumentException("Property selector doesn't point to a valid property");
            }
            
            var attr = prop.GetCustomAttribute<SortByAttribute>();
            if (attr == null)
            {
                throw new ArgumentException($"Property {prop.Name} doesn't allow sorting");
            }
            
            return attr.Expression;
        }
    }
}
