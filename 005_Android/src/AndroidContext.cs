/*
 * Static slot for the current activity, which the service classes use for intents, settings and
 * package lookups.
 */
namespace Zenvodor.Common.Services
{
    public class AndroidContext
    {
        public static Android.App.Activity ctx;
    }
}
