/*
 * Keeps a queue of image uploads and persists it to a JSON file, so pending work survives an app
 * restart. The queue is loaded and started in the constructor. StartUploadProcessAsync adds new
 * files, and connectivity changes either restart queued uploads or cancel those in flight. Each
 * upload reads the file from the cache directory and gets a presigned URL from the tour client if
 * it has none. It then PUTs the bytes and, on success, drops the task and rewrites the file.
 * _uploadCancellationTokens marks uploads in flight by filename so the same file is not sent twice
 * at once. The background task service shows how many uploads remain.
 */
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.GuardTours.Client;
using Qualavo.GuardTours.Contract.GetTourTaskImageUploadUrls;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using Microsoft.Maui.Storage;

namespace Qualavo.Mobile.Shared.Services;
public class FileUploadService : IFileUploadService, IDisposable
{
    private const string PendingUploadsFilename = "pending_image_uploads.json";
    private const string PendingUploadsTaskDescription = "Uploading Image(s)";
    private const string PendingUploadsTaskId = "pending_image_uploads";

    private readonly string _uploadTasksFilePath;
    private readonly ITourClient _tourClient;
    private readonly IConnectivityService _connectivityService;
    private readonly IBackgroundTaskService _backgroundTaskService;
    private readonly ILogger _logger;
    private readonly HttpClient _httpClient;
    private readonly string _cacheDirectory;
    /// <summary>
    /// Guarded by locking on the list itself wherever tasks are added, removed or serialized.
    /// Reassigned only in LoadPendingUploads, which runs in the constructor.
    /// </summary>
    private List<FileUploadTask> _pendingUploads = new();
    /// <summary>
    /// Holds every filename accepted by AddPendingUploads during this instance's life, so a
    /// repeated filename is ignored. It is not saved to or restored from the JSON file.
    /// </summary>
    private List<string> _processedFiles = new();
    /// <summary>
    /// Has an entry only while an upload for that filename is running. StartUploadTasks skips a
    /// filename whose entry exists and has not been cancelled.
    /// </summary>
    private IDictionary<string, CancellationTokenSource> _uploadCancellationTokens = new ConcurrentDictionary<string, CancellationTokenSource>();

    public IReadOnlyList<FileUploadTask> PendingUploads => _pendingUploads;
    public IReadOnlyList<string> ProcessedFiles => _processedFiles;

    public FileUploadService(
        ITourClient tourClient,
        IConnectivityService connectivityService,
        IBackgroundTaskService backgroundTaskService,
        ILogger<FileUploadService> logger,
        HttpClient httpClient = null,
        string cacheDirectory = null,
        string appDataDirectory = null)
    {
        _tourClient = tourClient;
        _connectivityService = connectivityService;
        _backgroundTaskService = backgroundTaskService;
        _logger = logger;
        _httpClient = httpClient ?? new HttpClient();
        _cacheDirectory = cacheDirectory ?? FileSystem.CacheDirectory;
        _uploadTasksFilePath = Path.Combine(appDataDirectory ?? FileSystem.AppDataDirectory, PendingUploadsFilename);

        _connectivityService.ConnectivityChanged += HandleConnectivityChanged;

        // Loads first so that StartUploadTasks sees the restored queue. The returned task is not
        // awaited, so the constructor returns before any upload finishes.
        LoadPendingUploads();
        StartUploadTasks(_pendingUploads);
    }

    private void HandleConnectivityChanged()
    {
        if (_connectivityService.IsConnected)
        {
            StartUploadTasks(_pendingUploads);
        }
        else
        {
            // Cancels every running upload. The cancelled tasks stay in _pendingUploads, and
            // because their token reports cancellation, a later reconnect can start them again.
            foreach (var uploadCancellationToken in _uploadCancellationTokens)
            {
                uploadCancellationToken.Value.Cancel();
            }
        }
    }

    /// <summary>
    /// Tasks are queued and saved even when offline; in that case they wait for
    /// HandleConnectivityChanged. When online, one batch request fetches URLs for all passed
    /// filenames, but only the newly queued tasks receive them.
    /// </summary>
    public async Task StartUploadProcessAsync(IEnumerable<string> filenames, Guid tourId, Guid checkpointId, Guid taskId)
    {
        var newUploadTasks = AddPendingUploads(filenames, tourId, checkpointId, taskId);

        if (_connectivityService.IsConnected)
        {
            var fileUploadUrls = await GetPresignedUrlsAsync(filenames, tourId, checkpointId, taskId);

            foreach (var uploadTask in newUploadTasks)
            {
                if (fileUploadUrls.TryGetValue(uploadTask.Filename, out string url))
                {
                    uploadTask.PresignedUrl = url;
                }
                else
                {
                    // A task without a URL still starts; StartUploadAsync will request its own
                    // URL.
                    _logger.LogWarning("Failed to get presigned URL for {filename}", uploadTask.Filename);
                }
            }

            SavePendingUploads();
            StartUploadTasks(newUploadTasks);
        }
    }

