// Stand-in for the device side: Unity's Android bridge (AndroidJavaObject, AndroidJavaClass) with the
// game's device plug-in com.zendenex.androidplugin.Plugin as a plain stand-in (DevicePlugin),
// SystemInfo, and Texture2D.EncodeToPNG. Java calls with nothing to answer do nothing and return the
// type's default (a bare object for AndroidJavaObject). Where the game waits for a reply, the plug-in
// answers the next frame through UnitySendMessage to the object the call named, in the form the game
// reads: no account signs in, ads fail to load, friends and guests come back empty, lobby messages are
// empty (unless a test sets one), the store lists no items, and billing (purchase, subscription)
// answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, args)); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(null); }
		public void Dispose() { }

		object Invoke(string methodName, object[] args) { return className == DevicePlugin.ClassName ? DevicePlugin.Call(methodName, args) : null; }
		static T Answer<T>(object value)
		{
			if (value is T t) return t;
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	/// <summary>The device plug-in stand-in. Billing answers unpaid; only a test's own call of
	/// <see cref="BillingPaid"/> makes it answer paid.</summary>
	public static class DevicePlugin
	{
		public const string ClassName = "com.zendenex.androidplugin.Plugin";
		/// <summary>What GetVersionCode and GetVersionName answer.</summary>
		public static int VersionCode = 1;
		public static string VersionName = "1.0.0";
		/// <summary>What GetPackageName answers: the app's id, which the store product ids (GameManager.IAB_*) begin with.</summary>
		public static string PackageName = "com.zendenexgame.texaspokerbeta";
		/// <summary>What GetLobbyPopupMessage answers: no notice (empty) unless a test sets one.</summary>
		public static string LobbyMessage = "";
		/// <summary>Seconds a paid subscription runs.</summary>
		const int SubscriptionSeconds = 30 * 24 * 3600;
		static int orders;
		static readonly List<KeyValuePair<GameObject, KeyValuePair<string, string>>> replies = new List<KeyValuePair<GameObject, KeyValuePair<string, string>>>();

		/// <summary>For tests only: makes billing answer paid (true) or unpaid (false, the default).</summary>
		public static bool BillingPaid { get; set; }

		internal static object Call(string method, object[] a)
		{
			switch (method)
			{
			case "GetVersionCode": return VersionCode;
			case "GetVersionName": return VersionName;
			case "GetPackageName": return PackageName;
			case "LoginGPGS": Reply(a[0], a[2], "no account"); break;
			case "LoadInterstitialAd": Reply(a[1], a[3], "no fill"); break;
			case "QueryGooglePlusFriends": Reply(a[0], a[1], ""); break;
			case "QueryGooglePlusGuests": Reply(a[1], a[2], ""); break;
			case "GetLobbyPopupMessage": if (a.Length == 3) Reply(a[0], a[1], LobbyMessage); break;
			case "QueryIAB": Reply(a[0], a[1], ""); break;
			case "IABPurchase":
				Reply(a[0], a[1], (BillingPaid ? "true<sp>GPA.standin." + ++orders : "false<sp>cancelled") + "<sp>" + a[2]);
				break;
			case "QuerySubscriptionStatus":
				List<string> items = new List<string>();
				foreach (string sku in (string[])a[2]) items.Add(sku + "<sp>" + (BillingPaid ? "true<sp>" + SubscriptionSeconds : "false<sp>0"));
				Reply(a[0], a[1], string.Join("<end>", items));
				break;
			case "Subscribe":
				Reply(a[0], a[1], (BillingPaid ? "true<sp>" + SubscriptionSeconds + "<sp>GPA.standin." + ++orders : "false<sp>0<sp>cancelled") + "<sp>" + a[2]);
				break;
			}
			return null;
		}

		// UnitySendMessage(objectName, method, message), delivered at the start of the next frame.
		static void Reply(object objectName, object method, string message)
		{
			GameObject target = GameObject.Find((string)objectName);
			if (target == null) { Debug.LogWarning("UnitySendMessage: object " + objectName + " not found"); return; }
			replies.Add(new KeyValuePair<GameObject, KeyValuePair<string, string>>(target, new KeyValuePair<string, string>((string)method, message)));
			EngineLoop.BeforeFrame -= Deliver;
			EngineLoop.BeforeFrame += Deliver;
		}

		static void Deliver()
		{
			var due = replies.ToArray();
			replies.Clear();
			foreach (var r in due) if (r.Key != null) r.Key.SendMessage(r.Value.Key, r.Value.Value);
		}
	}

	public static class SystemInfo
	{
		/// <summary>A hex id stable for this machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))); }
		}
	}

	public partial class Texture2D
	{
		/// <summary>A PNG (8-bit RGBA) of the pixels; row 0 of the texture is the image's bottom row.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] b = new byte[12 + body.Length];
			BigEndian(b, 0, (uint)body.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Array.Copy(body, 0, b, 8, body.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			BigEndian(b, 8 + body.Length, ~crc);
			s.Write(b, 0, b.Length);
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
	}
}
