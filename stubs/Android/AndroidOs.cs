// Stands in for Mono.Android's device services: Android.Net.Uri, Android.OS (Build, Environment, Bundle), Android.Provider
// (Settings.Secure, MediaStore), Android.Telephony, Android.Util.Log (writes to the console) and Android.Views (View, GravityFlags).
// The device id (Settings.Secure.AndroidId) is made once and kept in the data folder.
using System;
using System.IO;
using Android.Content;
using Stubs;

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string uriString;

		private Uri(string uriString)
		{
			this.uriString = uriString;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return uriString;
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
	}

	public static class Build
	{
		public static readonly string Product = System.Environment.MachineName.ToLowerInvariant();

		public static class VERSION
		{
			public static readonly string Release = System.Environment.OSVersion.Version.ToString();
		}
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(Path.Combine(DataFolder.Device("external"), type));
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			// The device's id: 16 hex digits made at the first call and kept in the data folder.
			public static string GetString(ContentResolver resolver, string name)
			{
				if (name != AndroidId) return null;
				string file = Path.Combine(DataFolder.Device("secure"), AndroidId);
				if (!File.Exists(file))
				{
					File.WriteAllText(file, Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
				}
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class MediaStore
	{
		public static class Images
		{
			public static class Media
			{
				// Copies the picture into the device's gallery folder; returns where it went.
				public static string InsertImage(ContentResolver resolver, string imagePath, string name, string description)
				{
					string target = Path.Combine(DataFolder.Device("gallery"), Path.GetFileName(imagePath));
					File.Copy(imagePath, target, true);
					Console.WriteLine("[Android] MediaStore: image '" + name + "' (" + description + ") saved to " + target);
					return "file://" + target;
				}
			}
		}
	}
}

namespace Android.Telephony
{
	// A desktop has no phone: no device id.
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId
		{
			get { return null; }
		}
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Error(string tag, Java.Lang.Throwable tr, string msg)
		{
			string line = "E/" + tag + ": " + msg + (tr != null ? System.Environment.NewLine + tr : "");
			Console.WriteLine(line);
			return line.Length;
		}
	}
}

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		CenterHorizontal = 0x01,
		Bottom = 0x50
	}

	public class View : Java.Lang.Object
	{
		public View(Context context)
		{
		}
	}
}
