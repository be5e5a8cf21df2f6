/*
 * Exposes the six online error messages as static string properties. Each is looked up by its own
 * name through a ResourceManager created on first use from the XCmnRes resources in this assembly.
 * Lookups follow the current UI culture, falling back to the neutral resources.
 */
namespace Zenvodor.Common.Common.Res
{
    /// <summary>
    ///   Strongly typed resource class for the common online texts (XCmnRes.resx).
    /// </summary>
    public class XCmnRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal XCmnRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created lazily without locking. Two first calls at the same time may each build
                // a manager, and the last one assigned is kept.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the namespace and name of the embedded .resx, or
                    // every lookup throws MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("Zenvodor.Common.Common.Res.XCmnRes", typeof(XCmnRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static string onlineCommunicationError
        {
            get { return ResourceManager.GetString("onlineCommunicationError"); }
        }

        public static string onlineDataError
        {
            get { return ResourceManager.GetString("onlineDataError"); }
        }

        public static string onlineEmptyResultError
        {
            get { return ResourceManager.GetString("onlineEmptyResultError"); }
        }

        public static string onlineParamsError
        {
            get { return ResourceManager.GetString("onlineParamsError"); }
        }

        public static string onlineServerError
        {
            get { return ResourceManager.GetString("onlineServerError"); }
        }

        public static string onlineUnexpectedError
        {
            get { return ResourceManager.GetString("onlineUnexpectedError"); }
        }
    }
}
