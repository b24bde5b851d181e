// Stand-in for the Google.Apis.Drive.v3 package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Download;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Upload;
using File = Google.Apis.Drive.v3.Data.File;

namespace Google.Apis.Drive.v3
{
    /// <summary>
    /// The "files" requests: list, get, download and create files and folders.
    /// </summary>
    public class FilesResource
    {
        #region Fields
        private readonly DriveService service;
        #endregion

        #region Constructor
        internal FilesResource(DriveService driveService)
        {
            service = driveService;
        }
        #endregion

        #region Requests
        /// <summary>
        /// Lists the drive's items (set Q to pick them, PageSize to limit them).
        /// </summary>
        public virtual ListRequest List()
        {
            return new ListRequest(service);
        }

        /// <summary>
        /// Gets an item's metadata, or its content with DownloadAsync.
        /// </summary>
        public virtual GetRequest Get(string sFileId)
        {
            return new GetRequest(service, sFileId);
        }

        /// <summary>
        /// Creates an item from its metadata alone: a folder, or an empty file.
        /// </summary>
        public virtual CreateRequest Create(File body)
        {
            return new CreateRequest(service, body);
        }

        /// <summary>
        /// Creates a file with the stream's content (sent by UploadAsync). The drive's folder
        /// keeps no MIME types, so sContentType is not kept.
        /// </summary>
        public virtual CreateMediaUpload Create(File body, Stream stream, string sContentType)
        {
            return new CreateMediaUpload(service, body, stream, sContentType);
        }
        #endregion

        #region ListRequest
        /// <summary>
        /// Lists the drive's items that Q takes, a page of at most PageSize (100 when not set)
        /// from where PageToken says (the start when not set).
        /// </summary>
        public class ListRequest
        {
            private readonly DriveService service;

            internal ListRequest(DriveService driveService)
            {
                service = driveService;
            }

            /// <summary>
            /// Most items to return.
            /// </summary>
            public virtual int? PageSize { get; set; }

            /// <summary>
            /// The NextPageToken of the page before, for the page after it.
            /// </summary>
            public virtual string PageToken { get; set; }

            /// <summary>
            /// The search query, e.g. "name = 'x' and trashed = false" or "'ID' in parents".
            /// </summary>
            public virtual string Q { get; set; }

            /// <summary>
            /// The fields wanted (the answer holds what there is).
            /// </summary>
            public virtual string Fields { get; set; }

            public FileList Execute()
            {
                IList<File> listFound = service.Authorize().Search(Q);
                int iStart = string.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
                int iNext = Math.Min(listFound.Count, iStart + (PageSize ?? 100));
                return new FileList
                {
                    Files = listFound.Skip(iStart).Take(iNext - iStart).ToList(),
                    NextPageToken = iNext < listFound.Count ? iNext.ToString() : null
                };
            }

            public Task<FileList> ExecuteAsync()
            {
                return Task.Run(() => Execute());
            }
        }
        #endregion

        #region GetRequest
        /// <summary>
        /// One item by its ID.
        /// </summary>
        public class GetRequest
        {
            private readonly DriveService service;
            private readonly string sFileId;

            internal GetRequest(DriveService driveService, string sId)
            {
                service = driveService;
                sFileId = sId;
            }

            /// <summary>
            /// The item's metadata; a not-found GoogleApiException when there is none.
            /// </summary>
            public Task<File> ExecuteAsync()
            {
                return Task.Run(() =>
                {
                    DriveFolder driveFolder = service.Authorize();
                    return driveFolder.Item(driveFolder.LocalPath(sFileId));
                });
            }

