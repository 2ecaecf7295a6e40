//-----------------[CAnalyticReportData]----------------------//
//The base of every report: each kind holds its own fields, and CAnalyticReportRule's Report* turns it into a hit
public abstract class CAnalyticReportData
{
}
