/*
 * Sends a byte array to a given URL as a single HTTP PUT with content type
 * application/octet-stream. It uses one HttpClient that it creates and releases in Dispose.
 */
using System.Net.Http.Headers;

namespace Qualavo.Mobile.Api.Client.Helpers;

public interface IS3FileUploader
{
    Task UploadObjectAsync(string url, byte[] fileData);
}

public class S3FileUploader : IS3FileUploader, IDisposable
{
    private readonly HttpClient _httpClient;

    public S3FileUploader()
    {
        _httpClient = new HttpClient();
    }

    public async Task UploadObjectAsync(string url, byte[] fileData)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Put,url);
        requestMessage.Content = new ByteArrayContent(fileData);
        requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

        var response = await _httpClient.SendAsync(requestMessage);

        // Only the status code is checked. Any non-success status becomes a generic Exception, and
        // the response body is never read.
        if (!response.IsSuccessStatusCode)
        {
            throw new Exception("S3 URL upload failed.");           
        }
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
