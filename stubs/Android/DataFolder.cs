// Stand-in helper (no Android counterpart): the folder on disk where the Android stand-ins keep what the device would keep
// (shared preferences, app files, saved-game snapshots, the device id). ZENVODOR_DATA_DIR if set, else LocalApplicationData/zenvodor.
using System;
using System.IO;
using System.Reflection;

namespace Stubs
{
	internal static class DataFolder
	{
		public const string EnvVar = "ZENVODOR_DATA_DIR";

		internal static string Root
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable(EnvVar);
				return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zenvodor") : dir;
			}
		}

		// The app's package name: the name of the program that runs (each game keeps its own data).
		internal static string PackageName
		{
			get { return Assembly.GetEntryAssembly()?.GetName().Name ?? "app"; }
		}

		// A folder shared by every app of the device.
		internal static string Device(string name)
		{
			return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
		}

		// A folder of this app only.
		internal static string App(string name)
		{
			return Directory.CreateDirectory(Path.Combine(Root, PackageName, name)).FullName;
		}
	}
}
