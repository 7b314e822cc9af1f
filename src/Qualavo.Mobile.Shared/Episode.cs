/*
 * Immutable record holding one episode's identity, text, publication time, duration and URL.
 */
namespace Qualavo.Mobile.Shared;

public record Episode(
    Guid Id,
    string Title,
    string Description,
    String Explicit,
    DateTime Published,
    TimeSpan? Duration,
    string? Url
);
