/*
 * Worker classification codes with explicit values 0 to 2, so W2 is the default.
 */
namespace Qualavo.Events.Employee;

public enum EmployeeClassificationType
{
    W2 = 0,
    TenNinetyNine = 1,
    SubcontractorTenNinetyNine = 2
}
