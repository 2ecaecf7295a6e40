/*
 * Pairs an attribute name with an unsigned 16-bit scale read from a dictionary; missing keys leave
 * the earlier values, which on a fresh object are a null name and a scale of 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  屬性倍率
/// </summary>
public class JAttributeScale
{
    private string m_strAttribute;
    private ushort m_nScale;

    /************************************************************************/
    /* Functions                                                            */
    /************************************************************************/

    /// <summary>
    ///  建構
    /// </summary>
    public JAttributeScale()
    {
    }

    public string Attribute
    {
        get
        {
            return m_strAttribute;
        }
    }
    public ushort Scale
    {
        get
        {
            return m_nScale;
        }
    }

    /// <summary>
    ///  讀取JSON
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Attribute"))
        {
            m_strAttribute = data["Attribute"].ToString();
        }
        if (data.ContainsKey("Scale"))
        {
            // ushort.Parse throws for negative numbers or values above 65535, such as "-1" or
            // "70000".
            m_nScale = ushort.Parse(data["Scale"].ToString());
        }
    }
}
