/*
 * Holds a leaderboard's display name and lookup ID; the constructor stores the Android ID as
 * LeaderboardID.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Dig.Common
{
    /// <summary>
    /// This class defines a leaderboard.
    /// </summary>
    public class LeaderboardDefinition
    {
        public string Name;
        public string LeaderboardID;

        public LeaderboardDefinition(string name, string iosid, string androidid)
        {
            Name = name;
            LeaderboardID = androidid;
        }
    }
}
