/*
 * Carries the authenticated caller's identity for a request: a customer id plus optional client,
 * session and customer UUID, and either a user token or a PIN token. Both nested token types are
 * plain settable data with no validation or behaviour of their own.
 */
using JetBrains.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace Qualavo.ApiGateway.Auth;

public class AuthenticationToken
{
    [UsedImplicitly]
    public class UserAuthenticationToken
    {
        public Guid Uuid { get; set; }

        [ExcludeFromCodeCoverage]
        public String? Username { get; set; }
    }

    [UsedImplicitly]
    public class PinAuthenticationToken
    {
        /// <summary>
        /// Defaults to an empty string rather than null, so reading it never yields null, and the
        /// Obsolete attribute makes any use raise a compiler warning.
        /// </summary>
        [Obsolete("Use EmployeePin and/or WorkOrderPin")]
        [ExcludeFromCodeCoverage]
        public string Pin { get; set; } = String.Empty;

        [ExcludeFromCodeCoverage]
        public String? WorkOrderPin { get; set; }

        [ExcludeFromCodeCoverage]
        public int? WorkOrderId { get; set; }

        [ExcludeFromCodeCoverage]
        public int? ScheduleId { get; set; }

        [ExcludeFromCodeCoverage]
        public String? EmployeePin { get; set; }

        [ExcludeFromCodeCoverage]
        public int? EmployeeId { get; set; }

        [ExcludeFromCodeCoverage]
        public Guid? EmployeeUuid { get; set; }

        [ExcludeFromCodeCoverage]
        public String? EmployeeName { get; set; }

        [ExcludeFromCodeCoverage]
        public int? EmployeeScheduleId { get; set; }
    }

    /// <summary>
    /// Not nullable, so an unset token reads as customer 0.
    /// </summary>
    public int CustomerId { get; set; }
    public int? ClientId { get; set; }
    public String? SessionUuid { get; set; }
    /// <summary>
    /// This class does not require User or Pin to be set; both, either or neither may be null.
    /// </summary>
    public UserAuthenticationToken? User { get; set; }
    public PinAuthenticationToken? Pin { get; set; }
    public Guid? CustomerUuid { get; set; }
}
