/*
 * Declares the media operations a platform phone service provides. PhoneServiceImpl supplies them,
 * and PhoneServiceHelper.Init installs that implementation.
 */
using System.IO;

namespace Zenvodor.Common.Services.PhoneService
{
    public abstract class PhoneServiceBase
    {
        public abstract void SaveAndShareMedia(MemoryStream imageMs, string fileName);

        public abstract string SaveImageToMedia(MemoryStream imageMs, string fileName);

        public abstract byte[] GetImageByPrefix(string prefix);
    }

}
