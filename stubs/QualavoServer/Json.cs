// Stand-in for the Qualavo back end's JSON handling: the casing each of the app's readers expects.
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace QualavoServer;

public static class Json
{
    private static readonly DefaultContractResolver CamelCase = new() { NamingStrategy = new CamelCaseNamingStrategy() };

    /// <summary>Mobile API answers: camelCase, enums by name (Newtonsoft and System.Text.Json clients read them case-insensitively).</summary>
    public static readonly JsonSerializerSettings Camel = new() { ContractResolver = CamelCase, Converters = { new StringEnumConverter() } };

    /// <summary>camelCase with enums as numbers: the PIN auth payloads and the websocket events.</summary>
    public static readonly JsonSerializerSettings CamelNumbers = new() { ContractResolver = CamelCase };

    /// <summary>Guard tours API: the contract's own (PascalCase) names, as the Newtonsoft tour client writes them.</summary>
    public static readonly JsonSerializerSettings Pascal = new();

    public static IResult Result(object? value, JsonSerializerSettings settings, int statusCode = 200) =>
        Results.Content(JsonConvert.SerializeObject(value, settings), "application/json", statusCode: statusCode);

    public static async Task<T?> ReadAsync<T>(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
    }
}
