/*
 * Produces one UUID per device, computes it at most once per process into a static field, and
 * saves it in the default shared preferences so later runs reuse it. The constructor does all the
 * work, and GetDeviceUuid only returns the cached value. Sources are tried in order: the stored
 * value, a name-based UUID from the Android ID, a fixed test string on emulator builds, the
 * telephony device ID, and finally a random UUID.
 */
using System;
using System.Text;
using Android.Content;
using Android.Provider;
using Android.Telephony;
using Java.Util;

namespace Zenvodor.Common.Services.Game
{
    public class DeviceUDIDFactory
    {
        protected const string PREFS_FILE = "device_id.xml";
        protected const string PREFS_DEVICE_ID = "device_id";
        /// <summary>
        /// Because this field is static, every instance shares one value, and once it is set, later
        /// constructions skip the preferences and settings lookups.
        /// </summary>
        protected static Java.Util.UUID uuid;

        public DeviceUDIDFactory(Context ctx)
        {
            if (uuid == null)
            {
                if (uuid == null)
                {
                    var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(ctx);
                    // A null result means no ID has been stored yet, which sends control to the
                    // branch that computes one.
                    var id = prefs.GetString(PREFS_DEVICE_ID, null);

                    if (id != null)
                    {
                        // Use the ids previously computed and stored in the prefs file
                        uuid = Java.Util.UUID.FromString(id);
                    }
                    else
                    {
                        var androidId = Settings.Secure.GetString(ctx.ContentResolver, Settings.Secure.AndroidId);
                        // Use the Android ID unless it's broken, in which case fallback on deviceId,
                        // unless it's not available, then fallback on a random number which we store
                        // to a prefs file
                        try
                        {
                            // An Android ID that is null or equal to this fixed value is not used,
                            // and the next source is tried.
                            if (androidId != null && !"9774d56d682e549c".Equals(androidId))
                            {
                                // NameUUIDFromBytes returns a name-based UUID, so the same Android
                                // ID always maps to the same UUID.
                                uuid = UUID.NameUUIDFromBytes(new UTF8Encoding().GetBytes(androidId));
                            }
                            else if (GsEmulator())
                            {
                                // Every build that GsEmulator matches gets the same UUID.
                                uuid = UUID.NameUUIDFromBytes(new UTF8Encoding().GetBytes("TEST_EMULATOR"));
                            }
                            else
                            {
                                var deviceId = ((TelephonyManager) ctx.GetSystemService(Context.TelephonyService)).DeviceId;
                                // A random UUID differs on each run, so only the preference write
                                // below keeps it stable across launches.
                                uuid = deviceId != null ? UUID.NameUUIDFromBytes(new UTF8Encoding().GetBytes(deviceId)) : Java.Util.UUID.RandomUUID();
                            }
                        }
                        catch (Java.IO.UnsupportedEncodingException e)
                        {
                            throw new Java.Lang.RuntimeException(e);
                        }

                        // Write the value out to the prefs file
                        prefs.Edit().PutString(PREFS_DEVICE_ID, uuid.ToString()).Commit();
                    }
                }
            }
        }

        public Java.Util.UUID GetDeviceUuid()
        {
            return uuid;
        }
    
        public bool GsEmulator()
        {
            // Only the two build product names "google_sdk" and "sdk" count as an emulator.
            return "google_sdk".Equals(Android.OS.Build.Product) || "sdk".Equals(Android.OS.Build.Product);
        }
    }
    

}
