// Stand-in for the Google.Apis.Drive.v3 package (not served here): only the members DorviRen calls, over a folder of this machine.
using Google.Apis.Drive.v3.Data;

namespace Google.Apis.Drive.v3
{
    /// <summary>
    /// The "about" requests: the signed-in user and their drive.
    /// </summary>
    public class AboutResource
    {
        private readonly DriveService service;

        internal AboutResource(DriveService driveService)
        {
            service = driveService;
        }

        /// <summary>
        /// A request for the user and their drive.
        /// </summary>
        public virtual GetRequest Get()
        {
            return new GetRequest(service);
        }

        /// <summary>
        /// Asks for the user and their drive; it fails when the sign-in does not hold.
        /// </summary>
        public class GetRequest
        {
            private readonly DriveService service;

            internal GetRequest(DriveService driveService)
            {
                service = driveService;
            }

            /// <summary>
            /// The fields wanted (the answer holds what there is).
            /// </summary>
            public virtual string Fields { get; set; }

            public About Execute()
            {
                service.Authorize();
                return new About();
            }
        }
    }
}
