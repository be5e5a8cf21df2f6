/*
 * Reads device and app identity through the activity held in AndroidContext.ctx, so that field
 * must be set before any property is read. DeviceId builds a DeviceUDIDFactory on each read; after
 * the first construction, the factory returns the cached shared UUID.
 */
namespace Zenvodor.Common.Services.Game
{
    public class DeviceProperties
    {
        public static string DeviceId
        {
            get { 
                var dudid = new DeviceUDIDFactory(AndroidContext.ctx).GetDeviceUuid();
                // The raw Android ID setting is used only when the factory holds no UUID.
                var uid = dudid != null 
                    ? dudid.ToString() 
                    : Android.Provider.Settings.Secure.GetString(AndroidContext.ctx.ContentResolver, Android.Provider.Settings.Secure.AndroidId);

                return uid;
            }
        }


        public static string OsVersion
        {
            // Prefixes the OS release string, so release "4.4" gives "AND4.4".
            get { return string.Format("AND{0}", Android.OS.Build.VERSION.Release); }
        }

        public static string ApplicationVersionNumber
        {
            get
            {
                var pm = AndroidContext.ctx.PackageManager;
                var pi = pm.GetPackageInfo(AndroidContext.ctx.PackageName, 0);

                // Returns the integer version code as text, so 12 becomes "12".
                // ApplicationDisplayVersion returns the human-readable version name instead.
                return pi.VersionCode.ToString();
            }
        }

        public static string ApplicationDisplayVersion
        {
            get
            {
                var pm = AndroidContext.ctx.PackageManager;
                var pi = pm.GetPackageInfo(AndroidContext.ctx.PackageName, 0);

                return pi.VersionName;
            }
        }
    }
}
