// Stand-in for the Anti-Cheat Toolkit plug-in (CodeStage.AntiCheat.ObscuredTypes): ObscuredInt and
// ObscuredLong keep their value XOR-ed with a random key in memory and convert implicitly to and from
// int/long; ObscuredPrefs stores through PlayerPrefs with key and value obscured by the crypto key.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int key, hidden;
		ObscuredInt(int value) { key = System.Random.Shared.Next(); hidden = value ^ key; }
		int Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt value) { return value.Value + 1; }
		public override string ToString() { return Value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredInt o && o.Value == Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
	}

	public struct ObscuredLong
	{
		readonly long key, hidden;
		ObscuredLong(long value) { key = System.Random.Shared.NextInt64(); hidden = value ^ key; }
		long Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Value; }
		public override string ToString() { return Value.ToString(); }
		public string ToString(string format) { return Value.ToString(format); }
		public override bool Equals(object obj) { return obj is ObscuredLong o && o.Value == Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
	}

	/// <summary>PlayerPrefs with the key and the value (tagged with its kind) XOR-ed with the crypto
	/// key and kept as base64; a value read with another key or as another kind gives the default.</summary>
	public static class ObscuredPrefs
	{
		static string cryptoKey = "ObscuredPrefsStandIn";

		public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; }
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(Obscure(key)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetBool(string key, bool value) { Set(key, 'b', value ? "1" : "0"); }
		public static bool GetBool(string key, bool defaultValue) { string v = Get(key, 'b'); return v == null ? defaultValue : v == "1"; }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void Set(string key, char kind, string value) { PlayerPrefs.SetString(Obscure(key), Obscure(kind + value)); }
		static string Get(string key, char kind)
		{
			if (!HasKey(key)) return null;
			string v = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(PlayerPrefs.GetString(Obscure(key)))));
			return v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
		}
		static string Obscure(string text) { return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text))); }
		static byte[] Xor(byte[] data)
		{
			byte[] k = Encoding.UTF8.GetBytes(cryptoKey);
			for (int i = 0; i < data.Length && k.Length > 0; i++) data[i] ^= k[i % k.Length];
			return data;
		}
	}
}