    private List<FileUploadTask> AddPendingUploads(IEnumerable<string> filenames, Guid tourId, Guid checkpointId, Guid taskId)
    {
        var result = new List<FileUploadTask>();

        foreach (var filename in filenames)
        {
            if (!_processedFiles.Any(name => name == filename))
            {
                var uploadTask = new FileUploadTask
                {
                    Filename = filename,
                    TourId = tourId,
                    CheckpointId = checkpointId,
                    TaskId = taskId,
                    TaskCreationDate = DateTime.UtcNow,
                };

                _processedFiles.Add(filename);
                lock (_pendingUploads)
                {
                    _pendingUploads.Add(uploadTask);
                }
                result.Add(uploadTask);
            }
        }

        // The count sent to the background task service is the whole queue, not just the files
        // added here.
        SavePendingUploads();

        if (_pendingUploads.Count > 0)
        {
            _backgroundTaskService?.AddOrUpdateTask(PendingUploadsTaskId, _pendingUploads.Count, PendingUploadsTaskDescription);
        }

        return result;
    }

    private async Task StartUploadTasks(IEnumerable<FileUploadTask> uploadTasks)
    {
        // ToList takes a snapshot because finishing uploads remove tasks from _pendingUploads
        // while this loop runs.
        foreach (var uploadTask in uploadTasks.ToList())
        {
            if (!_uploadCancellationTokens.TryGetValue(uploadTask.Filename, out var runningUpload) || runningUpload.IsCancellationRequested)
            {
                // Fire-and-forget: each upload runs on its own, and StartUploadAsync catches and
                // logs its own exceptions.
                _ = StartUploadAsync(uploadTask);
            }
        }
    }

