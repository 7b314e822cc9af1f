/*
 * Contract for exporting one route template, returning its content as a string together with its
 * name.
 */
using Qualavo.GuardTours.Contract.ExportTourRouteTemplate;

namespace Qualavo.GuardTours.Contract;

public interface IGuardToursTemplateExportService
{
    #region Export Methods
    Task<ExportTourRouteTemplateResponse> ExportTourRouteTemplateAsync(ExportTourRouteTemplateRequest request);
    #endregion
}
