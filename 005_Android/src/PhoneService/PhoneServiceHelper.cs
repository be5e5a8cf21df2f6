/*
 * Static holder for the active phone service. Until Init runs, PhoneService is null and
 * IsPhoneServiceEnabled is false.
 */
namespace Zenvodor.Common.Services.PhoneService
{
    public class PhoneServiceHelper
    {
        public static bool IsPhoneServiceEnabled { get; set; }
        public static PhoneServiceBase PhoneService { get; set; }

        public static void Init()
        {
            IsPhoneServiceEnabled = true;
            PhoneService = new PhoneServiceImpl();
        }
    }
}
