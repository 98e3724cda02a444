using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the localization table (key, en, es, jp) in the device's
/// language; English for any other language or where the row has no text in it. A key with no
/// text comes back as the key itself.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	private Dictionary<string, string> _strings = new Dictionary<string, string>();

	public IEnumerator Init()
	{
		bool done = false;
		DataModelQueue.GetAll<LocalizationItemDataModel>(delegate(Dictionary<string, LocalizationItemDataModel> items)
		{
			foreach (LocalizationItemDataModel item in items.Values)
			{
				_strings[item.id] = TextFor(item, Application.systemLanguage) ?? item.englishString;
			}
			done = true;
		});
		while (!done)
			yield return 0;
	}

	static string TextFor(LocalizationItemDataModel item, SystemLanguage language)
	{
		switch (language)
		{
		case SystemLanguage.Spanish:
			return item.spanishString;
		case SystemLanguage.Japanese:
			return item.japaneseString;
		default:
			return item.englishString;
		}
	}

	/// <summary>
	/// The text of key, with {0}, {1}... replaced by args.
	/// </summary>
	public string Get(string key, params object[] args)
	{
		string text;
		if (key == null || !_strings.TryGetValue(key, out text) || text == null)
			return key;
		if (args.Length > 0)
			return string.Format(text, args);
		return text;
	}
}
