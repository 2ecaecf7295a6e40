using System;
using System.Collections.Generic;
using MOBA;

//-----------------[CAnalyticReportManager]----------------------//
//The report queue: callers add a (report action, report data) pair to the two lists, CAnalyticReportHandler takes them from the end on a timer and runs them
public class CAnalyticReportManager
{
    private static CAnalyticReportManager s_Instance = null;

    public static CAnalyticReportManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CAnalyticReportManager();
            }
            return s_Instance;
        }
    }

    private List<Action<CAnalyticReportData>> m_AnalyticReportActionList;
    private List<CAnalyticReportData> m_AnalyticReportDataList;
    private CAnalyticReportRule m_AnalyticReportRule;

    private CAnalyticReportManager()
    {
        m_AnalyticReportActionList = new List<Action<CAnalyticReportData>>();
        m_AnalyticReportDataList = new List<CAnalyticReportData>();

        // Google Analytics is the only analytics service the game reports to
        m_AnalyticReportRule = new CGAReportRule(EAnalyticType.GoogleAnalytics);
    }

    // The report actions, index for index with AnalyticReportDataList.
    public List<Action<CAnalyticReportData>> AnalyticReportActionList
    {
        get { return m_AnalyticReportActionList; }
    }

    // The report data, index for index with AnalyticReportActionList.
    public List<CAnalyticReportData> AnalyticReportDataList
    {
        get { return m_AnalyticReportDataList; }
    }

    public CAnalyticReportRule AnalyticReportRule
    {
        get { return m_AnalyticReportRule; }
    }
}
