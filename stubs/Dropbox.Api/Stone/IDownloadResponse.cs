// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System.Threading.Tasks;

namespace Dropbox.Api.Stone
{
    /// <summary>
    /// A finished download: the metadata of what was downloaded, and its content.
    /// </summary>
    public interface IDownloadResponse<TResponse>
    {
        /// <summary>
        /// The downloaded file's bytes.
        /// </summary>
        Task<byte[]> GetContentAsByteArrayAsync();
    }
}
