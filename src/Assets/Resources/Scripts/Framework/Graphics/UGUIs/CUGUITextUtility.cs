/*
 * Localizes a Text component through CLanguageManager and can reveal its string one character at a
 * time. Awake remembers the authored text; Start registers with the language manager, loads a
 * default language if none is loaded, and replaces the text with the translation of that string,
 * which becomes the lookup key. Disabling restores the authored text and re-enabling reapplies the
 * last translation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUGUITextUtility : MonoBehaviour
{
    public bool isAutoTyping;
    public float totalTimeAutoTyping;

    private Text text;
    private string key;
    private string defaultText;
    private string localizeText;
    private bool isInited;
    public bool isLocalization = true;
    
    private float characterDelay;
    private string autoTypingText;

    private void Awake()
    {
        if (isLocalization || isAutoTyping)
        {
            if (text == null)
            {
                text = GetComponent<Text>();
                if (text != null)
                {
                    defaultText = text.text;
                }
            }
        }
    }

    private void OnEnable()
    {
        if (isLocalization || isAutoTyping)
        {
            if (isInited)
            {
                text.text = localizeText;
            }
        }
    }

    private void OnDisable()
    {
        if (isLocalization || isAutoTyping)
        {
            if (text != null)
            {
                text.text = defaultText;
            }
        }
    }

    private void Start()
    {
        if (isLocalization)
        {    
            CLanguageManager.AddLocalize(this);
            
            if (!CLanguageManager.IsLanguageLoaded())
            {
                CLanguageManager.LoadDefaultLanguage();
            }

            LocalizeText();
        }

        if (isAutoTyping)
        {
            AutoTyping();
        }
    }

    public void Text(string content)
    {
        text.text = content;
    }

    /// <summary>
    /// The first call caches the current text as the key, so later calls look up the same key even
    /// once the text shows a translation.
    /// </summary>
    public void LocalizeText(bool isForce = false)
    {
        if (isLocalization || isForce)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = text != null ? text.text : string.Empty;
            }

            if (text == null)
            {
                return;
            }

            text.text = CLanguageManager.LoadKey(key);
            localizeText = text.text;
            isInited = true;
        }
    }
    
    /// <summary>
    /// A positive seconds overrides totalTimeAutoTyping. The delay per character is the total
    /// divided by the length: 2 seconds over 40 characters gives 0.05 seconds each. The coroutine
    /// runs on the Text component, so it stops if that object is deactivated.
    /// </summary>
    public void AutoTyping(float seconds = -1)
    {
        if (seconds > 0)
        {
            totalTimeAutoTyping = seconds;
        }

        if (totalTimeAutoTyping > 0)
        {
            if (text == null)
            {
                text = GetComponent<Text>();
                defaultText = text.text;
            }

            autoTypingText = text.text;
            characterDelay = totalTimeAutoTyping / autoTypingText.Length;
            text.StartCoroutine(TypingText(text, autoTypingText, characterDelay));
        }
    }
    
    IEnumerator TypingText(Text textElement, string text, float characterDelay)
    {
        textElement.text = string.Empty;
        for (int i = 0; i < text.Length; i++)
        {
            textElement.text += text[i];
            yield return new WaitForSeconds(characterDelay);
        }
    }
}