    private async Task StartUploadAsync(FileUploadTask uploadTask, bool isRetry = false, byte[] fileData = null)
    {
        using var cancellationTokenSource = new CancellationTokenSource();
        // Registered before any await, so a concurrent StartUploadTasks sees this file as in
        // flight.
        _uploadCancellationTokens[uploadTask.Filename] = cancellationTokenSource;

        try
        {
            var filePath = GetFilePath(uploadTask.Filename);
            if (!File.Exists(filePath))
            {
                // A cached file that no longer exists can never be uploaded, so its task is
                // dropped instead of retried forever.
                RemovePendingUpload(uploadTask);
                return;
            }

            // A retry passes the bytes it already read, so the file is read only once per chain of
            // attempts.
            fileData ??= await LoadFileDataAsync(filePath);

            if (string.IsNullOrEmpty(uploadTask.PresignedUrl))
            {
                var presignedUrl = await GetPresignedUrlAsync(uploadTask);
                if (string.IsNullOrEmpty(presignedUrl))
                {
                    // Without a URL the task stays queued, to be tried again on the next start or
                    // reconnect.
                    return;
                }

                uploadTask.PresignedUrl = presignedUrl;

                SavePendingUploads();
            }

            var sw = Stopwatch.StartNew();

            HttpResponseMessage response;

            try
            {
                _logger.LogDebug("Starting upload for file {filename}", uploadTask.Filename);
                response = await SendUploadRequestAsync(uploadTask.PresignedUrl, fileData, cancellationTokenSource.Token);
            }
            finally
            {
                // Removed as soon as the request ends, so an auth retry inside
                // HandleUploadResponseAsync can register its own token under the same filename.
                _uploadCancellationTokens.Remove(uploadTask.Filename);
            }

            sw.Stop();
            _logger.LogDebug("{callback} took {ms}ms. File size: {fileSize} bytes. Filename: {filename}", "_httpClient.SendAsync", sw.ElapsedMilliseconds, fileData.Length, uploadTask.Filename);

            using (response)
            {
                if (await HandleUploadResponseAsync(uploadTask, response, isRetry, fileData))
                {
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error uploading image {filename}.", uploadTask.Filename);
        }
        finally
        {
            // Also covers early returns and exceptions before the send, so no stale entry blocks a
            // later start.
            _uploadCancellationTokens.Remove(uploadTask.Filename);
        }
    }

    private string GetFilePath(string filename)
    {
        return Path.Combine(_cacheDirectory, filename);
    }

    private async Task<byte[]> LoadFileDataAsync(string filePath)
    {
        return await File.ReadAllBytesAsync(filePath);
    }

    private async Task<string> GetPresignedUrlAsync(FileUploadTask uploadTask)
    {
        var filenames = new[] { uploadTask.Filename };

        var presignedUrls = await GetPresignedUrlsAsync(filenames, uploadTask.TourId, uploadTask.CheckpointId, uploadTask.TaskId);

        if (presignedUrls.TryGetValue(uploadTask.Filename, out var url))
        {
            return url;
        }

        _logger.LogWarning("Failed to get presigned URL for {filename}", uploadTask.Filename);
        return null;
    }

    private async Task<HttpResponseMessage> SendUploadRequestAsync(string presignedUrl, byte[] fileData, CancellationToken cancellationToken)
    {
        using var requestMessage = new HttpRequestMessage(HttpMethod.Put, presignedUrl)
        {
            Content = new ByteArrayContent(fileData)
        };

        requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

        // Logs only the text before the first '?', leaving the query string out of the log.
        _logger.LogDebug("Starting upload to URL {url}", presignedUrl.Split('?')[0]);
        return await _httpClient.SendAsync(requestMessage, cancellationToken);
    }

    /// <summary>
    /// Returns true when the upload succeeded or an auth retry was launched and awaited, whatever
    /// that retry's outcome. Returns false when the task was left queued or removed after a failed
    /// retry. The caller returns either way.
    /// </summary>
    private async Task<bool> HandleUploadResponseAsync(FileUploadTask uploadTask, HttpResponseMessage response, bool isRetry, byte[] fileData)
    {
        if (response.IsSuccessStatusCode)
        {
            RemovePendingUpload(uploadTask);
            return true;
        }

        // A 401 or 403 on a first attempt is treated as an expired or invalid URL: a new one is
        // fetched and saved, and the upload is retried exactly once with isRetry true.
        if ((response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden) && !isRetry)
        {
            var presignedUrl = await GetPresignedUrlAsync(uploadTask);
            if (string.IsNullOrEmpty(presignedUrl))
            {
                _logger.LogWarning("Failed to get new presigned URL for {filename}", uploadTask.Filename);
                return false;
            }

            uploadTask.PresignedUrl = presignedUrl;
            SavePendingUploads();
            await StartUploadAsync(uploadTask, isRetry: true, fileData);
            return true;
        }

        if (isRetry)
        {
            // Example: a task created four days ago whose retry gets 403 skips the branch above
            // and lands here, so it is removed. A task created one day ago is kept for later
            // attempts.
            if (DateTime.UtcNow - uploadTask.TaskCreationDate > TimeSpan.FromDays(3))
            {
                _logger.LogWarning("Failed to upload image {filename} after retry. Task is over 3 days old. Removing from pending uploads.", uploadTask.Filename);
                RemovePendingUpload(uploadTask);
            }
            else
            {
                _logger.LogWarning("Failed to upload image {filename} after retry.", uploadTask.Filename);
            }

            return false;
        }

        // Other first-attempt failures, such as a 500, leave the task queued without a retry.
        _logger.LogWarning("Failed to upload image {filename}. Http Status {statusCode}", uploadTask.Filename, response.StatusCode);
        return false;
    }

    private void RemovePendingUpload(FileUploadTask uploadTask)
    {
        lock (_pendingUploads)
        {
            _pendingUploads.Remove(uploadTask);
        }
        // Updates the remaining count after the removal, so it reflects the current queue.
        _backgroundTaskService.UpdateRemainingSteps(PendingUploadsTaskId, _pendingUploads.Count);
        SavePendingUploads();
    }

    private void LoadPendingUploads()
    {
        if (File.Exists(_uploadTasksFilePath))
        {
            try
            {
                var json = File.ReadAllText(_uploadTasksFilePath);
                // A file whose content deserializes to null yields an empty queue. A read or parse
                // error keeps the empty list set at construction.
                _pendingUploads = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FileUploadTask>>(json) ?? new();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error loading pending uploads.");
            }
        }

        if (_pendingUploads?.Count > 0)
        {
            _backgroundTaskService.AddOrUpdateTask(PendingUploadsTaskId, _pendingUploads.Count, PendingUploadsTaskDescription);
        }
    }

    private void SavePendingUploads()
    {
        string json;
        // Only serialization runs under the lock; the slower file write happens outside it. A
        // failed write is logged and leaves the in-memory queue as the only copy.
        lock (_pendingUploads)
        {
            json = Newtonsoft.Json.JsonConvert.SerializeObject(_pendingUploads);
        }

        try
        {
            File.WriteAllText(_uploadTasksFilePath, json);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error saving pending uploads.");
        }
    }

    /// <summary>
    /// One request covers all filenames. The result maps each filename to its URL and is empty on
    /// failure or when data is missing, so callers treat a missing key as failure.
    /// </summary>
    private async Task<IDictionary<string, string>> GetPresignedUrlsAsync(IEnumerable<string> filenames, Guid tourId, Guid checkpointId, Guid taskId)
    {
        var sw = Stopwatch.StartNew();
        var response = await _tourClient.GetTourTaskImageUploadUrlsAsync(new GetTourTaskImageUploadUrlsRequest
        {
            TourId = tourId,
            CheckpointId = checkpointId,
            TaskId = taskId,
            Filenames = filenames.ToList()
        });

        _logger.LogDebug("{callback} took {ms}ms.", "TourClient.GetTourTaskImageUploadUrlsAsync", sw.ElapsedMilliseconds);

        if (response.IsSuccessful)
        {
            return response.Data?.FileUploadUrls?.ToDictionary() ?? new Dictionary<string, string>();
        }

        _logger.LogWarning("Failed to get presigned urls for images. Status Code: {statusCode}, Message: {message}", response.StatusCode, response.Message);
        return new Dictionary<string, string>();
    }

    public void Dispose()
    {
        // Unsubscribing stops connectivity events from restarting or cancelling uploads on a
        // disposed instance.
        _connectivityService.ConnectivityChanged -= HandleConnectivityChanged;
    }
}
