/*
 * Collects incident photos as in-memory file entries for subclasses to bind and submit. Camera
 * capture and gallery selection go through the camera service. Each photo is read fully into
 * bytes, tagged with a fresh GUID string as InternalId and appended to Files with a JPEG data URI
 * for display. LoadPhoto brings back stored photos by file name, and RemovePhoto drops an entry by
 * its InternalId.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Qualavo.Mobile.Shared.Wrappers.Interfaces;
using Serilog;

namespace Qualavo.Mobile.Shared.ViewModels;

public abstract class BaseIncidentFileViewModel : BaseConnectivityViewModel
{
   protected ICameraService _cameraService;
   protected ILogger _logger;
   public ObservableCollection<IncidentFileDto> Files
   {
      get => _files;
      set
      {
         // Replacing the collection notifies only when the reference changes; adding or removing
         // items is reported by the collection itself.
         if (Equals(_files, value)) return;
         _files = value;
         OnPropertyChanged(nameof(Files));
      }
   }
   private ObservableCollection<IncidentFileDto> _files = new ObservableCollection<IncidentFileDto>();

   public BaseIncidentFileViewModel(ICameraService cameraService, ApplicationStateService appStateService,
      IConnectivityService connectivityService, ILogger logger) : base(appStateService, connectivityService)
   {
      _cameraService = cameraService;
      _logger = logger;
   }

   public async Task<string?> TakePhoto()
   {
      var photo = await _cameraService.CapturePhotoAsync();
      if (photo != null)
      {
         var internalId = Guid.NewGuid().ToString();
         await AddPhotoToTaskFiles(photo, internalId);

         // The returned id is the handle callers pass to RemovePhoto; null means the service
         // returned no photo.
         return internalId;
      }

      return null;
   }

   public async Task<string?> SelectPhoto()
   {
      var photo = await _cameraService.SelectPhotoAsync();
      if (photo != null)
      {
         var internalId = Guid.NewGuid().ToString();
         await AddPhotoToTaskFiles(photo, internalId);

         return internalId;
      }

      return null;
   }

   public async Task LoadPhoto(string fileName)
   {
      // Check if it already exists
      if (Files.Any(i => i.Filename == fileName))
      {
         // A name already present is left as is, so repeated loads add no duplicates; photos from
         // TakePhoto and SelectPhoto are not checked this way.
         return;
      }

      try
      {
         var photoBytes = await _cameraService.GetPhotoFromStorageAsync(fileName);

         // An empty byte array adds nothing. Any exception is logged at debug level and swallowed,
         // so callers cannot tell a failed load from a skipped one.
         if (photoBytes.Length > 0)
         {
            var internalId = Guid.NewGuid().ToString();
            var incidentFileDto = new IncidentFileDto
            {
               Filename = fileName,
               InternalId = internalId,
               FileContent = photoBytes,
               ImageTagSrc = $"data:image/jpeg;base64,{Convert.ToBase64String(photoBytes)}"
            };

            Files.Add(incidentFileDto);
         }
      }
      catch (Exception ex)
      {
         _logger.Debug(ex, "Error loading photo from storage");
      }
   }

   public void RemovePhoto(string internalId)
   {
      var photoToRemove = Files.FirstOrDefault(i => i.InternalId == internalId);
      if (photoToRemove != null)
      {
         Files.Remove(photoToRemove);
      }
   }

   private async Task AddPhotoToTaskFiles(IFileResult fileResult, string internalId)
   {
      using (var stream = await fileResult.OpenReadAsync())
      using (var reader = new BinaryReader(stream))
      {
         // Reads the whole stream in one call, sized by its Length, so the stream must report a
         // length.
         var photoBytes = reader.ReadBytes((int)stream.Length);

         var incidentFileDto = new IncidentFileDto
         {
            Filename = fileResult.FileName,
            InternalId = internalId,
            FileContent = photoBytes,
            ImageTagSrc = $"data:image/jpeg;base64,{Convert.ToBase64String(photoBytes)}"
         };

         Files.Add(incidentFileDto);
      }
   }
}
