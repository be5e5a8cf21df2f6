// Stands in for the Java bindings of Xamarin.Android (Mono.Android): Java.Lang (Object, Throwable, Exception, RuntimeException),
// Java.IO (File, UnsupportedEncodingException), Java.Util.UUID and Java.Interop's JavaCast<T>.
using System;
using System.Security.Cryptography;

namespace Java.Lang
{
	public class Object
	{
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception cause) : base(message, cause) { }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception cause) : base(message, cause) { }
	}

	public class RuntimeException : Exception
	{
		/// <summary>
		/// Uses the cause's Message, whereas Java's RuntimeException(Throwable) takes the cause's
		/// toString, which puts its class name first.
		/// </summary>
		public RuntimeException(Throwable cause) : base(cause?.Message, cause) { }
	}
}

namespace Java.IO
{
	public class UnsupportedEncodingException : Java.Lang.Exception
	{
	}

	public class File : Java.Lang.Object
	{
		private readonly string path;

		public File(string path)
		{
			this.path = path;
		}

		public File(File parent, string child)
		{
			this.path = System.IO.Path.Combine(parent.path, child);
		}

		public string AbsolutePath
		{
			get { return System.IO.Path.GetFullPath(path); }
		}

		public bool Exists()
		{
			return System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
		}

		public bool Mkdirs()
		{
			if (Exists()) return false;
			System.IO.Directory.CreateDirectory(path);
			return true;
		}
	}
}

namespace Java.Util
{
	// A UUID as Java makes it: 16 bytes, most significant first.
	public class UUID : Java.Lang.Object
	{
		private readonly byte[] bytes;

		private UUID(byte[] bytes)
		{
			this.bytes = bytes;
		}

		// Version 3 (name based): MD5 of the name.
		public static UUID NameUUIDFromBytes(byte[] name)
		{
			return WithVersion(MD5.HashData(name), 3);
		}

		// Version 4 (random).
		public static UUID RandomUUID()
		{
			return WithVersion(RandomNumberGenerator.GetBytes(16), 4);
		}

		public static UUID FromString(string name)
		{
			string[] parts = name == null ? null : name.Split('-');
			if (parts == null || parts.Length != 5 || parts[0].Length != 8 || parts[1].Length != 4 || parts[2].Length != 4 || parts[3].Length != 4 || parts[4].Length != 12)
				throw new ArgumentException("Invalid UUID string: " + name);
			return new UUID(Convert.FromHexString(string.Concat(parts)));
		}

		private static UUID WithVersion(byte[] data, int version)
		{
			data[6] = (byte)((data[6] & 0x0f) | (version << 4));
			data[8] = (byte)((data[8] & 0x3f) | 0x80);
			return new UUID(data);
		}

		public override string ToString()
		{
			string hex = Convert.ToHexString(bytes).ToLowerInvariant();
			return hex.Substring(0, 8) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex.Substring(20);
		}
	}
}

namespace Java.Interop
{
	public static class JavaObjectExtensions
	{
		public static T JavaCast<T>(this Java.Lang.Object instance) where T : class
		{
			// A plain C# cast, which throws unless the object already is a T; Mono.Android's
			// JavaCast checks the type on the Java side and can return a new wrapper of T.
			return (T)(object)instance;
		}
	}
}
