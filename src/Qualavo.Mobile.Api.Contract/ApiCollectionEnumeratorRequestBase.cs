/*
 * Base class for paged requests; derived requests inherit its Skip and Take offsets.
 */
using System.ComponentModel.DataAnnotations;

namespace Qualavo.Mobile.Api.Contract;

public abstract class ApiCollectionEnumeratorRequestBase
{
    public virtual int Skip { get; set; }

    public virtual int Take { get; set; }
}
