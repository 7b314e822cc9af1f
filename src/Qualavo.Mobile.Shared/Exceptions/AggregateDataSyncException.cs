/*
 * Groups several data sync failures into one aggregate exception while keeping their specific
 * type.
 */
namespace Qualavo.Mobile.Shared.Exceptions
{
  public class AggregateDataSyncException : AggregateException
  {
    /// <summary>
    /// Builds a new list on each read; the cast holds because the constructor only accepts
    /// DataSyncException items.
    /// </summary>
    public List<DataSyncException> DataSyncExceptions => InnerExceptions.Cast<DataSyncException>().ToList();

    public AggregateDataSyncException(List<DataSyncException> dataSyncExceptions) : base(dataSyncExceptions)
    {
    }
  }
}
