// Stand-in for the Microsoft.Graph 4.x package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    #region User and drive
    /// <summary>
    /// Requests about a user: /me.
    /// </summary>
    public class UserRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;

        internal UserRequestBuilder(GraphServiceClient graphClient, string sUrl)
        {
            client = graphClient;
            sRequestUrl = sUrl;
        }

        /// <summary>
        /// The user's OneDrive.
        /// </summary>
        public DriveRequestBuilder Drive => new DriveRequestBuilder(client, sRequestUrl + "/drive");
    }

    /// <summary>
    /// Requests about a drive: its root and its items by ID.
    /// </summary>
    public class DriveRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;

        internal DriveRequestBuilder(GraphServiceClient graphClient, string sUrl)
        {
            client = graphClient;
            sRequestUrl = sUrl;
        }

        /// <summary>
        /// The drive's root folder.
        /// </summary>
        public DriveItemRequestBuilder Root => new DriveItemRequestBuilder(client, sRequestUrl + "/root", "");

        /// <summary>
        /// The drive's items, by ID: Items[sId].
        /// </summary>
        public DriveItemsCollectionRequestBuilder Items => new DriveItemsCollectionRequestBuilder(client, sRequestUrl + "/items");
    }

    /// <summary>
    /// The drive's items, reached by ID.
    /// </summary>
    public class DriveItemsCollectionRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;

        internal DriveItemsCollectionRequestBuilder(GraphServiceClient graphClient, string sUrl)
        {
            client = graphClient;
            sRequestUrl = sUrl;
        }

        /// <summary>
        /// The item with that ID.
        /// </summary>
        public DriveItemRequestBuilder this[string sId] =>
            new DriveItemRequestBuilder(client, sRequestUrl + "/" + Uri.EscapeDataString(sId), sId == DriveItemRequestBuilder.sRootId ? "" : sId);
    }
    #endregion

    #region Item
    /// <summary>
    /// Requests about one item: itself, an item below it by path, its children, its content.
    /// </summary>
    public class DriveItemRequestBuilder
    {
        internal const string sRootId = "root";

        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;

        internal DriveItemRequestBuilder(GraphServiceClient graphClient, string sUrl, string sPath)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
        }

        /// <summary>
        /// The item at sPath below this one ("a/b.txt").
        /// </summary>
        public DriveItemRequestBuilder ItemWithPath(string sPath)
        {
            string sTrimmed = sPath.Trim('/');
            string sEscaped = string.Join("/", sTrimmed.Split('/').Select(Uri.EscapeDataString));
            return new DriveItemRequestBuilder(client, sRequestUrl + ":/" + sEscaped + ":", sItemPath.Length == 0 ? sTrimmed : sItemPath + "/" + sTrimmed);
        }

        /// <summary>
        /// The items in this folder.
        /// </summary>
        public DriveItemChildrenCollectionRequestBuilder Children => new DriveItemChildrenCollectionRequestBuilder(client, sRequestUrl + "/children", sItemPath);

        /// <summary>
        /// This file's content.
        /// </summary>
        public DriveItemContentRequestBuilder Content => new DriveItemContentRequestBuilder(client, sRequestUrl + "/content", sItemPath);

        /// <summary>
        /// The request for the item itself.
        /// </summary>
        public DriveItemRequest Request()
        {
            return new DriveItemRequest(client, sRequestUrl, sItemPath);
        }

        #region Local items
        /// <summary>
        /// Full local path of an item path ("" is the drive's folder).
        /// </summary>
        internal static string LocalPath(string sDriveFolder, string sPath)
        {
            return sPath.Length == 0 ? sDriveFolder : Path.Combine(sDriveFolder, sPath.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The item at a local path; throws FileNotFoundException (itemNotFound) when there is
        /// nothing there.
        /// </summary>
        internal static DriveItem Item(string sDriveFolder, string sPath)
        {
            string sLocalPath = LocalPath(sDriveFolder, sPath);
            bool bFolder = Directory.Exists(sLocalPath);
            if (!bFolder && !System.IO.File.Exists(sLocalPath))
            {
                throw new FileNotFoundException("itemNotFound: The resource could not be found.", sPath);
            }
            return new DriveItem
            {
                Id = sPath.Length == 0 ? sRootId : sPath,
                Name = sPath.Length == 0 ? sRootId : sPath.Split('/').Last(),
                Folder = bFolder ? new Folder() : null
            };
        }
        #endregion
    }

    /// <summary>
    /// Gets one item.
    /// </summary>
    public class DriveItemRequest
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;

        internal DriveItemRequest(GraphServiceClient graphClient, string sUrl, string sPath)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
        }

        /// <summary>
        /// The item; throws when there is none.
        /// </summary>
        public async Task<DriveItem> GetAsync()
        {
            string sDriveFolder = await client.AuthorizeAsync(HttpMethod.Get, sRequestUrl);
            return DriveItemRequestBuilder.Item(sDriveFolder, sItemPath);
        }
    }
    #endregion

    #region Children
    /// <summary>
    /// The items in a folder.
    /// </summary>
    public class DriveItemChildrenCollectionRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;

        internal DriveItemChildrenCollectionRequestBuilder(GraphServiceClient graphClient, string sUrl, string sPath)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
        }

        public DriveItemChildrenCollectionRequest Request()
        {
            return new DriveItemChildrenCollectionRequest(client, sRequestUrl, sItemPath);
        }
    }

    /// <summary>
    /// Lists a folder's items, or adds one.
    /// </summary>
    public class DriveItemChildrenCollectionRequest
    {
        /// <summary>
        /// Most items in one page of a listing (OneDrive's default page).
        /// </summary>
        private const int iPageSize = 200;

        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;
        private readonly int iSkip;

        internal DriveItemChildrenCollectionRequest(GraphServiceClient graphClient, string sUrl, string sPath, int iSkipItems = 0)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
            iSkip = iSkipItems;
        }

        /// <summary>
        /// A page of the folder's items (folders and files), by name, its NextPageRequest set
        /// while more follow; throws when there is no such folder.
        /// </summary>
        public async Task<DriveItemChildrenCollectionPage> GetAsync()
        {
            string sDriveFolder = await client.AuthorizeAsync(HttpMethod.Get, sRequestUrl);
            string sFolder = DriveItemRequestBuilder.LocalPath(sDriveFolder, sItemPath);
            string[] arrNames = Directory.GetFileSystemEntries(sFolder).Select(Path.GetFileName).OrderBy(sName => sName, StringComparer.OrdinalIgnoreCase).ToArray();
            DriveItemChildrenCollectionPage page = new DriveItemChildrenCollectionPage();
            page.AddRange(arrNames.Skip(iSkip).Take(iPageSize)
                .Select(sName => DriveItemRequestBuilder.Item(sDriveFolder, sItemPath.Length == 0 ? sName : sItemPath + "/" + sName)));
            if (iSkip + iPageSize < arrNames.Length)
            {
                page.NextPageRequest = new DriveItemChildrenCollectionRequest(client, sRequestUrl, sItemPath, iSkip + iPageSize);
            }
            return page;
        }

        /// <summary>
        /// Adds an item named driveItem.Name to the folder: a folder when driveItem.Folder is
        /// set (the folder already there when one has that name), else an empty file.
        /// </summary>
        public async Task<DriveItem> AddAsync(DriveItem driveItem)
        {
            string sDriveFolder = await client.AuthorizeAsync(HttpMethod.Post, sRequestUrl);
            string sPath = sItemPath.Length == 0 ? driveItem.Name : sItemPath + "/" + driveItem.Name;
            string sLocalPath = DriveItemRequestBuilder.LocalPath(sDriveFolder, sPath);
            if (!Directory.Exists(DriveItemRequestBuilder.LocalPath(sDriveFolder, sItemPath)))
            {
                throw new DirectoryNotFoundException("itemNotFound: The resource could not be found.");
            }
            if (driveItem.Folder != null)
            {
                Directory.CreateDirectory(sLocalPath);
            }
            else
            {
                System.IO.File.WriteAllBytes(sLocalPath, new byte[0]);
            }
            return DriveItemRequestBuilder.Item(sDriveFolder, sPath);
        }
    }

    /// <summary>
    /// One page of a folder's items.
    /// </summary>
    public class DriveItemChildrenCollectionPage : List<DriveItem>
    {
        /// <summary>
        /// The request for the next page; null on the last.
        /// </summary>
        public DriveItemChildrenCollectionRequest NextPageRequest { get; internal set; }
    }
    #endregion

    #region Content
    /// <summary>
    /// A file's content.
    /// </summary>
    public class DriveItemContentRequestBuilder
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;

        internal DriveItemContentRequestBuilder(GraphServiceClient graphClient, string sUrl, string sPath)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
        }

        public DriveItemContentRequest Request()
        {
            return new DriveItemContentRequest(client, sRequestUrl, sItemPath);
        }
    }

    /// <summary>
    /// Downloads or uploads a file's content.
    /// </summary>
    public class DriveItemContentRequest
    {
        private readonly GraphServiceClient client;
        private readonly string sRequestUrl;
        private readonly string sItemPath;

        internal DriveItemContentRequest(GraphServiceClient graphClient, string sUrl, string sPath)
        {
            client = graphClient;
            sRequestUrl = sUrl;
            sItemPath = sPath;
        }

        /// <summary>
        /// The file's content, from its start; throws when there is no such file.
        /// </summary>
        public async Task<Stream> GetAsync()
        {
            string sDriveFolder = await client.AuthorizeAsync(HttpMethod.Get, sRequestUrl);
            return new MemoryStream(System.IO.File.ReadAllBytes(DriveItemRequestBuilder.LocalPath(sDriveFolder, sItemPath)));
        }

        /// <summary>
        /// Writes what is left of the stream as the file, replacing one already there and
        /// making the folders on its path; gives the file's item.
        /// </summary>
        public async Task<T> PutAsync<T>(Stream content) where T : DriveItem
        {
            string sDriveFolder = await client.AuthorizeAsync(HttpMethod.Put, sRequestUrl);
            string sLocalPath = DriveItemRequestBuilder.LocalPath(sDriveFolder, sItemPath);
            Directory.CreateDirectory(Path.GetDirectoryName(sLocalPath));
            using (FileStream fileStream = new FileStream(sLocalPath, FileMode.Create, FileAccess.Write))
            {
                await content.CopyToAsync(fileStream);
            }
            return (T)DriveItemRequestBuilder.Item(sDriveFolder, sItemPath);
        }
    }
    #endregion
}
