/*
 * Keeps one localisation table as a static key-to-value map, parsed from a JSON config chosen by
 * language, and saves the chosen language through CUserCache. LoadKey loads the table lazily and
 * falls back to the key itself. Registered CUGUITextUtility objects can be re-localised together
 * after a switch.
 */
using UnityEngine;
using System.Collections.Generic;
using JCore.MiniJSON;
using MOBA;

public class CLanguageManager
{
    public static ELanguage defaultLanguage = ELanguage.EN;
    private static Dictionary<string, object> dicLanguage = new Dictionary<string, object>();
    private static List<CUGUITextUtility> listLocalize = new List<CUGUITextUtility>();

    public static void LoadDefaultLanguage()
    {
        LoadLanguage(CUserCache.GetDefaultLanguage());
    }

    public static void LoadLanguage(ELanguage language)
    {
		if(dicLanguage==null){
			dicLanguage = new Dictionary<string, object>();
		}else{
			dicLanguage.Clear();
		}

		// The key uses the lower-cased enum name, so ELanguage.EN reads "Configs/Localization/en".
		string configKey = "Configs/Localization/" + language.ToString().ToLower();
        string configText = CDlcUtility.GetConfig(configKey);
        // If the config is missing, the table stays cleared, but the language is still recorded
        // and saved below.
        if (configText != null)
        {
            // The as cast yields null when the JSON top level is not an object. IsLanguageLoaded
            // and LoadKey both handle null.
            dicLanguage = Json.Deserialize(configText) as Dictionary<string, object>;
        }

        defaultLanguage = language;
		CUserCache.SetDefaultLanguage (defaultLanguage);
    }

	public static string LoadKey(string key)
	{
		// An empty table counts as not loaded, so when a language file is missing or empty, every
		// lookup reloads it.
		if(IsLanguageLoaded()==false){
			LoadLanguage (CUserCache.GetDefaultLanguage ());
		}

		if (dicLanguage != null) {
			if (dicLanguage.ContainsKey (key) == true) {
				if(dicLanguage [key]!=null)
				{
					return dicLanguage [key].ToString ();
				}
				else{
					return key;
				}
			}
		}

        return key;
    }
    
    public static bool IsLanguageLoaded()
    {
        if (dicLanguage == null || dicLanguage.Count == 0)
        {
            return false;
        }
        return true;
    }

    public static void AddLocalize(CUGUITextUtility localize)
    {
        listLocalize.Add(localize);
    }

    public static void RemoveLocalize(CUGUITextUtility localize)
    {
        listLocalize.Remove(localize);
    }

    public static void RemoveAllLocalize()
    {
        listLocalize.Clear();
    }

    /// <summary>
    /// Only re-applies text on each registered object. Call it after LoadLanguage so the new table
    /// is used.
    /// </summary>
    public static void RefreshLocalize()
    {
        for (int i = 0; i < listLocalize.Count; i++)
        {
            listLocalize[i].LocalizeText(false);
        }
    }
}
