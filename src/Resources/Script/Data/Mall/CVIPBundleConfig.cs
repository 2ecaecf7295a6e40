/*
 * Holds the list of VIP bundle entries, and the list stays null until assigned through
 * VIPDataList.
 */
using System.Collections.Generic;

public class CVIPBundleConfig
{

    private List<CVIPBundleData> m_VIPDataList;

    public CVIPBundleConfig()
    {

    }

    public List<CVIPBundleData> VIPDataList
    {
        get
        {
            return m_VIPDataList;
        }
        set 
        {
            m_VIPDataList = value;
        }
    }
}
