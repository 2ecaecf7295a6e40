/*
 * Forwards game analytics to a GoogleAnalyticsV3 component on the scene object named GAInit. The
 * constructor finds that component, writes one build-config tracking ID to all three platform
 * codes and calls StartAwake. Every forwarding method checks the stored component first and does
 * nothing if it was not found. Each Report override casts the generic report data to its own
 * subtype and builds an EventHitBuilder. The builder gets a category, an action, usually a label
 * and value, and numbered custom dimensions and metrics, and is then sent through LogEvent.
 * DoDispatchHits flushes queued hits through DispatchHits.
 */
using System;
using System.Collections.Generic;
using MOBA;
using UnityEngine;

public class CGAReportRule : CAnalyticReportRule
{
    private List<string> paramsList;
    /// <summary>
    /// This stays null when GAInit or its GoogleAnalyticsV3 component is absent. In that case every
    /// call on this class quietly does nothing.
    /// </summary>
    private GoogleAnalyticsV3 googleAnalytics;

    /// <summary>
    /// GameObject.Find only sees active objects present at call time, so GAInit must already exist
    /// when this rule is constructed. paramsList is created before the lookup, so it exists even on
    /// the early return.
    /// </summary>
    public CGAReportRule(EAnalyticType analyticType) : base(analyticType)
    {
        paramsList = new List<string>();

        GameObject go = GameObject.Find("GAInit");
        if(go == null)
        {
            Debug.LogError("[CGAReportRule] Error message - JServerInit not found");
            return;
        }

        // This local shadows the field. The field is assigned only inside the branch below, so a
        // GAInit object without the component leaves it null and logs no error.
        GoogleAnalyticsV3 googleAnalytics = go.GetComponent<GoogleAnalyticsV3>();
        if(googleAnalytics != null)
        {
            this.googleAnalytics = googleAnalytics;

            // The same ID goes to the Android, iOS and other-platform codes before StartAwake
            // runs, so the component starts with them already set.
            this.googleAnalytics.androidTrackingCode = _BuildConfig.ANALYTIC_TRACKING_ID;
            this.googleAnalytics.IOSTrackingCode = _BuildConfig.ANALYTIC_TRACKING_ID;
            this.googleAnalytics.otherTrackingCode = _BuildConfig.ANALYTIC_TRACKING_ID;

            this.googleAnalytics.StartAwake();
        }
    }

