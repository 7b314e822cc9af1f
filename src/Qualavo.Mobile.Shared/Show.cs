/*
 * Immutable record describing one show, with optional category and episode collections and a
 * featured flag.
 */
namespace Qualavo.Mobile.Shared;

public record Show
(
    Guid Id,
    string? Title,
    string? Author,
    string Description,
    string Image,
    DateTime Updated,
    string? Link,
    string? Email,
    string? Language,
    IEnumerable<Category>? Categories,
    IEnumerable<Episode>? Episodes,
    bool IsFeatured
);