            /// <summary>
            /// Copies the file's content into the stream. Like a download it does not throw:
            /// the progress tells Completed, or Failed with the exception.
            /// </summary>
            public async Task<IDownloadProgress> DownloadAsync(Stream stream)
            {
                long lBytes = 0;
                try
                {
                    DriveFolder driveFolder = service.Authorize();
                    using (FileStream fileStream = System.IO.File.OpenRead(driveFolder.LocalPath(sFileId)))
                    {
                        await fileStream.CopyToAsync(stream);
                        lBytes = fileStream.Length;
                    }
                    return new Progress(DownloadStatus.Completed, UploadStatus.NotStarted, lBytes, null);
                }
                catch (Exception e)
                {
                    return new Progress(DownloadStatus.Failed, UploadStatus.NotStarted, lBytes, e);
                }
            }
        }
        #endregion

        #region CreateRequest
        /// <summary>
        /// Creates an item from its metadata: a folder when MimeType is the folder type, else
        /// an empty file.
        /// </summary>
        public class CreateRequest
        {
            private readonly DriveService service;
            private readonly File fileBody;

            internal CreateRequest(DriveService driveService, File body)
            {
                service = driveService;
                fileBody = body;
            }

            /// <summary>
            /// The fields wanted (the answer holds what there is).
            /// </summary>
            public virtual string Fields { get; set; }

            public File Execute()
            {
                DriveFolder driveFolder = service.Authorize();
                string sPath = driveFolder.NewItemPath(fileBody);
                if (fileBody.MimeType == DriveFolder.sFolderMimeType)
                {
                    Directory.CreateDirectory(sPath);
                }
                else
                {
                    System.IO.File.WriteAllBytes(sPath, new byte[0]);
                }
                return driveFolder.Item(sPath);
            }
        }
        #endregion

        #region CreateMediaUpload
        /// <summary>
        /// Creates a file with the stream's content.
        /// </summary>
        public class CreateMediaUpload
        {
            private readonly DriveService service;
            private readonly File fileBody;
            private readonly Stream streamContent;

            internal CreateMediaUpload(DriveService driveService, File body, Stream stream, string sContentType)
            {
                service = driveService;
                fileBody = body;
                streamContent = stream;
            }

            /// <summary>
            /// The file created, once UploadAsync has completed (null until then or on failure).
            /// </summary>
            public File ResponseBody { get; private set; }

            /// <summary>
            /// Writes what is left of the stream as the file. Like an upload it does not throw:
            /// the progress tells Completed, or Failed with the exception.
            /// </summary>
            public async Task<IUploadProgress> UploadAsync()
            {
                long lBytes = 0;
                try
                {
                    DriveFolder driveFolder = service.Authorize();
                    string sPath = driveFolder.NewItemPath(fileBody);
                    using (FileStream fileStream = new FileStream(sPath, FileMode.Create, FileAccess.Write))
                    {
                        await streamContent.CopyToAsync(fileStream);
                        lBytes = fileStream.Length;
                    }
                    ResponseBody = driveFolder.Item(sPath);
                    return new Progress(DownloadStatus.NotStarted, UploadStatus.Completed, lBytes, null);
                }
                catch (Exception e)
                {
                    return new Progress(DownloadStatus.NotStarted, UploadStatus.Failed, lBytes, e);
                }
            }
        }
        #endregion

        #region Progress
        /// <summary>
        /// How a download or an upload ended.
        /// </summary>
        private class Progress : IDownloadProgress, IUploadProgress
        {
            private readonly DownloadStatus enumDownloadStatus;
            private readonly UploadStatus enumUploadStatus;

            public Progress(DownloadStatus enumDownload, UploadStatus enumUpload, long lBytes, Exception exception)
            {
                enumDownloadStatus = enumDownload;
                enumUploadStatus = enumUpload;
                BytesDownloaded = lBytes;
                BytesSent = lBytes;
                Exception = exception;
            }

            DownloadStatus IDownloadProgress.Status => enumDownloadStatus;

            UploadStatus IUploadProgress.Status => enumUploadStatus;

            public long BytesDownloaded { get; }

            public long BytesSent { get; }

            public Exception Exception { get; }
        }
        #endregion
    }
}
