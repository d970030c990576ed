using System;
using System.Collections.Generic;
using System.IO;
using HyperCasual.Storages;
using UnityEngine;

/// <summary>
/// Game texts by key in the active language. The texts come from the embedded strings.tsv, one row
/// per key: key, English, Simplified Chinese. A missing Chinese text falls back to English and an
/// unknown key is returned as it is.
/// </summary>
public static class LangLocalizer
{
    static readonly Dictionary<string, string[]> texts = LoadTexts();
    static readonly List<Action> listeners = new List<Action>();
    static readonly KeyValueStore store = KeyValueStore.Get("LangLocalizer");
    const string langKey = "language";

    // The saved choice wins; at the first start the device language decides.
    static SystemLanguage lang = store.HasKey(langKey)
        ? (SystemLanguage)store.Get<int>(langKey)
        : Application.systemLanguage == SystemLanguage.ChineseSimplified ? SystemLanguage.ChineseSimplified : SystemLanguage.English;

    static Dictionary<string, string[]> LoadTexts()
    {
        var table = new Dictionary<string, string[]>();
        var assembly = typeof(LangLocalizer).Assembly;
        var name = Array.Find(assembly.GetManifestResourceNames(), n => n.EndsWith("strings.tsv"));
        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
        {
            // The first line is the header: key, en, zh.
            reader.ReadLine();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var columns = line.Split('\t');
                if (columns.Length >= 2 && columns[0].Length > 0)
                    table[columns[0]] = columns;
            }
        }
        return table;
    }

    /// <summary>
    /// The text of key in the active language, with {0}, {1}... filled from args.
    /// </summary>
    public static string Loc(string key, params string[] args)
    {
        if (!texts.TryGetValue(key, out var row))
            return key;
        int column = lang == SystemLanguage.ChineseSimplified ? 2 : 1;
        var text = column < row.Length && row[column].Length > 0 ? row[column] : row[1];
        return args.Length > 0 ? string.Format(text, args) : text;
    }

    public static SystemLanguage GetLang()
    {
        return lang;
    }

    /// <summary>
    /// Changes the language, keeps it for the next start and re-applies every listener.
    /// </summary>
    public static void SetLangByUser(SystemLanguage language)
    {
        lang = language;
        store.Set(langKey, (int)language);
        store.Save();
        foreach (var listener in listeners.ToArray())
            listener();
    }

    /// <summary>
    /// Calls listener now and again on every language change.
    /// </summary>
    public static void AddActiveChangeListener(Action listener)
    {
        listeners.Add(listener);
        listener();
    }
}
