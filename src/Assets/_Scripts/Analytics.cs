/*
 * Sends Firebase Analytics events for battle results, waves, skill clicks, skill resets and skill
 * upgrades, each with its parameters.
 */
using System.Collections.Generic;

namespace Assets._Scripts
{
    public static class Analytics
    {
        public static void BattleStats(int level, IEnumerable<Skills> skills, bool win)
        {
            // The skills are joined by commas with no spaces; an empty sequence gives an empty
            // string.
            FirebaseAnalytics.LogEvent("battle_stats",
                new FirebaseAnalytics.Parameter("level", level),
                new FirebaseAnalytics.Parameter("skills", string.Join(",", skills)),
                new FirebaseAnalytics.Parameter("win", win));
        }

        public static void Wave(int wave)
        {
            FirebaseAnalytics.LogEvent("wave", new FirebaseAnalytics.Parameter("wave", wave));
        }

        public static void ClickOnScill()
        {
            FirebaseAnalytics.LogEvent("click_on_skill");
        }

        public static void ResetSkills()
        {
            FirebaseAnalytics.LogEvent("reset_skills");
        }

        public static void SkillUp(Skills skill)
        {
            FirebaseAnalytics.LogEvent("skill_up", new FirebaseAnalytics.Parameter("skill", skill.ToString()));
        }
    }
}
