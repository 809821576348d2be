/*
 * Keeps the used state of every TriggerEntry and saves it as a map from entry id to used.
 */
using UnityEngine;

public class TriggerDatabase : SingletonDatabase<TriggerEntry>, ISaveable
{
	static TriggerDatabase _main = null;
	public static TriggerDatabase main
	{
		get
		{
			// First access loads the asset and registers it with SaveUtility, so it joins saving
			// the first time something reads main.
			if (_main == null)
			{
				SingletonAsset.getMain<TriggerDatabase>(ref _main);
				SaveUtility.RegisterSaveable("TriggerDatabase", _main);
			}
			return _main;
		}
	}
	
	public string SaveStateToJSON()
	{
		DataHelper jsonData = new DataHelper();
		foreach (var entry in _entries)
		{
			jsonData.SetValue(entry.id, entry.used);
		}
		return jsonData.ToJSON();
	}

	public void LoadStateFromJSON(string json)
	{
		var jsonData = new DataHelper(json);
		{
			foreach (var entry in _entries)
			{
				// Ids absent from the data default to false, so their entries are reset.
				if (jsonData.GetValue(entry.id,false))
				{
					entry.SetUsed();
				}
				else
				{
					entry.Reset();
				}
			}
		}
	}

	public void ResetState()
	{
		foreach (var entry in _entries)
		{
			entry.Reset();
		}
	}
}
