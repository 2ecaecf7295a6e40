/*
 * Pairs a player action id with its named arguments, and turns action ids into the snake_case
 * names the server expects. A single private static table, built once when the type is first used
 * and shared by every instance, holds these names. Each instance holds one action id and its own
 * argument dictionary. The static GetActionMapping is the only code here that reads the table, and
 * it only looks names up, so nothing here changes the table after it is built. An EOnlineAction
 * value added without a matching entry in the table has no server name: the lookup returns null
 * for it.
 */
using System.Collections.Generic;

/// <summary>
/// One player action for the server, queued by JAccount.AddOnlineAction and sent in a batch by
/// JAccount.FlushAction as { "name": GetActionMapping(Action), "args": Data }.
/// (The action ids, EOnlineAction, are in Scripts/ServiceLayer/JOnlineAction.cs.)
/// </summary>
internal class JOnlineAction
{
    // The server's name of each action
    private static readonly Dictionary<EOnlineAction, string> mActionMapping = new Dictionary<EOnlineAction, string>()
    {
        { EOnlineAction.Tutorial,                       "tutorial" },

        { EOnlineAction.GetLeaderboard,                 "get_leaderboard" },
        { EOnlineAction.ChooseStartedHero,              "choose_started_hero" },
        { EOnlineAction.CharacterEnhanceItem,           "character_enhance_item" },
        { EOnlineAction.CraftItem,                      "craft_item" },
        { EOnlineAction.UserBuyItemInShopPack,          "user_buy_item_in_shop_pack" },
        { EOnlineAction.UserSellItem,                   "user_sell_item" },
        { EOnlineAction.UserUseEXPPotion,               "user_use_exp_potion" },
        { EOnlineAction.Lottery,                        "lottery" },
        { EOnlineAction.RefreshShopPack,                "refresh_shop_pack" },

        { EOnlineAction.MailGiftRecieve,                "mail_gift_receive" },
        { EOnlineAction.MailGiftRecieveGlobal,          "mail_gift_receive_global" },
        { EOnlineAction.TaskComplete,                   "task_complete" },
        { EOnlineAction.EventTaskComplete,              "event_task_complete" },

        { EOnlineAction.SetAvatar,                      "set_avatar" },
        { EOnlineAction.CheckName,                      "check_name" },
        { EOnlineAction.SetName,                        "set_name" },
        { EOnlineAction.LinkFacebook,                   "link_facebook" },

        { EOnlineAction.CharacterEquipItem,             "character_equip_item" },
        { EOnlineAction.CharacterEvolveGrade,           "character_evolve_grade" },
        { EOnlineAction.CharacterEvolveStar,            "character_evolve_star" },
        { EOnlineAction.CharacterSummon,                "character_summon" },
        { EOnlineAction.CharacterUnsummon,              "character_unsummon" },
        { EOnlineAction.ChacacrerSkillLevelUp,          "character_skill_level_up" },
        { EOnlineAction.CharacterApplyGemTablet,        "character_apply_gem_tablet" },
        { EOnlineAction.CharacterEvolveQuality,         "character_evolve_quality" },

        { EOnlineAction.CampaignRequestMatch,           "campaign_request_match" },
        { EOnlineAction.CampaignRequestReward,          "campaign_request_reward" },
        { EOnlineAction.CampaignRaid,                   "campaign_raid" },
        { EOnlineAction.CampaignEliteReset,             "campaign_elite_reset" },

        { EOnlineAction.CrusadeStart,                   "crusade_start" },
        { EOnlineAction.CrusadeAbandon,                 "crusade_abandon" },
        { EOnlineAction.CrusadeRestore,                 "crusade_restore" },
        { EOnlineAction.CrusadePickTreasure,            "crusade_pick_treasure" },

        { EOnlineAction.MOBARequestMatch,               "moba_request_match" },
        { EOnlineAction.MOBARequestResult,              "moba_request_result" },

        { EOnlineAction.ArenaInit,                      "arena_init" },
        { EOnlineAction.ArenaFindOpponents,             "arena_find_opponents" },
        { EOnlineAction.ArenaSetDefendTeam,             "arena_set_defend_team" },
        { EOnlineAction.ArenaRequestMatch,              "arena_request_match" },
        { EOnlineAction.ArenaRequestResult,             "arena_request_result" },

        { EOnlineAction.NewArenaInit,                   "new_arena_init" },
        { EOnlineAction.NewArenaFindOpponents,          "new_arena_find_opponents" },
        { EOnlineAction.NewArenaStartCampaign,          "new_arena_start_campaign" },
        { EOnlineAction.NewArenaLoadCampaign,           "new_arena_load_campaign" },
        { EOnlineAction.NewArenaAbandonCampaign,        "new_arena_abandon_campaign" },
        { EOnlineAction.NewArenaCampaignTimeOut,        "new_arena_campaign_time_out" },
        { EOnlineAction.NewArenaStartMatch,             "new_arena_start_match" },
        { EOnlineAction.NewArenaEndMatch,               "new_arena_end_match" },
        { EOnlineAction.NewArenaUpgrade,                "new_arena_upgrade" },
        { EOnlineAction.NewArenaUsePhoenixDown,         "new_arena_use_phoenix_down" },
        { EOnlineAction.NewArenaUseHealthPotion,        "new_arena_use_health_potion" },
        { EOnlineAction.NewArenaUseFuryPotion,          "new_arena_use_fury_potion" },
        { EOnlineAction.NewArenaSetDefendTeam,          "new_arena_set_defend_team" },

        { EOnlineAction.GuildApprove,                   "guild_approve" },
        { EOnlineAction.GuildCreate,                    "guild_create" },
        { EOnlineAction.GuildGet,                       "guild_get" },
        { EOnlineAction.GuildJoin,                      "guild_join" },
        { EOnlineAction.GuildKick,                      "guild_kick" },
        { EOnlineAction.GuildLeave,                     "guild_leave" },
        { EOnlineAction.GuildReject,                    "guild_reject" },
        { EOnlineAction.GuildSetRole,                   "guild_set_role" },
        { EOnlineAction.GuildSetSearch,                 "guild_set_search" },
        { EOnlineAction.GuildSuggest,                   "guild_suggest" },
        { EOnlineAction.GuildCheckName,                 "guild_check_name" },
        { EOnlineAction.GuildChangeName,                "guild_change_name" },
        { EOnlineAction.GuildChangeAvatar,              "guild_change_avatar" },
        { EOnlineAction.GuildChangeSetting,             "guild_change_setting" },
        { EOnlineAction.GuildChangeNotice,              "guild_change_notice" },
        { EOnlineAction.GuildSendWish,                  "guild_send_wish" },
        { EOnlineAction.GuildRecieveWish,               "guild_receive_wish" },
        { EOnlineAction.GuildReplyWish,                 "guild_reply_wish" },
        { EOnlineAction.GuildHistory,                   "guild_history" },
        { EOnlineAction.GuildDonate,                    "guild_donate" },

        { EOnlineAction.GuildWarStart,                  "guild_war_start" },
        { EOnlineAction.GuildWarEnd,                    "guild_war_end" },
        { EOnlineAction.GuildWarBattleInfo,             "guild_war_battle_info" },
        { EOnlineAction.GuildWarBattleHistory,          "guild_war_battle_history" },
        { EOnlineAction.GuildWarMatchStart,             "guild_war_match_start" },
        { EOnlineAction.GuildWarMatchInfo,              "guild_war_match_info" },
        { EOnlineAction.GuildWarMatchEnd,               "guild_war_match_end" },
        { EOnlineAction.GuildWarMatchAbandon,           "guild_war_match_abandon" },
        { EOnlineAction.GuildWarMatchUseHealthPotion,   "guild_war_match_use_health_potion" },
        { EOnlineAction.GuildWarMatchUseFuryPotion,     "guild_war_match_use_fury_potion" },
        { EOnlineAction.GuildWarMatchUsePhoenixDown,    "guild_war_match_use_phoenix_down" },
        { EOnlineAction.GuildWarMatchMissionStart,      "guild_war_match_mission_start" },
        { EOnlineAction.GuildWarMatchMissionEnd,        "guild_war_match_mission_end" },
        { EOnlineAction.GuildWarBattleQueryDefender,    "guild_war_battle_query_defender" },

        { EOnlineAction.GemEquip,                       "gem_equip" },
        { EOnlineAction.GemRemove,                      "gem_remove" },
        { EOnlineAction.GemUpgrade,                     "gem_upgrade" },
        { EOnlineAction.RecipeEquip,                    "recipe_equip" },
        { EOnlineAction.RecipeRemove,                   "recipe_remove" },
        { EOnlineAction.GemSell,                        "gem_sell" },
        { EOnlineAction.RecipeSell,                     "recipe_sell" },
        { EOnlineAction.MineCollect,                    "mine_collect" },
        { EOnlineAction.MineUpgrade,                    "mine_upgrade" },

        { EOnlineAction.IAPPurchase,                    "iap_purchase" },
        { EOnlineAction.ResetCurrencyBlock,             "reset_currency_block" },
    };

