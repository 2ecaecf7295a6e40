/*
 * Parses animation event definitions from a JSON config into a shared static list and looks them
 * up by clip name. Load builds a path under Configs/AnimationEvents/ and reads the text through
 * CDlcUtility.GetConfig, which tries the DLC manager first and then Resources. Parse turns each
 * entry into an AnimationClipEvent holding ready-made Unity AnimationEvent objects. Each Parse
 * call appends to the list and never clears it, so loading the same file twice stores duplicates,
 * and GetAnimationClipEvent returns the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using JCore;
using JCore.MiniJSON;
using System;

public static class CAnimationClipEventUtility
{
    public static List<AnimationClipEvent> ListAnimationEvents = new List<AnimationClipEvent>();
    public static void Load(string path)
    {
        // For example, "Hero" becomes "Configs/AnimationEvents/Hero", which is resolved without an
        // extension here.
        path = "Configs/AnimationEvents/" + path;
        Parse(CDlcUtility.GetConfig(path));
    }

    public static void Parse(string content)
    {
        string key = string.Empty;
        // A failed cast or a missing required key throws and lands in the catch below, but clips
        // appended before the failure stay in the list.
        try
        {

            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(content);

            List<object> betConfigs = (List<object>)dict["AnimationEvents"];

            foreach (object betConfig in betConfigs)
            {
                Dictionary<string, object> BetSetting = (Dictionary<string, object>)betConfig;
                AnimationClipEvent item = new AnimationClipEvent();
                item.AnimationClipName = (string)BetSetting["AnimationClip"];
                List<object> betLevels = (List<object>)BetSetting["Events"];
                item.Events = new List<AnimationEvent>();
                foreach (object level in betLevels)
                {
                    Dictionary<string, object> levelParam = (Dictionary<string, object>)level;
                    AnimationEvent animationEvent = new AnimationEvent();
                    animationEvent.functionName = (string)levelParam["Function"];
                    // Time must be a JSON string, not a number, or the string cast throws;
                    // InvariantCulture makes "0.5" parse the same on every device locale.
                    animationEvent.time = float.Parse((string)levelParam["Time"], System.Globalization.CultureInfo.InvariantCulture);
                    if (levelParam.ContainsKey("Float"))
                    {
                        animationEvent.floatParameter = float.Parse((string)levelParam["Float"], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // Int is read through ToString, so it may be a JSON number or a numeric
                    // string, unlike Float and Time.
                    if (levelParam.ContainsKey("Int"))
                    {
                        animationEvent.intParameter = int.Parse(levelParam["Int"].ToString());
                    }
                    if (levelParam.ContainsKey("String"))
                    {
                        animationEvent.stringParameter = (string)levelParam["String"];
                    }

                    item.Events.Add(animationEvent);
                }
                // The list is only appended to, so clips from earlier Load calls are kept.
                ListAnimationEvents.Add(item);
            }

        }
        catch (Exception e)
        {
            Debug.LogError("Exception when parsing: " + e + " current key " + key);
        }
    }

    /// <summary>
    /// Linear scan with exact, case-sensitive name matching; returns null when no clip matches.
    /// </summary>
    public static AnimationClipEvent GetAnimationClipEvent(string animationClipName)
    {
        for (int i = 0; i < ListAnimationEvents.Count; i++)
        {
            if (ListAnimationEvents[i].AnimationClipName == animationClipName)
            {
                return ListAnimationEvents[i];
            }
        }
        return null;
    }
}

/// <summary>
/// Plain data holder pairing a clip name with the events parsed for it.
/// </summary>
public class AnimationClipEvent
{
    public string AnimationClipName;
    public List<AnimationEvent> Events;
}
