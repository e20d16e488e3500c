// Stand-in for the save library (Easy Save 3): typed keys in one JSON file, AES-encrypted with the settings' password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps all keys of one settings path in a single encrypted JSON file, decrypting and parsing the
/// whole file on every call and rewriting it on every Save. Load reads the value as T and never
/// checks the stored type name.
/// </summary>
public static class ES3
{
	public enum EncryptionType { AES }

	public enum Location { File }

	public enum Directory { DataPath }

	private class Entry
	{
		public string type { get; set; }
		public JsonElement value { get; set; }
	}

	public static void Save<T>(string key, T value, ES3Settings settings)
	{
		string file = FilePath(settings);
		Dictionary<string, Entry> keys = ReadFile(file, settings);
		keys[key] = new Entry { type = typeof(T).ToString(), value = JsonSerializer.SerializeToElement(value) };
		WriteFile(file, keys, settings);
	}

	public static T Load<T>(string key, ES3Settings settings)
	{
		Entry entry;
		if (!ReadFile(FilePath(settings), settings).TryGetValue(key, out entry))
			throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + FilePath(settings) + "\".");
		return entry.value.Deserialize<T>();
	}

	public static T Load<T>(string key, T defaultValue, ES3Settings settings)
	{
		Entry entry;
		if (!ReadFile(FilePath(settings), settings).TryGetValue(key, out entry))
			return defaultValue;
		return entry.value.Deserialize<T>();
	}

	public static bool KeyExists(string key, ES3Settings settings)
	{
		return ReadFile(FilePath(settings), settings).ContainsKey(key);
	}

	// The path is under Application.dataPath; ".." parts are normalised.
	private static string FilePath(ES3Settings settings)
	{
		return Path.GetFullPath(Path.Combine(Application.dataPath, settings.path));
	}

	private static Dictionary<string, Entry> ReadFile(string file, ES3Settings settings)
	{
		if (!File.Exists(file))
			return new Dictionary<string, Entry>();
		byte[] bytes = Decrypt(File.ReadAllBytes(file), settings.encryptionPassword);
		return JsonSerializer.Deserialize<Dictionary<string, Entry>>(bytes);
	}

	private static void WriteFile(string file, Dictionary<string, Entry> keys, ES3Settings settings)
	{
		System.IO.Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, Encrypt(JsonSerializer.SerializeToUtf8Bytes(keys), settings.encryptionPassword));
	}

	// The random IV is written in front of the data and is also the salt of the key.
	private static byte[] Encrypt(byte[] bytes, string password)
	{
		using (Aes aes = Aes.Create())
		{
			aes.GenerateIV();
			aes.Key = DeriveKey(password, aes.IV);
			byte[] data = aes.EncryptCbc(bytes, aes.IV);
			byte[] result = new byte[aes.IV.Length + data.Length];
			aes.IV.CopyTo(result, 0);
			data.CopyTo(result, aes.IV.Length);
			return result;
		}
	}

	private static byte[] Decrypt(byte[] bytes, string password)
	{
		using (Aes aes = Aes.Create())
		{
			byte[] iv = new byte[16];
			Array.Copy(bytes, iv, 16);
			aes.Key = DeriveKey(password, iv);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, 16, bytes.Length - 16), iv);
		}
	}

	private static byte[] DeriveKey(string password, byte[] salt)
	{
		return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 100, HashAlgorithmName.SHA1, 16);
	}
}
