/*
 * Generic paged list response that holds the items, a total count and a page size, and inherits
 * the error fields of ModelStateResponse.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Qualavo.Mobile.Api.Contract;

public class ApiCollection<T> : ModelStateResponse
{
    public virtual int TotalCount { get; set; }

    public virtual int PageSize { get; set; }

    public virtual List<T> Items { get; set; }
}
