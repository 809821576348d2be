using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

/// <summary>
/// Wraps the Dictionary&lt;string,object&gt; that MiniJSON reads and writes, for the saveables and
/// the soft-serialized objects. Reads never throw: a missing key gives the default (an empty list for
/// the list getters), and numbers are converted to the type asked for, since MiniJSON gives integers
/// as int and fractions as float.
/// </summary>
public class DataHelper
{
	private Dictionary<string, object> _data;

	public DataHelper()
	{
		_data = new Dictionary<string, object>();
	}

	/// <summary>
	/// Parses the JSON text. Text that is not a JSON object gives an empty helper.
	/// </summary>
	public DataHelper(string json)
	{
		_data = Json.Deserialize(json) as Dictionary<string, object>;
		if(_data == null) _data = new Dictionary<string, object>();
	}

	/// <summary>
	/// Takes an already parsed object (a Dictionary&lt;string,object&gt;, e.g. an item of GetList), or
	/// JSON text. Anything else gives an empty helper.
	/// </summary>
	public DataHelper(object parsed)
	{
		if(parsed is string) _data = Json.Deserialize((string)parsed) as Dictionary<string, object>;
		else _data = parsed as Dictionary<string, object>;
		if(_data == null) _data = new Dictionary<string, object>();
	}

	/// <summary>
	/// Wraps the dictionary itself, not a copy. Null gives an empty helper.
	/// </summary>
	public DataHelper(Dictionary<string, object> data)
	{
		_data = data != null ? data : new Dictionary<string, object>();
	}

	public Dictionary<string, object> data { get { return _data; } }

	public void SetValue<T>(string key, T value)
	{
		_data[key] = value;
	}

	/// <summary>
	/// The value under key as a T, or def when the key is missing, holds null or cannot be
	/// converted to T.
	/// </summary>
	public T GetValue<T>(string key, T def)
	{
		object value;
		if(!_data.TryGetValue(key, out value) || value == null) return def;
		object converted;
		if(TryConvert(value, typeof(T), out converted)) return (T)converted;
		return def;
	}

	/// <summary>
	/// Appends an item to the list under key, creating the list when needed.
	/// </summary>
	public void AddToList(string key, object item)
	{
		object value;
		List<object> list = null;
		if(_data.TryGetValue(key, out value)) list = value as List<object>;
		if(list == null)
		{
			list = value is IEnumerable && !(value is string) ? new List<object>(Items(value)) : new List<object>();
			_data[key] = list;
		}
		list.Add(item);
	}

	public void SetList<T>(string key, List<T> list)
	{
		var items = new List<object>();
		if(list != null)
		{
			foreach(T item in list) items.Add(item);
		}
		_data[key] = items;
	}

	/// <summary>
	/// The items of the list under key; empty when the key is missing or holds no list.
	/// </summary>
	public List<object> GetList(string key)
	{
		object value;
		if(!_data.TryGetValue(key, out value)) return new List<object>();
		return new List<object>(Items(value));
	}

	/// <summary>
	/// The items of the list under key converted to T; items that cannot be converted are left
	/// out. Empty when the key is missing.
	/// </summary>
	public List<T> GetList<T>(string key)
	{
		var result = new List<T>();
		foreach(object item in GetList(key))
		{
			object converted;
			if(item == null)
			{
				if(!typeof(T).IsValueType) result.Add(default(T));
			}
			else if(TryConvert(item, typeof(T), out converted))
			{
				result.Add((T)converted);
			}
		}
		return result;
	}

	public string ToJSON()
	{
		return Json.Serialize(_data);
	}

	private static IEnumerable<object> Items(object value)
	{
		if(value is IEnumerable && !(value is string) && !(value is IDictionary))
		{
			foreach(object item in (IEnumerable)value) yield return item;
		}
	}

	private static bool TryConvert(object value, Type type, out object result)
	{
		result = null;
		if(type.IsInstanceOfType(value))
		{
			result = value;
			return true;
		}
		try
		{
			if(type.IsEnum)
			{
				if(value is string) result = Enum.Parse(type, (string)value);
				else result = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return true;
			}
			if(value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				// Numbers between int, long, float and double; "True" and "12" to bool and int.
				result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				return true;
			}
		}
		catch(Exception)
		{
			// Not convertible: the caller falls back to its default.
		}
		return false;
	}
}
