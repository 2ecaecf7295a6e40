/*
 * Holds one VIP bundle's id and point value, filled from a parsed JSON dictionary on construction.
 * SaveJson writes the fields back into a private dictionary.
 */
using System.Collections.Generic;

public class CVIPBundleData
{
    // this space is used for JSON
	private Dictionary<string, object> m_JsonData;
    // global
    private string m_ID;
    private int m_VIPPoint;
	

    public CVIPBundleData(Dictionary<string, object> data)
    {
        LoadJson(data);
    }
    public string ID
    {
        get
        {
            return m_ID;
        }
        set 
        {
            m_ID = value;
        }
    }
    public int VIPPoint
    {
        get
        {
            return m_VIPPoint;
        }
        set 
        {
            m_VIPPoint = value;
        }
    }

    public void SaveJson()
    {
        if (m_JsonData == null)
            m_JsonData = new Dictionary<string, object>();
        m_JsonData.Clear();
        m_JsonData["_ID"] = m_ID;
        m_JsonData["VIPPoint"] = m_VIPPoint;
    }

    public void LoadJson(Dictionary<string, object> data)
    {
        // Missing or null keys leave the field unchanged. VIPPoint goes through ToString and
        // int.Parse, so a boxed 50L becomes 50, while text such as "1.5" throws.
        if (data.ContainsKey("_ID") && data["_ID"] != null)
            m_ID = data["_ID"].ToString();
        if (data.ContainsKey("VIPPoint") && data["VIPPoint"] != null)
            m_VIPPoint = int.Parse(data["VIPPoint"].ToString());
    }
}
