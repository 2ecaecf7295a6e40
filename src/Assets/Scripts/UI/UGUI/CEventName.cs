/*
 * Holds data for one event entry: a button, a name label, display strings, and related task
 * strings with integer percentages.
 */
using UnityEngine;
using UnityEngine.UI;

public class CEventName : MonoBehaviour 
{
    public CUGUIButton button;
    public Text eventName;
    public string id;
    public string Tab;
    public string Title;
    public string Time;
    public string Content;
    public string Button;

    public string[] TaskRelated;
    public int[] TaskRelatedPercent;
    
}
