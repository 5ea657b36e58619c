using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The texts of the game's language, read from the translations file that the configuration
/// keeps: &lt;translations&gt;&lt;language id="en"&gt;&lt;text key="..."&gt;...&lt;/text&gt;...
/// </summary>
public class LocalizationManager
{
    private const string LOCALIZATION_FILE = "translations.xml";
    private const string LANGUAGE = "en";

    private static LocalizationManager instance;

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    public static LocalizationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    public void ReloadTexts()
    {
        XDocument document = XDocument.Load(Path.Combine(Application.persistentDataPath, LOCALIZATION_FILE));
        texts = document.Root.Elements("language").Where(l => (string)l.Attribute("id") == LANGUAGE)
            .Elements("text").ToDictionary(t => (string)t.Attribute("key"), t => t.Value);
    }

    /// <summary>
    /// A key without a text gives the key itself.
    /// </summary>
    public string GetLocaleString(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
