/*
 * Base response that gives derived types field-keyed error lists and a message.
 */
namespace Qualavo.Mobile.Api.Contract;

public class ModelStateResponse
{
    public Dictionary<string, List<string>> Errors { get; set; }

    public string Message { get; set; }
}
