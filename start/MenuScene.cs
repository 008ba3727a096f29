/*
 * Builds the menu scene in code, in the order a scene file would give it. Build makes the camera,
 * the Android managers when none exist, and a canvas. It then adds each group of UI objects
 * through SceneKit and sets the game components' fields by name. Buttons are wired with Call to
 * game methods named as text. Components that others point to are built first: the map elements,
 * the popup, the panels and the pools. MenuUi and MenuController are made last and take them as
 * fields. Level builds one map element and Window builds one panel's hider and window.
 */
using System.Linq;
using Assets._Scripts.Game;
using UnityEngine;
using UnityEngine.UI;
using static Start.SceneKit;

namespace Start
{
    // The Menu scene as its scene file would hold it: camera, the map of sixteen levels, coin and level counters,
    // the enter, error, connection and achievement panels with the achievement popup, the coin and exp pools, the
    // next-level hint (Tytor) and the Android managers, wired with the game's own classes; buttons named for `click`.
    public static class MenuScene
    {
        // Scene data that no file holds: each achievement's name and description, by the Achievement enum.
        private static readonly (string Name, string Description)[] Achievements =
        {
            ("Grand Master", "Raise every skill to its maximum level."),
            ("Veteran", "Complete 10 missions."),
            ("Conqueror", "Complete all 16 missions."),
            ("Devoted", "Play for 5 hours."),
            ("Hunter", "Kill 100 enemies."),
            ("Archmage", "Kill 200 enemies with magic."),
            ("Stonebreaker", "Kill 200 golems."),
            ("Mage Slayer", "Kill 200 mages."),
            ("Bane of the Dead", "Kill 200 necromancers."),
            ("Warrior", "Kill 500 enemies with physical skills."),
            ("Sharpshooter", "Kill 1000 enemies with arrows."),
            ("First Blood", "Kill your first enemy."),
        };

        /// <summary>
        /// The start scale given to each panel as _panelStartScale; a Vector3 is a struct, so every
        /// panel gets its own copy.
        /// </summary>
        private static readonly Vector3 Half = new Vector3(0.5f, 0.5f, 0.5f);

