/*
 * Declares an immutable record that pairs a Guid identifier with a genre string.
 */
using System;

namespace Qualavo.Mobile.Shared;

public record Category(Guid Id, string Genre);
