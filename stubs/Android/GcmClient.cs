// Stands in for the GCM client (Gcm.Client, Google Cloud Messaging push): the device qualifies, and registering or unregistering
// is logged; no push service answers here.
using System;
using Android.Content;

namespace Gcm.Client
{
	public static class GcmClient
	{
		public static void CheckDevice(Context context)
		{
		}

		public static void CheckManifest(Context context)
		{
		}

		public static void Register(Context context, params string[] senderIds)
		{
			Console.WriteLine("[GCM] register requested for senders " + string.Join(",", senderIds) + " (no push service here)");
		}

		public static void UnRegister(Context context)
		{
			Console.WriteLine("[GCM] unregister requested");
		}
	}
}