        public static void Build()
        {
            var camera = MainCamera();
            // The managers are made only when GetInstance gives null; otherwise the existing ones
            // stay and nothing is added.
            if (GoogleAdMobManager.GetInstance() == null)
            {
                var managers = Make("GoogleManagers");
                managers.AddComponent<GoogleAdMobManager>();
                managers.AddComponent<GoogleAnalyticsManager>();
            }

            var canvas = Canvas();
            // The coin and level icons sit at the same spots as CoinHolder and ExpHolder below.
            // Their transforms become MenuUi's CoinTarget and ExpTarget.
            var coinIcon = Image("CoinIcon", canvas, 700, 480, 60, 60);
            var coinText = Text("CoinText", canvas, 820, 480, "0", 160);
            var levelIcon = Image("LevelIcon", canvas, -820, 480, 80, 80);
            var levelText = Text("LevelText", canvas, -720, 480, "0", 100);
            // All sixteen map elements share these three sprites as their States. Each is 1.4x1.4
            // units, the size Image would give a 140-pixel view at 100 pixels per unit.
            var states = Enumerable.Range(0, 3).Select(i => UnityEngine.Sprite.Create(1.4f, 1.4f)).ToArray();
            var map = Ui("Map", canvas, 0, 0, 1920, 1080);
            // Level returns Component, so elements is a Component[]. Set later copies it into an
            // array of the MenuUi field's own element type.
            var elements = Enumerable.Range(0, 16).Select(i => Level(map, i, states)).ToArray();
            var achievementsButton = Button("AchievementsBtn", canvas, -820, -460, 160, 90);

            // Tytor is a full-canvas overlay. Its component is added by name through Type, so the
            // class need not be visible from here.
            var tytor = Add(Ui("Tytor", canvas, 0, 0, 1920, 1080).gameObject, "Game.UI.Tytor");
            var shadow = Image("TytorShadow", tytor.transform, 0, 0, 1920, 1080, false);
            // This makes eleven images. Indices 0 to 9 are TytorArea0 to TytorArea9, with their
            // Image disabled; index 10 is NextLevelHint, the only one enabled.
            var areas = Enumerable.Range(0, 11).Select(i => Image(i == 10 ? "NextLevelHint" : "TytorArea" + i, tytor.transform, 0, 0, 120, 120, i == 10)).ToArray();
            // The hint gets an AreaEvent whose ClickedEvent starts with no listeners.
            Set(areas[10].gameObject.AddComponent(Type("Game.UI.AreaEvent")), ("ClickedEvent", new Button.ButtonClickedEvent()));
            var area = Image("TytorArea", tytor.transform, 0, 0, 200, 200);
            area.gameObject.SetActive(false);
            var resetInfo = Text("TytorResetInfo", tytor.transform, 0, -300, "Skills can be reset here", 600).gameObject;
            resetInfo.SetActive(false);
            // ActionController goes on the Tytor object itself. The arrow, circle and light images
            // are created disabled.
            Set(tytor, ("ActionController", tytor.gameObject.AddComponent<ActionController>()), ("_curve", Curve), ("_endFade", 0.7f),
                ("Arrow", Image("TytorArrow", tytor.transform, 0, 0, 80, 80, false)), ("Area", area),
                ("Circle", Image("TytorCircle", tytor.transform, 0, 0, 200, 200, false)), ("Shadow", shadow), ("ResetInfo", resetInfo),
                ("Areas", areas), ("LightAreas", new[] { Image("TytorLight", tytor.transform, 0, 0, 300, 300, false) }));

            var achievementPanel = Add(Make("AchievementPanel", canvas), "Menu.AchievementPanel");
            var (window, hider) = Window("Achievements", achievementPanel.transform, 1400, 900);
            var header = Text("AchievementsHeader", window, 0, 390, "Achievements", 600, 80);
            header.gameObject.SetActive(false);
            // The header starts inactive and gets an animator whose controller has a single
            // 0.5-second state named Open.
            Animate(header.gameObject, new AnimatorController().State("Open", 0.5f, false));
            var achieves = Achievements.Select((a, i) =>
            {
                // The layout is four columns 320 pixels apart, in rows 240 apart. For i = 7 the
                // cell is at x = -480 + 3 * 320 = 480 and y = 220 - 1 * 240 = -20, and the twelve
                // achievements fill three rows.
                var image = Image("Achieve" + i, window, -480 + i % 4 * 320, 220 - i / 4 * 240, 280, 200);
                // The Achievement field gets the int index, which Set turns into the enum value.
                // The order of the Achievements table must therefore follow the enum.
                return Add(image.gameObject, "Menu.AchiveElement", ("Achievement", i),
                    ("Name", Text("Achieve" + i + "Name", image.transform, 0, 50, "", 260, 50)),
                    ("Progress", Text("Achieve" + i + "Progress", image.transform, 0, -50, "", 260, 50)));
            }).ToArray();
            // Names and Descriptions are parallel arrays taken in the same order as the achieve
            // elements.
            Set(achievementPanel, ("Panel", window), ("Header", header.rectTransform), ("Hider", hider), ("_curve", Curve),
                ("_panelStartScale", Half), ("Achievements", achieves), ("Names", Achievements.Select(a => a.Name).ToArray()),
                ("Descriptions", Achievements.Select(a => a.Description).ToArray()));
            Button("AchievementsCloseBtn", window, 650, 400, 80, 80, Call(achievementPanel, "Hide"));
            achievementsButton.onClick.AddListener(Call(achievementPanel, "Show"));

            var popup = Add(Make("AchivePopup", canvas), "Menu.AchivePopup");
            // A full-screen image that starts disabled.
            var block = Image("PopupBlock", popup.transform, 0, 0, 1920, 1080, false);
            var popupWindow = Ui("PopupWindow", popup.transform, 0, 0, 800, 500);
            popupWindow.gameObject.SetActive(false);
            Set(popup, ("_curve", Curve), ("Panel", popupWindow), ("Block", block), ("ViewImage", Image("PopupView", popupWindow, -250, 0, 200, 200)),
                ("Name", Text("PopupName", popupWindow, 100, 150, "", 500)), ("Progress", Text("PopupProgress", popupWindow, 100, 50, "", 500)),
                ("Description", Text("PopupDescription", popupWindow, 100, -80, "", 500, 120)));
            Button("PopupCloseBtn", popupWindow, 350, 200, 80, 80, Call(popup, "Hide"));

            var enter = Add(Make("EnterPanel", canvas), "Menu.EnterPanel");
            (window, hider) = Window("Enter", enter.transform, 800, 500, "Ready for battle?");
            var preloader = Text("Preloader", enter.transform, 0, 0, "Loading...").gameObject;
            preloader.SetActive(false);
            // Preloder is the field's name in the game class and must be spelled this way for Set
            // to find it.
            Set(enter, ("_curve", Curve), ("Panel", window), ("Hider", hider), ("Preloder", preloader), ("_panelStartScale", Half));
            Button("PlayBtn", window, 0, -120, 240, 100, Call(enter, "Load"));
            Button("EnterCloseBtn", window, 350, 200, 80, 80, Call(enter, "Hide"));

            var error = Add(Make("ErrorPanel", canvas), "Menu.ErrorPanel");
            (window, hider) = Window("Error", error.transform, 800, 500, "A new version of the game is out: please update it.");
            // ExitButton gets no listener here; only HideButton is wired to the panel's Hide.
            Set(error, ("_curve", Curve), ("Panel", window), ("Hider", hider), ("_panelStartScale", Half), ("IsSoftMod", true),
                ("ExitButton", Button("ErrorExitBtn", window, -150, -150, 240, 100)),
                ("HideButton", Button("ErrorHideBtn", window, 150, -150, 240, 100, Call(error, "Hide"))));
            // The connection window and hider sit under ConnectionPanel, but their
            // ConnectionErrorPanel component is added to the MenuController object.
            var (connectionWindow, connectionHider) = Window("Connection", Make("ConnectionPanel", canvas).transform, 800, 500, "No connection to the server. Retrying...");

            // The holder starts inactive, at the coin icon's position. The coin prefab sits under
            // the inactive Prefabs root, so it never shows in the scene itself.
            var coinHolder = Ui("CoinHolder", canvas, 700, 480, 60, 60);
            coinHolder.gameObject.SetActive(false);
            var coinPool = Add(Make("CoinPool", canvas), "Menu.CoinPool",
                ("Holder", coinHolder), ("Prefab", Image("Coin", Prefabs, 0, 0, 50, 50).transform));
            // ExpHolder stays active, at the level icon's position, with Ui's default size of
            // 100x100.
            var expPool = Add(Make("ExpParticlePool", canvas), "Menu.ExpParticlePool",
                ("Holder", Ui("ExpHolder", canvas, -820, 480)), ("Prefab", Particles("ExpParticle", Prefabs).transform));

            var ui = Add(canvas.gameObject, "Menu.MenuUi", ("Elements", elements), ("AchivePopup", popup), ("CoinText", coinText),
                ("LevelText", levelText), ("CoinTarget", coinIcon.transform), ("ExpTarget", levelIcon.transform));
            var menu = Make("MenuController");
            Add(menu, "Menu.ConnectionErrorPanel", ("_curve", Curve), ("Panel", connectionWindow), ("Hider", connectionHider), ("_panelStartScale", Half));
            // VersionUrl is read from Shell at the moment Build runs.
            Add(menu, "Menu.MenuController", ("MenuUi", ui), ("VersionUrl", Shell.VersionUrl), ("CoinPool", coinPool), ("ExpParticlePool", expPool),
                ("AchievementPanel", achievementPanel), ("EnterPanel", enter), ("ErrorPanel", error), ("Tytor", tytor));
        }

