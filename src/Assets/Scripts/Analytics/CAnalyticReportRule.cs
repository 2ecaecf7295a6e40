/*
 * Every concrete rule holds the EAnalyticType it reports as and must implement all of the members
 * below. Those members are the two LogEvent forms: one from loose category, action, label and
 * value, one from a prepared EventHitBuilder. Alongside them are DoDispatchHits and the Report
 * methods, each taking one CAnalyticReportData.
 */
using MOBA;

// The base of the rules that turn the queued reports into hits of one analytics service (CGAReportRule for Google Analytics).
// CAnalyticReportHandler runs each queued Report* with its data, replays saved events through LogEvent and flushes with DoDispatchHits.
public abstract class CAnalyticReportRule
{
    /// <summary>
    /// Set only by the constructor here; subclasses read it to know which service they report to.
    /// </summary>
    protected EAnalyticType m_AnalyticType;

    /// <summary>
    /// Protected, so only a subclass can build a rule, passing its own analytic type.
    /// </summary>
    protected CAnalyticReportRule(EAnalyticType analyticType)
    {
        m_AnalyticType = analyticType;
    }

    /// <summary>
    /// Builds and logs one event from its parts; value is a long, so fractional amounts have to be
    /// converted by the caller.
    /// </summary>
    public abstract void LogEvent(string eventCategory, string eventAction, string eventLabel, long value);
    /// <summary>
    /// Takes an event that has already been built, so a saved event can be logged again unchanged.
    /// </summary>
    public abstract void LogEvent(EventHitBuilder builder);
    public abstract void DoDispatchHits();

    /// <summary>
    /// Each Report method gets the whole report data and picks the fields it needs. A new kind of
    /// report must be added here and in every subclass, since a subclass that leaves an abstract
    /// member out does not compile.
    /// </summary>
    public abstract void ReportGameMode(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinInReward(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinInExchange(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinInGetEvent(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinOutPurchaseSkillPoint(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinOutPurchaseShopDetail(CAnalyticReportData analyticReportData);
    public abstract void ReportCharacter(CAnalyticReportData analyticReportData);
    public abstract void ReportCharSoulStonePurchase(CAnalyticReportData analyticReportData);
    public abstract void ReportCharSoulStoneSummon(CAnalyticReportData analyticReportData);
    public abstract void ReportCharSoulStoneStarUp(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionAccountLvUp(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionCharLvUp(CAnalyticReportData analyticReportData);
    public abstract void ReportActionAPMove(CAnalyticReportData analyticReportData);
    public abstract void ReportActionAPCastFury(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionCharPromote(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionCharStarUp(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionSkillsLvUp(CAnalyticReportData analyticReportData);
    public abstract void ReportLotteryPurchaseType(CAnalyticReportData analyticReportData);
    public abstract void ReportProgressionArenaUpgrade(CAnalyticReportData analyticReportData);
    public abstract void ReportEnergyOutUse(CAnalyticReportData analyticReportData);
    public abstract void ReportCoinOutCollectDailySignIn(CAnalyticReportData analyticReportData);
    public abstract void ReportAccountDailyLogin(CAnalyticReportData analyticReportData);
    public abstract void ReportAccountPlayTime(CAnalyticReportData analyticReportData);
    public abstract void ReportCrusadeWSR(CAnalyticReportData analyticReportData);
    public abstract void ReportCrusadePurchase(CAnalyticReportData analyticReportData);
    public abstract void ReportCrusadeCoinOutPurchaseShopDetail(CAnalyticReportData analyticReportData);
    public abstract void ReportIAPPackage(CAnalyticReportData analyticReportData);
}