    /// <summary>
    /// Sends queued hits immediately. Nothing happens when the component was not found.
    /// </summary>
    public void DispatchHits()
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.DispatchHits();
        }
    }

    /// <summary>
    /// Session start and stop pass straight to the component. The caller decides when each session
    /// begins and ends.
    /// </summary>
    public void StartSession()
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.StartSession();
        }
    }

    public void StopSession()
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.StopSession();
        }
    }

    /// <summary>
    /// Both LogScreen overloads forward either a plain title or a prepared builder, behind the same
    /// null check.
    /// </summary>
    public void LogScreen(string title)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogScreen(title);
        }
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogScreen(builder);
        }
    }

    /// <summary>
    /// Overrides the base rule's event entry point with the four plain fields. The Report methods
    /// below use the builder overload instead.
    /// </summary>
    public override void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
        }
    }

    /// <summary>
    /// Every Report override in this class ends here, so a missing component drops all of them.
    /// </summary>
    public override void LogEvent(EventHitBuilder builder)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogEvent(builder);
        }
    }

    /// <summary>
    /// The exception and timing overloads follow the same pattern: forward to the component, or do
    /// nothing when it is null.
    /// </summary>
    public void LogException(string exceptionDescription, bool isFatal)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogException(exceptionDescription, isFatal);
        }
    }

    public void LogException(ExceptionHitBuilder builder)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogException(builder);
        }
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogTiming(timingCategory, timingInterval, timingName, timingLabel);
        }
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        if(googleAnalytics != null)
        {
            googleAnalytics.LogTiming(builder);
        }
    }

    public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {

    }

    public void LogSocial(SocialHitBuilder builder)
    {
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
    }

    public void SetCustomDimension(int dimensionNumber, string value)
    {
    }

    public void SetCustomMetric(int metricNumber, string value)
    {
    }

    /// <summary>
    /// The base class calls this to flush hits, and it forwards to DispatchHits.
    /// </summary>
    public override void DoDispatchHits()
    {
        DispatchHits();
    }

    /// <summary>
    /// The direct cast throws InvalidCastException when a different CAnalyticReportData subclass is
    /// passed. The null check only returns early for a null argument. Every Report method below
    /// uses this cast-then-check pattern.
    /// </summary>
    public override void ReportGameMode(CAnalyticReportData analyticReportData)
    {
        CGameModeReportData reportData = (CGameModeReportData)analyticReportData;
        if(reportData == null) return;

        // Slots 3, 4 and 5 carry AccountLevel, TrackingID and VIPLevel in every Report method
        // here. Other slots also keep one meaning across methods: dimension 1 is NodeID, 2 is a
        // character ID, 11 is an item ID and 16 is AccountID. Metric 4 is Coin and metric 5 is
        // Diamond. A new report should reuse these numbers.
        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(reportData.GameMode).SetEventAction(reportData.WinOrLose).SetEventLabel(reportData.Label).SetEventValue(reportData.PlayTime)
                                                       .SetCustomDimension(1, reportData.NodeID)
                                                       .SetCustomDimension(2, reportData.CharactersID)
                                                       .SetCustomDimension(3, reportData.AccountLevel)
                                                       .SetCustomDimension(4, reportData.TrackingID)
                                                       .SetCustomDimension(5, reportData.VIPLevel)
                                                       ;

        // Equals is called on Label, so a null Label throws NullReferenceException here before
        // anything is logged.
        if(!reportData.Label.Equals(String.Empty)) builder.SetEventLabel(reportData.Label);

        LogEvent(builder);
    }

    /// <summary>
    /// Category is CoinIn, action is Reward, label is GameMode and value is CoinQuantity. Only the
    /// three shared dimensions are added.
    /// </summary>
    public override void ReportCoinInReward(CAnalyticReportData analyticReportData)
    {
        CCoinInRewardReportData reportData = (CCoinInRewardReportData)analyticReportData;
        if(reportData == null) return;

        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(reportData.CoinIn).SetEventAction(reportData.Reward).SetEventLabel(reportData.GameMode).SetEventValue(reportData.CoinQuantity)
                                                       .SetCustomDimension(3, reportData.AccountLevel)
                                                       .SetCustomDimension(4, reportData.TrackingID)
                                                       .SetCustomDimension(5, reportData.VIPLevel)
                                                       ;
        LogEvent(builder);
    }

    /// <summary>
    /// Metric 5 carries the Diamond amount, the same slot ReportLotteryPurchaseType uses for
    /// Diamond.
    /// </summary>
    public override void ReportCoinInExchange(CAnalyticReportData analyticReportData)
    {
        CCoinInExchangeReportData reportData = (CCoinInExchangeReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CoinIn).SetEventAction(reportData.Exchange).SetEventLabel(reportData.ExchangeDetail).SetEventValue(reportData.CoinQuantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomMetric(5, reportData.Diamond)
                                      );
    }

    /// <summary>
    /// Dimension 6 holds EventID, a slot no other report in this class sets.
    /// </summary>
    public override void ReportCoinInGetEvent(CAnalyticReportData analyticReportData)
    {
        CCoinInGetEventReportData reportData = (CCoinInGetEventReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CoinIn).SetEventAction(reportData.GetEvent).SetEventLabel(reportData.EventDetail).SetEventValue(reportData.CoinQuantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(6, reportData.EventID)
                                      );
    }

    /// <summary>
    /// Label is SkillPoints and value is CoinQuantity. No dimension beyond the shared three is
    /// added.
    /// </summary>
    public override void ReportCoinOutPurchaseSkillPoint(CAnalyticReportData analyticReportData)
    {
        CCoinOutPurchaseSkillPointReportData reportData = (CCoinOutPurchaseSkillPointReportData)analyticReportData;
        if(reportData == null) return;

        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(reportData.CoinOut).SetEventAction(reportData.Purchase).SetEventLabel(reportData.SkillPoints).SetEventValue(reportData.CoinQuantity)
                                                       .SetCustomDimension(3, reportData.AccountLevel)
                                                       .SetCustomDimension(4, reportData.TrackingID)
                                                       .SetCustomDimension(5, reportData.VIPLevel)
                                                       ;
        LogEvent(builder);
    }

    /// <summary>
    /// Dimension 11 holds the purchased ItemID. ReportCharSoulStonePurchase and
    /// ReportCrusadeCoinOutPurchaseShopDetail use the same slot, and ReportProgressionCharPromote
    /// fills it with ItemsID.
    /// </summary>
    public override void ReportCoinOutPurchaseShopDetail(CAnalyticReportData analyticReportData)
    {
        CCoinOutPurchaseShopDetailReportData reportData = (CCoinOutPurchaseShopDetailReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CoinOut).SetEventAction(reportData.Purchase).SetEventLabel(reportData.ShopDetail).SetEventValue(reportData.CoinQuantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(11, reportData.ItemID)
                                      );
    }

    /// <summary>
    /// Dimensions 7, 8 and 9 carry the character's level, grade and star. These match the slots
    /// used by the level-up, promote and star-up reports.
    /// </summary>
    public override void ReportCharacter(CAnalyticReportData analyticReportData)
    {
        CCharacterReportData reportData = (CCharacterReportData)analyticReportData;
        if(reportData == null) return;

        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(reportData.CharacterID).SetEventAction(reportData.WinOrLose).SetEventLabel(reportData.GameMode).SetEventValue(reportData.PlayTime)
                                                       .SetCustomDimension(1, reportData.NodeID)
                                                       .SetCustomDimension(3, reportData.AccountLevel)
                                                       .SetCustomDimension(4, reportData.TrackingID)
                                                       .SetCustomDimension(5, reportData.VIPLevel)
                                                       .SetCustomDimension(7, reportData.CharacterLevel)
                                                       .SetCustomDimension(8, reportData.CharacterGrade)
                                                       .SetCustomDimension(9, reportData.CharacterStar)
                                                       ;
        // Dimension 10 is added only when Side is non-empty. A null Side throws on Equals.
        if(!reportData.Side.Equals(String.Empty)) builder.SetCustomDimension(10, reportData.Side);

        LogEvent(builder);
    }

    /// <summary>
    /// Metrics 1, 2 and 4 carry ArenaCoin, CrusadeCoin and Coin. ReportProgressionArenaUpgrade uses
    /// the same slots 1 and 4 for ArenaCoin and Coin.
    /// </summary>
    public override void ReportCharSoulStonePurchase(CAnalyticReportData analyticReportData)
    {
        CCharSoulStonePurchaseReportData reportData = (CCharSoulStonePurchaseReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CharSoulStoneID).SetEventAction(reportData.Purchase).SetEventLabel(reportData.ShopDetail).SetEventValue(reportData.Quantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(11, reportData.ItemID)
                                      .SetCustomMetric(1, reportData.ArenaCoin)
                                      .SetCustomMetric(2, reportData.CrusadeCoin)
                                      .SetCustomMetric(4, reportData.Coin)
                                      );
    }

    /// <summary>
    /// Label is StarLevel and value is the stone Quantity. Dimension 2 takes CharID here, the slot
    /// ReportGameMode fills with CharactersID.
    /// </summary>
    public override void ReportCharSoulStoneSummon(CAnalyticReportData analyticReportData)
    {
        CCharSoulStoneSummonReportData reportData = (CCharSoulStoneSummonReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CharSoulStoneID).SetEventAction(reportData.Summon).SetEventLabel(reportData.StarLevel).SetEventValue(reportData.Quantity)
                                      .SetCustomDimension(2, reportData.CharID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(9, reportData.CharStar)
                                      );
    }

    /// <summary>
    /// Same field layout as ReportCharSoulStoneSummon, but the action comes from StarUp instead of
    /// Summon.
    /// </summary>
    public override void ReportCharSoulStoneStarUp(CAnalyticReportData analyticReportData)
    {
        CCharSoulStoneStarUpReportData reportData = (CCharSoulStoneStarUpReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CharSoulStoneID).SetEventAction(reportData.StarUp).SetEventLabel(reportData.StarLevel).SetEventValue(reportData.Quantity)
                                      .SetCustomDimension(2, reportData.CharID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(9, reportData.CharStar)
                                      );
    }

    /// <summary>
    /// AccountID is sent as the label here, as in the daily-login, play-time and crusade WSR
    /// reports. The crusade purchase, crusade shop and IAP reports put it in dimension 16 instead.
    /// </summary>
    public override void ReportProgressionAccountLvUp(CAnalyticReportData analyticReportData)
    {
        CProgressionAccountLvUpReportData reportData = (CProgressionAccountLvUpReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ProgressionAccount).SetEventAction(reportData.LevelUp).SetEventLabel(reportData.AccountID).SetEventValue(reportData.Value)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      );
    }

    /// <summary>
    /// No label or value is set. The new character level reaches the hit only through dimension 7.
    /// </summary>
    public override void ReportProgressionCharLvUp(CAnalyticReportData analyticReportData)
    {
        CProgressionCharLvUpReportData reportData = (CProgressionCharLvUpReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ProgressionChar).SetEventAction(reportData.LevelUp)
                                      .SetCustomDimension(2, reportData.CharID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(7, reportData.CharLevel)
                                      );
    }

    /// <summary>
    /// Value is the action count and metric 3 holds PlayTime. ReportActionAPCastFury uses exactly
    /// this layout.
    /// </summary>
    public override void ReportActionAPMove(CAnalyticReportData analyticReportData)
    {
        CActionAPMoveReportData reportData = (CActionAPMoveReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ActionAP).SetEventAction(reportData.Move).SetEventLabel(reportData.GameMode).SetEventValue(reportData.NumOfAction)
                                      .SetCustomDimension(1, reportData.NodeID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomMetric(3, reportData.PlayTime)
                                      );
    }

    /// <summary>
    /// Differs from ReportActionAPMove only in taking the action from CastFury.
    /// </summary>
    public override void ReportActionAPCastFury(CAnalyticReportData analyticReportData)
    {
        CActionAPCastFuryReportData reportData = (CActionAPCastFuryReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ActionAP).SetEventAction(reportData.CastFury).SetEventLabel(reportData.GameMode).SetEventValue(reportData.NumOfAction)
                                      .SetCustomDimension(1, reportData.NodeID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomMetric(3, reportData.PlayTime)
                                      );
    }

    /// <summary>
    /// No label or value is set. Grade goes to dimension 8, the items to dimension 11 and the Coin
    /// spent to metric 4.
    /// </summary>
    public override void ReportProgressionCharPromote(CAnalyticReportData analyticReportData)
    {
        CProgressionCharPromoteReportData reportData = (CProgressionCharPromoteReportData)analyticReportData;
        if(reportData == null) return;

        EventHitBuilder builder = new EventHitBuilder().SetEventCategory(reportData.ProgressionChar).SetEventAction(reportData.Promote)
                                                       .SetCustomDimension(2, reportData.CharID)
                                                       .SetCustomDimension(3, reportData.AccountLevel)
                                                       .SetCustomDimension(4, reportData.TrackingID)
                                                       .SetCustomDimension(5, reportData.VIPLevel)
                                                       .SetCustomDimension(8, reportData.CharGrade)
                                                       .SetCustomDimension(11, reportData.ItemsID)
                                                       .SetCustomMetric(4, reportData.Coin)
                                                       ;
        LogEvent(builder);
    }

    /// <summary>
    /// No label or value is set. The star count travels only in dimension 9.
    /// </summary>
    public override void ReportProgressionCharStarUp(CAnalyticReportData analyticReportData)
    {
        CProgressionCharStarUpReportData reportData = (CProgressionCharStarUpReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ProgressionChar).SetEventAction(reportData.StarUp)
                                      .SetCustomDimension(2, reportData.CharID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(9, reportData.CharStar)
                                      );
    }

    /// <summary>
    /// SkillID is the label, and the skill level uses dimension 12, which no other report here
    /// sets. Coin spent goes to metric 4.
    /// </summary>
    public override void ReportProgressionSkillsLvUp(CAnalyticReportData analyticReportData)
    {
        CProgressionSkillsLvUpReportData reportData = (CProgressionSkillsLvUpReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ProgressionSkills).SetEventAction(reportData.LevelUp).SetEventLabel(reportData.SkillID)
                                      .SetCustomDimension(2, reportData.CharID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(12, reportData.SkillLevel)
                                      .SetCustomMetric(4, reportData.Coin)
                                      );
    }

    /// <summary>
    /// No label or value is set. Coin and Diamond go to metrics 4 and 5.
    /// </summary>
    public override void ReportLotteryPurchaseType(CAnalyticReportData analyticReportData)
    {
        CLotteryPurchaseTypeReportData reportData = (CLotteryPurchaseTypeReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.Lottery).SetEventAction(reportData.PurchaseType)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomMetric(4, reportData.Coin)
                                      .SetCustomMetric(5, reportData.Diamond)
                                      );
    }

    /// <summary>
    /// UpgradeID is the label and dimension 13 carries the upgrade level. No event value is set.
    /// </summary>
    public override void ReportProgressionArenaUpgrade(CAnalyticReportData analyticReportData)
    {
        CProgressionArenaUpgradeReportData reportData = (CProgressionArenaUpgradeReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.ProgressionArena).SetEventAction(reportData.Upgrade).SetEventLabel(reportData.UpgradeID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(13, reportData.UpgradeLevel)
                                      .SetCustomMetric(1, reportData.ArenaCoin)
                                      .SetCustomMetric(4, reportData.Coin)
                                      );
    }

    /// <summary>
    /// Value is the energy Quantity. Dimension 1 ties it to NodeID, as in the game-mode and AP
    /// reports.
    /// </summary>
    public override void ReportEnergyOutUse(CAnalyticReportData analyticReportData)
    {
        CEnergyOutUseReportData reportData = (CEnergyOutUseReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.EnergyOut).SetEventAction(reportData.Use).SetEventLabel(reportData.GameMode).SetEventValue(reportData.Quantity)
                                      .SetCustomDimension(1, reportData.NodeID)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      );
    }

    /// <summary>
    /// Label comes from DailySignIn and value from CoinQuantity. Only the three shared dimensions
    /// follow.
    /// </summary>
    public override void ReportCoinOutCollectDailySignIn(CAnalyticReportData analyticReportData)
    {
        CCoinOutCollectDailyReportData reportData = (CCoinOutCollectDailyReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CoinOut).SetEventAction(reportData.Collect).SetEventLabel(reportData.DailySignIn).SetEventValue(reportData.CoinQuantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      );
    }

    /// <summary>
    /// Value is Times. Dimension 14 holds LastActiveDay, a slot only this report uses.
    /// </summary>
    public override void ReportAccountDailyLogin(CAnalyticReportData analyticReportData)
    {
        CAccountDailyLoginReportData reportData = (CAccountDailyLoginReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.Account).SetEventAction(reportData.DailyLogin).SetEventLabel(reportData.AccountID).SetEventValue(reportData.Times)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(14, reportData.LastActiveDay)
                                      );
    }

    /// <summary>
    /// PlayTime is the action here and PeriodOfPlayTime is the value. The AP reports instead put
    /// PlayTime in metric 3.
    /// </summary>
    public override void ReportAccountPlayTime(CAnalyticReportData analyticReportData)
    {
        CAccountPlayTimeReportData reportData = (CAccountPlayTimeReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.Account).SetEventAction(reportData.PlayTime).SetEventLabel(reportData.AccountID).SetEventValue(reportData.PeriodOfPlayTime)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      );
    }

    /// <summary>
    /// Dimension 15 carries PackID, shared with ReportCrusadePurchase.
    /// </summary>
    public override void ReportCrusadeWSR(CAnalyticReportData analyticReportData)
    {
        CCrusadeWSRReportData reportData = (CCrusadeWSRReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.Crusade).SetEventAction(reportData.WSR).SetEventLabel(reportData.AccountID).SetEventValue(reportData.Value)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(15, reportData.PackID)
                                      );
    }

    /// <summary>
    /// Label is TicketOrRevive and value is the Diamond amount. AccountID goes in dimension 16
    /// rather than the label.
    /// </summary>
    public override void ReportCrusadePurchase(CAnalyticReportData analyticReportData)
    {
        CCrusadePurchaseReportData reportData = (CCrusadePurchaseReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.Crusade).SetEventAction(reportData.Purchase).SetEventLabel(reportData.TicketOrRevive).SetEventValue(reportData.Diamond)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(15, reportData.PackID)
                                      .SetCustomDimension(16, reportData.AccountID)
                                      );
    }

    /// <summary>
    /// Value is CrusadeCoinQuantity. Dimension 11 holds the item and dimension 16 the account, as
    /// in the other shop and crusade reports.
    /// </summary>
    public override void ReportCrusadeCoinOutPurchaseShopDetail(CAnalyticReportData analyticReportData)
    {
        CCrusadeCoinOutPurchaseShopDetailReportData reportData = (CCrusadeCoinOutPurchaseShopDetailReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.CrusadeCoinOut).SetEventAction(reportData.Purchase).SetEventLabel(reportData.ShopDetail).SetEventValue(reportData.CrusadeCoinQuantity)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(11, reportData.ItemID)
                                      .SetCustomDimension(16, reportData.AccountID)
                                      );
    }

    /// <summary>
    /// Pack is the label and Money the value. AccountID goes in dimension 16, matching the crusade
    /// purchase reports.
    /// </summary>
    public override void ReportIAPPackage(CAnalyticReportData analyticReportData)
    {
        CIAPPackageReportData reportData = (CIAPPackageReportData)analyticReportData;
        if(reportData == null) return;

        LogEvent(new EventHitBuilder().SetEventCategory(reportData.IAP).SetEventAction(reportData.Purchase).SetEventLabel(reportData.Pack).SetEventValue(reportData.Money)
                                      .SetCustomDimension(3, reportData.AccountLevel)
                                      .SetCustomDimension(4, reportData.TrackingID)
                                      .SetCustomDimension(5, reportData.VIPLevel)
                                      .SetCustomDimension(16, reportData.AccountID)
                                      );
    }
}
