/*
 * Starts uploading a set of named files tied to one tour, checkpoint and task, each given by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IFileUploadService
    {
        Task StartUploadProcessAsync(IEnumerable<string> filenames, Guid tourId, Guid checkpointId, Guid taskId);
    }
}
