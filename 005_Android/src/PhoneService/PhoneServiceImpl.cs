/*
 * Saves an image stream into an album under the public Pictures folder, registers the file with
 * the media store, and opens a share chooser for it. SaveAndShareMedia does nothing when the
 * stream is null or empty, or when the album folder still does not exist after GetAlbumStorageDir
 * tries to create it. The other two overrides return null.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.IO;
using Zenvodor.Common.Services.Store;
using System;
using System.IO;

namespace Zenvodor.Common.Services.PhoneService
{
    public class PhoneServiceImpl : PhoneServiceBase
    {
        public override void SaveAndShareMedia(MemoryStream imageMs, string fileName)
        {
            if (imageMs != null && imageMs.Length > 0)
            {
                imageMs.Position = 0;

                // The album name is fixed, so every shared image lands in the same folder.
                var dir = GetAlbumStorageDir("TuningCarsRacing");
                if (dir.Exists())
                {

                    // FileMode.Create below overwrites any existing file with the same name.
                    string tempFileName = System.IO.Path.Combine(dir.AbsolutePath, fileName);

                    using (var fileStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write))
                    {
                        imageMs.WriteTo(fileStream); //Save the picture to the folder with the specified album name
                    }

                    try
                    {
                        // InsertImage copies the file into the media store so gallery apps can see
                        // it. Any failure here is ignored, and sharing continues from the saved
                        // file.
                        Android.Provider.MediaStore.Images.Media.InsertImage(AndroidContext.ctx.ContentResolver, tempFileName, "Tuning Cars Racing Online", "Tuning Cars Racing Online screeshot");
                    }
                    catch
                    { }


                    var shareImageIntent = new Intent(Intent.ActionSend);
                    shareImageIntent.SetType("image/jpeg");
                    shareImageIntent.PutExtra(Intent.ExtraStream, Android.Net.Uri.Parse("file://" + tempFileName));
                    AndroidContext.ctx.StartActivity(Intent.CreateChooser(shareImageIntent, "Share Image"));
                }
            }
        }

        public Java.IO.File GetAlbumStorageDir(string albumName)
        {
            Java.IO.File file = new Java.IO.File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                Android.OS.Environment.DirectoryPictures), albumName);
            // Mkdirs also creates missing parent folders. Its result is not checked, so the
            // caller's Exists test decides whether to continue.
            if (!file.Exists())
            {
                file.Mkdirs();
            }
            return file;
        }

        public override string SaveImageToMedia(MemoryStream imageMs, string fileName)
        {
            return null;
        }

        public override byte[] GetImageByPrefix(string prefix)
        {
            return null;
        }
    }
}
