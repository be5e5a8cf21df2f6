// Stands in for Mono.Android's application model: Android.App (Activity, Application, Result), Android.Content (Context, Intent,
// shared preferences, ContentResolver, flags), Android.Content.PM (PackageManager, PackageInfo) and Android.Preferences.
// Shared preferences are XML files in the data folder; an Intent that would open another app is logged to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Stubs;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1
	}

	// The process-wide context.
	public class Application : Context
	{
		private static Application context;

		public static Context Context
		{
			get { return context ??= new Application(); }
		}
	}

	public class Activity : Context
	{
		// What Android does with the activity when it starts, leaves or comes back to it.
		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformPause() { OnPause(); }
		public void PerformResume() { OnResume(); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPause() { }
		protected virtual void OnResume() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		// The other app is not there: the request is logged and comes back cancelled, as when the user leaves it.
		public void StartActivityForResult(Intent intent, int requestCode)
		{
			StartActivity(intent);
			// OnActivityResult runs at once, inside this call, before StartActivityForResult
			// returns. On Android it comes only after the started activity finishes and this
			// activity resumes.
			OnActivityResult(requestCode, Result.Canceled, null);
		}
	}
}

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000
	}

	public class ContentResolver
	{
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string TelephonyService = "phone";

		private readonly ContentResolver contentResolver = new ContentResolver();

		public ContentResolver ContentResolver
		{
			get { return contentResolver; }
		}

		public string PackageName
		{
			get { return DataFolder.PackageName; }
		}

		public Android.Content.PM.PackageManager PackageManager
		{
			get { return new Android.Content.PM.PackageManager(); }
		}

		// The app's private files folder.
		public Java.IO.File FilesDir
		{
			get { return new Java.IO.File(DataFolder.App("files")); }
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return new SharedPreferences(Path.Combine(DataFolder.App("shared_prefs"), name + ".xml"));
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			// Any name other than the phone service gives null in this stub, whereas Android
			// returns a manager for each system service it knows.
			return name == TelephonyService ? new Android.Telephony.TelephonyManager() : null;
		}

		public void StartActivity(Intent intent)
		{
			// This only logs and never throws, whereas Android throws ActivityNotFoundException
			// when no installed app can handle the intent.
			Console.WriteLine("[Android] StartActivity (another app would open): " + intent);
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		private readonly Dictionary<string, string> extras = new Dictionary<string, string>();
		private string action;
		private Android.Net.Uri data;
		private string type;
		private ActivityFlags flags;

		public Intent(string action)
		{
			this.action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			this.action = action;
			this.data = uri;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser).PutExtra(ExtraTitle, title).PutExtra(ExtraIntent, target.ToString());
		}

		public Intent SetData(Android.Net.Uri uri) { data = uri; return this; }
		public Intent SetType(string type) { this.type = type; return this; }
		public Intent AddFlags(ActivityFlags flags) { this.flags |= flags; return this; }
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, Android.Net.Uri value) { extras[name] = value?.ToString(); return this; }

		public override string ToString()
		{
			return "Intent { act=" + action + (data != null ? " dat=" + data : "") + (type != null ? " typ=" + type : "") +
				(flags != 0 ? " flg=" + flags : "") + (extras.Count > 0 ? " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}" : "") + " }";
		}
	}

	public interface ISharedPreferences : IDisposable
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
	}

	// A preferences file: <map><entry key="..">value</entry></map>.
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		private static readonly object fileLock = new object();
		private readonly string path;

		internal SharedPreferences(string path)
		{
			this.path = path;
		}

		internal Dictionary<string, string> Load()
		{
			lock (fileLock)
			{
				if (!File.Exists(path)) return new Dictionary<string, string>();
				return XDocument.Load(path).Root.Elements("entry").ToDictionary(e => (string)e.Attribute("key"), e => e.Value);
			}
		}

		internal void Save(Dictionary<string, string> values)
		{
			lock (fileLock)
			{
				new XDocument(new XElement("map", values.Select(v => new XElement("entry", new XAttribute("key", v.Key), v.Value)))).Save(path);
			}
		}

		public string GetString(string key, string defValue)
		{
			string value;
			return Load().TryGetValue(key, out value) ? value : defValue;
		}

		public bool GetBoolean(string key, bool defValue)
		{
			string value;
			bool result;
			// Values are stored as text, so a key written with PutString and holding "true" reads
			// back as a boolean here, and a boolean reads back through GetString as "true" or
			// "false". Android throws ClassCastException when a key is read as the wrong type.
			return Load().TryGetValue(key, out value) && bool.TryParse(value, out result) ? result : defValue;
		}

		public ISharedPreferencesEditor Edit()
		{
			return new Editor(this);
		}

		public void Dispose() { }

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences prefs;
			private readonly Dictionary<string, string> changes = new Dictionary<string, string>();

			internal Editor(SharedPreferences prefs)
			{
				this.prefs = prefs;
			}

			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value ? "true" : "false"; return this; }

			public bool Commit()
			{
				lock (fileLock)
				{
					Dictionary<string, string> values = prefs.Load();
					foreach (KeyValuePair<string, string> change in changes)
					{
						if (change.Value == null) values.Remove(change.Key);	// putString(key, null) removes the key
						else values[change.Key] = change.Value;
					}
					prefs.Save(values);
				}
				// This always returns true, because a failed write throws from Save instead.
				// Android's commit returns false when it cannot write the file.
				return true;
			}

			public void Dispose() { }
		}
	}
}

namespace Android.Content.PM
{
	public class PackageInfo
	{
		public string PackageName;
		public int VersionCode;
		public string VersionName;
	}

	// Knows the running app only; its version is the program's assembly version.
	public class PackageManager
	{
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != DataFolder.PackageName) throw new NameNotFoundException(packageName);
			Version v = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0);
			int build = Math.Max(v.Build, 0);
			return new PackageInfo { PackageName = packageName, VersionCode = v.Major * 10000 + v.Minor * 100 + build, VersionName = v.Major + "." + v.Minor + "." + build };
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
		}
	}
}
