using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

public class LocalizationManager : SingletonBase<LocalizationManager>
{
    public delegate void LanguageChangedEventHandler();

    public enum Languages
    {
        None,
        ChineseSimplified,
        ChineseTraditional,
        Danish,
        English,
        French,
        German,
        Italian,
        Japanese,
        Polish,
        Russian,
        Spanish,
        Turkish,
        Vietnamese
    }

    /// <summary>
    /// This is called whenever the current language has been loaded and strings have been updated.
    /// </summary>
    public static event LocalizationManager.LanguageChangedEventHandler LanguageChanged;

    public bool testAllLanguagesAtLoad;

    public Languages language;

    private Languages _currentLanguage;

    // Hashtable <Localization Key (syntax: "DA.Something.SomethingElse"), Localized String >
    private Dictionary<string, string> _strings;

    private Font _driveAheadFont;
    private Font _fallbackFont;

    protected override void OnAwake()
    {
        base.OnAwake();
        _strings = new Dictionary<string, string>();
        _driveAheadFont = Resources.Load<Font>("Fonts/upheavtt");
        _fallbackFont = Resources.GetBuiltinResource<Font>("Arial.ttf");

        // For Debugging: List localizable strings to file
        if (testAllLanguagesAtLoad)
        {
            // Restored because every LoadLanguage call overwrites the inspector field language.
            Languages backup = language;
            TestAllLanguages();
            language = backup;
        }

        // Select language based on systen language setting
        LoadLanguage(Application.systemLanguage.ToString());
    }

    void Start()
    {
    }

    // Assumes language file exists
    // Syntax: English.language
    public void LoadLanguage(string newLanguageStr)
    {
        Debug.Log("Loading language: " + newLanguageStr);
        Languages newLanguage = Languages.None;

        // Check Chinese impossible values
        if (newLanguageStr.Equals("Chinese"))
            newLanguageStr = Languages.ChineseSimplified.ToString();

        // Names must match the enum exactly, including case. Anything else loads English.
        if (!Enum.IsDefined(typeof(Languages), newLanguageStr))
        {
            Debug.LogError(newLanguageStr + " is not a supported language");
            newLanguage = Languages.English;
        }
        else
            newLanguage = (Languages)Enum.Parse(typeof(Languages), newLanguageStr);

        // No need to load same language again
        if (newLanguage == _currentLanguage || newLanguage == Languages.None)
        {
            Debug.LogError("Loading same or null language. curr: " + _currentLanguage + " new: " + newLanguageStr);
            return;
        }

        Debug.Log("Changing language to " + newLanguage.ToString());

        // Cleared before the file lookup, so a missing file leaves the dictionary empty and
        // GetString returns bare keys.
        _strings.Clear();
        
        TextAsset textAsset = Resources.Load<TextAsset>("Localization/" + newLanguage.ToString());
        if(textAsset == null)
        {
            Debug.LogError("Localization file not found in 'Resources/Localizations/" + newLanguageStr);
            return;
        }
        // Splits on '\n' only. A trailing '\r' from CRLF files is removed by the Trim below.
        string [] lines = textAsset.text.Split("\n"[0]);
        
        for (int i = 0; i < lines.Length; i++)
        {
            // Remove comments
            string[] split1 = lines[i].Split(new string[] { "//" }, StringSplitOptions.None);
            
            string str = split1[0].Trim();
            
            // skip comment lines
            if (str.Equals(String.Empty))
            {
                continue;
            }
            
            // Splits on every '='. A line with more than two parts is logged but still used,
            // keeping only the text between the first and second '='. For example, "a = b = c"
            // gives key "a" and value "b".
            string[] split2 = str.Split("="[0]);
            
            if (split2.Length != 2)
            {
                Debug.LogError("Invalid line in langauge file: " + newLanguage.ToString());
                Debug.LogError(lines[i]);
                if (split2.Length < 2)
                {
                    continue;
                }
            }
            
            string key = split2[0].Trim();
            // Example: "DA.Menu.Play" = "Play"; yields key DA.Menu.Play and value Play.
            key = key.Trim(new char[] { ' ', '"' });
            
            string value = split2[1].Trim();
            //Trim quotations and semicolon
            value = value.Trim(new char[] { ' ', '"', ';' });
            
            // Replace \n's with newlines and escaped "'s with normal ones
            value = value.Replace("\\n", "\n");
            value = value.Replace("\\\"", "\"");

            // Convert to string.format syntax
            value = value.Replace("{1}", "{0}");
            value = value.Replace("{2}", "{1}");
            value = value.Replace("{3}", "{2}");
            
            try
            {
                // For a duplicate key the first value stays and the later one is logged.
                _strings.Add(key, value);
            }
            catch (ArgumentException)
            {
                Debug.LogError("An element with Key: " + key + " already exists.");
            }

            // Cache the value that tells the language used now
            _currentLanguage = newLanguage;

            // Update view language value just in case this was not called via Editor
            language = newLanguage;

            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }
    }

