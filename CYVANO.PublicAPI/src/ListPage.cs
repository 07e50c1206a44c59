/*
 * One page of a paged listing of T: the total count across all pages, the page number and size,
 * the items in Messages, and nextPageUrl for the following page.
 */
using System.Runtime.Serialization;
using System.Diagnostics;


namespace CYVANO.PublicAPI
{
  [DebuggerDisplay("LIST_PAGE {Messages.Length}")]
  [DataContract(Namespace = "", Name = "listPage")]
  internal sealed class ListPage<T>
  {
    [DataMember(Name = "totalCount")]
    public long TotalCount { get; set; }

    [DataMember(Name = "page")]
    public int Page { get; set; }

    [DataMember(Name = "pageSize")]
    public int PageSize { get; set; }

    [DataMember(Name = "messages")]
    public T[] Messages { get; set; }

    [DataMember(Name = "nextPageUrl")]
    public string NextPageUrl { get; set; }
  }
}