    /// <summary>
    /// The action id can be set or replaced at any time after construction. The server name is not
    /// stored with it; it is looked up from this value through GetActionMapping whenever it is
    /// needed.
    /// </summary>
    public EOnlineAction Action
    {
        get;
        set;
    }

    /// <summary>
    /// Holds the arguments for the action, with string keys and values of any type. Only the
    /// constructor assigns this property, so the same dictionary stays attached for the object's
    /// life. Callers can still add, change or remove its entries.
    /// </summary>
    public Dictionary<string, object> Data
    {
        get;
        // The private setter keeps outside code from swapping or nulling the dictionary. Callers
        // fill the existing one instead.
        private set;
    }

    /// <summary>
    /// Leaves the object in a usable but unmapped state: it has an empty argument dictionary and
    /// the None action. None has no entry in mActionMapping, so a fresh instance gets a null name
    /// until Action is set to a mapped id.
    /// </summary>
    public JOnlineAction()
    {
        // None is not a key in the table. For example, GetActionMapping(new
        // JOnlineAction().Action) returns null.
        Action = EOnlineAction.None;
        // Creating the dictionary here means Data is never null on any constructed instance, so
        // callers can add entries without a null check.
        Data = new Dictionary<string, object>();
    }

    /// <summary>
    /// The server's name of the action, or null for one the server does not know (None).
    /// </summary>
    public static string GetActionMapping(EOnlineAction action)
    {
        // The out parameter needs a variable declared ahead of the call. TryGetValue leaves it at
        // its default when the key is absent, but that value is not used on the miss path.
        string name;
        // TryGetValue does one hash lookup and reports a missing key by returning false. Indexing
        // the table directly would throw KeyNotFoundException for an unmapped action such as None.
        if (mActionMapping.TryGetValue(action, out name))
        {
            // For example, EOnlineAction.GuildWarEnd is found in the table and returns
            // "guild_war_end". EOnlineAction.NewArenaUsePhoenixDown returns
            // "new_arena_use_phoenix_down".
            return name;
        }
        // Reached for any id with no entry in the table: None, any enum member added later without
        // a table entry, or an integer cast to EOnlineAction that matches no key. Callers must
        // handle the null themselves.
        return null;
    }
}
