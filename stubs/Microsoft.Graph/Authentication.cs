// Stand-in for the Microsoft.Graph 4.x package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    /// <summary>
    /// Puts the user's credentials on each request before it is sent.
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Adds the credentials (the Authorization header) to the request.
        /// </summary>
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    /// <summary>
    /// An authentication provider that is the app's own code: the delegate gets each request
    /// and sets its Authorization header.
    /// </summary>
    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> funcAuthenticate;

        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticateRequestAsyncDelegate)
        {
            funcAuthenticate = authenticateRequestAsyncDelegate;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            return funcAuthenticate(request);
        }
    }
}
