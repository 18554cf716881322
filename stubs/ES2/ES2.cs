// Stand-in for Easy Save 2: files of tagged values under Application.persistentDataPath.
// A file is a JSON object, one property a tag; values are ints, floats, bools, strings, enums and
// lists or dictionaries of those.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

public static class ES2
{
	internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
	{
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		Converters = { new JsonStringEnumConverter() }
	};

	public static bool Exists(string identifier)
	{
		return File.Exists(PathOf(identifier));
	}

	public static void Delete(string identifier)
	{
		string path = PathOf(identifier);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>A file name is taken relative to Application.persistentDataPath; a rooted path as it is.</summary>
	internal static string PathOf(string identifier)
	{
		return Path.IsPathRooted(identifier) ? identifier : Path.Combine(Application.persistentDataPath, identifier);
	}

	/// <summary>The tags in a file, in file order; empty when there is no file.</summary>
	internal static Dictionary<string, JsonElement> Load(string path)
	{
		Dictionary<string, JsonElement> tags = new Dictionary<string, JsonElement>();
		if (File.Exists(path))
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty property in doc.RootElement.EnumerateObject())
				{
					tags[property.Name] = property.Value.Clone();
				}
			}
		}
		return tags;
	}
}

public class ES2Reader : IDisposable
{
	private readonly string _path;
	private Dictionary<string, JsonElement> _tags;

	private ES2Reader(string path)
	{
		_path = path;
		_tags = ES2.Load(path);
	}

	/// <summary>Opens a saved file; throws FileNotFoundException when there is none.</summary>
	public static ES2Reader Create(string identifier)
	{
		string path = ES2.PathOf(identifier);
		if (!File.Exists(path))
		{
			throw new FileNotFoundException("ES2: no saved file " + path, path);
		}
		return new ES2Reader(path);
	}

	public T Read<T>(string tag)
	{
		return Get(tag).Deserialize<T>(ES2.Options);
	}

	public List<T> ReadList<T>(string tag)
	{
		return Read<List<T>>(tag);
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return Read<Dictionary<TKey, TValue>>(tag);
	}

	public void Dispose()
	{
		_tags = null;
	}

	private JsonElement Get(string tag)
	{
		if (_tags == null)
		{
			throw new ObjectDisposedException("ES2Reader", "ES2: reader for " + _path + " is disposed");
		}
		JsonElement value;
		if (!_tags.TryGetValue(tag, out value))
		{
			throw new KeyNotFoundException("ES2: tag \"" + tag + "\" not found in " + _path);
		}
		return value;
	}
}

public class ES2Writer : IDisposable
{
	private readonly string _path;
	private readonly Dictionary<string, JsonElement> _tags = new Dictionary<string, JsonElement>();

	private ES2Writer(string path)
	{
		_path = path;
	}

	public static ES2Writer Create(string identifier)
	{
		return new ES2Writer(ES2.PathOf(identifier));
	}

	public void Write<T>(T param, string tag)
	{
		_tags[tag] = JsonSerializer.SerializeToElement(param, ES2.Options);
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param, string tag)
	{
		_tags[tag] = JsonSerializer.SerializeToElement(param, ES2.Options);
	}

	/// <summary>
	/// Writes the tags to the file. Tags already in the file that this writer did not write stay,
	/// as Easy Save keeps them.
	/// </summary>
	public void Save()
	{
		Dictionary<string, JsonElement> tags = ES2.Load(_path);
		foreach (KeyValuePair<string, JsonElement> pair in _tags)
		{
			tags[pair.Key] = pair.Value;
		}
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
		string temp = _path + ".tmp";
		using (FileStream stream = File.Create(temp))
		using (Utf8JsonWriter json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = ES2.Options.Encoder }))
		{
			json.WriteStartObject();
			foreach (KeyValuePair<string, JsonElement> pair in tags)
			{
				json.WritePropertyName(pair.Key);
				pair.Value.WriteTo(json);
			}
			json.WriteEndObject();
		}
		File.Move(temp, _path, true);
	}

	public void Dispose()
	{
	}
}