        // One map element: its view (child 0, scaled on hover), time bonus with its timer text, update button, gold, star, blick.
        private static Component Level(Transform map, int i, UnityEngine.Sprite[] states)
        {
            var name = "Level" + i;
            // Map elements sit on a 4-column grid, 440 pixels apart across and 200 down. Level 5
            // lands at (-660 + 440, 300 - 200) = (-220, 100).
            var element = Ui(name, map, -660 + i % 4 * 440, 300 - i / 4 * 200, 160, 160);
            var view = Image(name + "View", element, 0, 0, 140, 140);
            var bonus = Ui(name + "Bonus", element, 0, -100, 160, 40);
            var time = Text(name + "Time", bonus, 0, 0, "", 160, 40);
            // The bonuses grow with the level index: level 0 gets 20 XP and 100 gold, level 15
            // gets 170 XP and 850 gold. Sec is 3600 for every level.
            return Add(element.gameObject, "Menu.MapElement", ("LevelId", i), ("States", states), ("Image", view), ("TimeBonus", bonus.gameObject),
                ("TimeText", time), ("UpdataButton", Button(name + "Update", element, 60, -60, 50, 50)), ("GoldImage", Image(name + "Gold", element, 0, 70, 60, 60)),
                ("Star", Image(name + "Star", element, 0, 70, 80, 80, false)), ("Blick", Image(name + "Blick", element, -60, 0, 30, 140).rectTransform),
                ("XpBunus", 20 + 10 * i), ("GoldBonus", 100 + 50 * i), ("Sec", 3600));
        }

        // A panel's full-screen hider (faded in by the panel) and its window, both hidden until the panel shows them.
        private static (RectTransform Window, Image Hider) Window(string name, Transform parent, float width, float height, string text = null)
        {
            var hider = Image(name + "Hider", parent, 0, 0, 1920, 1080);
            // The hider is black with alpha 0, so it starts out invisible.
            hider.color = new Color(0, 0, 0, 0);
            hider.gameObject.SetActive(false);
            var window = Image(name + "Window", parent, 0, 0, width, height).rectTransform;
            window.gameObject.SetActive(false);
            if (text != null)
                Text(name + "Text", window, 0, 100, text, width - 100, 120);
            return (window, hider);
        }
    }
}
