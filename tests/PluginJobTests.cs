/*
 * Checks the ad, billing and analytics managers through the lines they print to Fixture's captured
 * output, and through PlayerPrefs and Save. Also checks the editor helpers that write the skills
 * file and clear PlayerPrefs. Shown counts interstitial lines since the last Menu(), so each
 * Battle call restarts its count at zero.
 */
using System.IO;
using System.Text.RegularExpressions;
using Assets._Scripts;
using UnityEngine;
using Xunit;
using static Tests.Fixture;
using GameController = Assets._Scripts.Game.GameController;

namespace Tests
{
    // The Android plugin managers and the editor helpers.
    public class PluginJobTests
    {
        private static int Shown() => Regex.Matches(Output, "AdMob: interstitial shows").Count;

        [Fact]
        public void AdsShowAfterABattleAndEverySecondSkillsPanelUnlessBoughtOff()
        {
            Battle(0);
            Run("click SkillsBtn", "wait 0.6", "click SkillsCloseBtn", "wait 1");
            // The first opening of the skills panel shows no interstitial; the second shows one.
            Assert.Equal(0, Shown());
            Run("click SkillsBtn", "wait 0.6");
            Assert.Equal(1, Shown());
            GameController.Instance.LevelDone();
            Run("wait 3.4");
            Assert.Equal(1, Shown());
            Run("wait 0.2");
            // After LevelDone the battle's ad has not shown at 3.4 s but has by 3.6 s.
            Assert.Equal(2, Shown());
            var ads = GoogleAdMobManager.GetInstance();
            ads.CreateBannerCustomPos(0, 0);
            Assert.True(ads.IsAdsOpened());
            ads.BannerHide();
            Assert.False(ads.IsAdsOpened());
            ads.BannerShow();
            Assert.True(ads.banner1.IsOnScreen);
            // The banner reports opened after creation but not after hiding, and after destroy
            // banner1 is null.
            ads.BannerDestrouy();
            Assert.Null(ads.banner1);
            Assert.False(ads.IsAdsOpened());
            AssertNoExceptions();

            // With PlayerPrefs "Ads" set to 1, the same steps show no interstitial at all.
            Battle(0, () => PlayerPrefs.SetInt("Ads", 1));
            Run("click SkillsBtn", "wait 0.6", "click SkillsCloseBtn", "wait 1", "click SkillsBtn", "wait 0.6");
            GameController.Instance.LevelDone();
            Run("wait 4");
            Assert.Equal(0, Shown());
            AssertNoExceptions();
        }

        [Fact]
        public void TheStoreAnswersUnpaidAndOnlyAPaidPurchaseGivesCoinsOrRemovesAds()
        {
            Menu(() => Save.Instance.coin = 5);
            GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_1);
            GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_REMOVE_ADS);
            // Without PayForTests both purchases log as unpaid, leaving coins at 5 and "Ads" at 0.
            Assert.Equal(5, Save.Instance.Coin);
            Assert.Equal(0, PlayerPrefs.GetInt("Ads"));
            Assert.Contains("Billing: purchase pay_1, unpaid", Output);
            // The flag is static, so finally switches it off even when a purchase throws.
            AndroidInAppPurchaseManager.PayForTests = true;
            try
            {
                GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_1);
                GoogleBillingManager.purchase(GoogleBillingManager.PURCHAS_REMOVE_ADS);
            }
            finally
            {
                AndroidInAppPurchaseManager.PayForTests = false;
            }
            // A paid PURCHAS_1 adds 10000 coins, 5 + 10000 = 10005, and the coin text follows; a
            // paid ad removal sets "Ads" to 1.
            Assert.Equal(10005, Save.Instance.Coin);
            Assert.Equal("10005", Text("CoinText"));
            Assert.Equal(1, PlayerPrefs.GetInt("Ads"));
            AssertNoExceptions();
        }

        [Fact]
        public void BattlesWavesSkillChoicesAndResetsAreLoggedAsEvents()
        {
            // One skill point lets Impair be bought, and the reset right after it is logged as
            // well.
            Battle(1, () => Save.Instance.pts = 1);
            Run("click SkillsBtn", "wait 0.5", "click Impair", "click PopupConfirm", "click PopupClose", "click ResetBtn", "click RefineYes");
            Assert.Contains("Firebase: event skill_up(skill=Impair)", Output);
            Assert.Contains("Firebase: event reset_skills()", Output);
            Run("click SkillsCloseBtn");
            // The wave event is awaited, up to 20 s of game time, before LevelDone logs the
            // battle's stats.
            Assert.True(Until(() => Output.Contains("Firebase: event wave(wave=1)"), 20));
            GameController.Instance.LevelDone();
            Assert.Contains("Firebase: event battle_stats(level=1, skills=Volley, win=True)", Output);
            AssertNoExceptions();
        }

        [Fact]
        public void EditorHelpersWriteTheSkillsHolderAndClearPlayerPrefs()
        {
            var file = Application.dataPath + "/Resources/PlayerSkillsHolder.json";
            // The real resources file gets overwritten, so its bytes are kept and written back in
            // finally.
            var original = File.ReadAllBytes(file);
            try
            {
                var data = GameData.Restore();
                data.Skills[0].Cooldown = 99;
                GameData.Save(data);
                // Save then Restore must round-trip the changed cooldown and keep the perk count.
                Assert.Equal(99, GameData.Restore().Skills[0].Cooldown);
                Assert.Equal(data.Perks.Count, GameData.Restore().Perks.Count);
            }
            finally
            {
                File.WriteAllBytes(file, original);
            }
            Battle(0);
            Assert.True(PlayerPrefs.HasKey(Save.FirstSkillKey));
            GameController.Instance.DeletAllKey();
            Assert.False(PlayerPrefs.HasKey(Save.FirstSkillKey));
            // Under this host PlayerPrefs live in PlayerPrefs.json in SaveDir, which DeletAllKey
            // leaves as an empty JSON object.
            Assert.Equal("{}", File.ReadAllText(Path.Combine(SaveDir, "PlayerPrefs.json")));
            AssertNoExceptions();
        }
    }
}
