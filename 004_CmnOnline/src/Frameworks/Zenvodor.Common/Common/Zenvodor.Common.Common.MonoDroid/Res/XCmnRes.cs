namespace Zenvodor.Common.Common.Res
{
    /// <summary>
    ///   Strongly typed resource class for the common online texts (XCmnRes.resx).
    /// </summary>
    public class XCmnRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal XCmnRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Zenvodor.Common.Common.Res.XCmnRes", typeof(XCmnRes).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string onlineCommunicationError
        {
            get { return ResourceManager.GetString("onlineCommunicationError", resourceCulture); }
        }

        public static string onlineDataError
        {
            get { return ResourceManager.GetString("onlineDataError", resourceCulture); }
        }

        public static string onlineEmptyResultError
        {
            get { return ResourceManager.GetString("onlineEmptyResultError", resourceCulture); }
        }

        public static string onlineParamsError
        {
            get { return ResourceManager.GetString("onlineParamsError", resourceCulture); }
        }

        public static string onlineServerError
        {
            get { return ResourceManager.GetString("onlineServerError", resourceCulture); }
        }

        public static string onlineUnexpectedError
        {
            get { return ResourceManager.GetString("onlineUnexpectedError", resourceCulture); }
        }
    }
}