    // This implementation is far from being an optimal HashTable usage but it's enough for these purposes
    // since hashtables are just dictionaries holding objects.
    public string GetString(string key)
    {
        // A missing key returns the key itself, so untranslated text shows the key.
        if (this._strings != null)
        {
            if (this._strings.ContainsKey(key))
                return _strings[key];
        }
        return key;
    }

    public string GetFormattedString(string key, params string[] replaceStrings)
    {
        // Each argument is also looked up as a key, so literals pass through unless they happen to
        // be keys. For example, with K = "Score {1}" in the file, GetFormattedString("K", "5")
        // gives "Score 5".
        string formatted = GetString(key);

        List<string> values = new List<string>();
        for (int i = 0; i < replaceStrings.Length; i++)
        {
            values.Add(GetString(replaceStrings[i]));
        }

        // string.Format throws FormatException when the text uses a placeholder index beyond the
        // arguments given.
        formatted = string.Format(formatted, values.ToArray());

        return formatted;
    }

    public string GetStringAndReplaceOccurences(string key, string toBeReplaced, string toReplaceWith)
    {
        string stringToReadAndReplace = GetString(key);
        stringToReadAndReplace = stringToReadAndReplace.Replace(toBeReplaced, toReplaceWith);
        return stringToReadAndReplace;
    }

    public Font GetCurrentFontFamily()
    {
        if (AlternativeFontUsed())
        {
            return _fallbackFont;
        }
        else
        {
            return _driveAheadFont;
        }
    }

    public bool AlternativeFontUsed()
    {
        if (language == Languages.Russian ||
            language == Languages.Japanese ||
            language == Languages.Vietnamese ||
            language == Languages.Turkish ||
            language == Languages.Polish ||
            language == Languages.ChineseSimplified ||
            language == Languages.ChineseTraditional)
        {
            return true;
        }
        return false;
    }

    public bool RightToLeftReadingOrder()
    {
        return false;
    }

    public Languages GetCurrentLanguage()
    {
        return _currentLanguage;
    }

    public TimeSpan GetUtcOffset()
    {
        // Offset of the device's local time zone at the current moment, so daylight saving is
        // included when in effect.
        TimeSpan utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        Debug.Log("utcOffset " + utcOffset);
        return utcOffset;
    }

    /**
     * Loads all languages in editor, executed only when debug is enabled
     */
    private void TestAllLanguages()
    {

        // Runs only in debug builds. It loads every enum value in order, each load replacing the
        // previous strings.
        if (!Debug.isDebugBuild)
            return;
        
        foreach (Languages item in Enum.GetValues(typeof(Languages)))
        {
            LoadLanguage(item.ToString());
        }
    
    }

    /**
     * Measures how long loading a language takes, in milliseconds
     */
    
    public float TestPerformance()
    {
        float startSeconds = Time.realtimeSinceStartup;
        
        LoadLanguage("Finnish");

        float endSeconds = Time.realtimeSinceStartup;
        float msec = (endSeconds - startSeconds) * 1000;

        return msec;

    }

    void PrintTranslationsToFile(Languages language, string filename) 
    {
        LoadLanguage(language.ToString());

        // Write the results to a file; works both in editor and device
        Debug.Log("Printing " + language.ToString() + " translations to a text file @ " + filename);
        // File.CreateText overwrites an existing file.
        StreamWriter sw = File.CreateText(filename);
        sw.WriteLine("DriveAhead translations for " + language.ToString() + "\n");

        // Because of the way hash values are generated, we have to access it directly
        Dictionary<string, string>.KeyCollection keys = _strings.Keys;
        foreach (string key in keys)
        {
            string value = GetStringAndReplaceOccurences(key, "\n", " ");

            sw.WriteLine(value);
        }
        sw.Close();
    }

    /// <summary>
    /// Returns the enum member after the current one. When wrapping, ChineseSimplified is returned,
    /// so None is skipped.
    /// </summary>
    public Languages GetNextLanguage()
    {
        bool doNext = false;
        foreach (LocalizationManager.Languages item in Enum.GetValues(typeof(LocalizationManager.Languages)))
        {
            // Return the next listed language after the current language
            if (doNext)
                return item;

            // Mark the current language
            if (item == _currentLanguage)
                doNext = true;
        }

        // Wrap around when the current language is last
        return Languages.ChineseSimplified;
    }
}
