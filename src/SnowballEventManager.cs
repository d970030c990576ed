/*
 * Static helpers that send the game's analytics events through AnalyticsManager. Each EventKey
 * pairs an event name with its parameter names. The names appear in the same order as the values
 * passed to SendEvent, so reordering either side swaps the logged fields.
 */
using HyperCasual.Analytics;
using HyperCasual.Storages;
using UnityEngine;

public class SnowballEventManager
{
    private static readonly EventKey<int, int, int, float> EventKeyGameResult
        = new EventKey<int, int, int, float>("game_result", 
            "play_count",
            "sec",
            "kill",
            "order");

    private static readonly EventKey EventKeyFirstPlace = new EventKey("is_first_place");

    private static readonly EventKey EventKeyInThirdPlace = new EventKey("is_in_third_place");

    private static readonly EventKey<int, int, int, float> EventKeyPlayerStatus
        = new EventKey<int, int, int, float>("player_status",
            "play_count",
            "exp",
            "rank",
            "victory_rate");

    private static readonly EventKey<string> EventKeyCollectName = new EventKey<string>("name_collection", "player_name");

    private static readonly EventKey<int> EventKeyStartTournament = new EventKey<int>("tournament_start", "round");

    private static readonly EventKey<int, bool> EventKeyEndTournament = new EventKey<int, bool>("tournament_end",
        "round",
        "victory");

    private static readonly EventKey<string> EventKeyChangeSkin = new EventKey<string>("change_skin", "name");

    public static void SendEventGameResult(int playCount, int sec, int kill, int order)
    {
        // order is an int but fills the key's float slot through implicit conversion.
        AnalyticsManager.Instance.SendEvent(EventKeyGameResult, playCount, sec, kill, order);

        // One result can send up to three events. Order 1 sends game_result, is_first_place and
        // is_in_third_place, while order 3 sends only the first and last. Any order of 3 or less,
        // including 0 or negatives, counts as top three.
        if (order == 1)
        {
            AnalyticsManager.Instance.SendEvent(EventKeyFirstPlace);
        }

        if (order <= 3)
        {
            AnalyticsManager.Instance.SendEvent(EventKeyInThirdPlace);
        }
    }

    public static void SendEventPlayerStatus(int playCount, int exp, int rank, float victoryRate)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyPlayerStatus, playCount, exp, rank, victoryRate);
    }

    public static void SendEventCollectPlayerName(string name)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyCollectName, name);
    }

    public static void SendEventStartTournament(int round)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyStartTournament, round);
    }

    public static void SendEventEndTournament(int round, bool isVictory)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyEndTournament, round, isVictory);
    }
    public static void SendEventChangeSkin(string skinName)
    {
        AnalyticsManager.Instance.SendEvent(EventKeyChangeSkin, skinName);
    }
}
