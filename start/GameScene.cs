/*
 * Builds the Game scene in code: a camera with scaler and shake, sixteen level maps, three spawn
 * points, the player, the wave controller with sixteen enemy prefabs and two enemy shot prefabs,
 * pools for texts, stun effects and clicks, and the battle UI. The Enemies and Attacks tables
 * drive the prefab makers. Build calls BuildPlayer, Enemy, Shot and GameUi, and GameUi calls the
 * panel makers; each maker returns the component that its caller sets as a field. Creation order
 * follows what a listener or field needs: the refinement panel exists before the reset button that
 * shows it, and the LevelUpPanel before the refinement yes button's listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.Game;
using Assets._Scripts.Game.AttackObjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Start.SceneKit;

namespace Start
{
    // The Game scene as its scene file would hold it: camera, map prefabs, player, enemy prefabs, pools and the
    // whole battle UI (on the pixel canvas), wired with the game's own classes; every button named for `click`.
    public static class GameScene
    {
        // Scene data that no file holds: the enemy prefabs by EnemyClass index, with their class, stats (hp, speed,
        // force, range; exp per kill = hp / 10 + (class + 1) * 7), body size in world units and ranged shot.
        private static readonly (string Name, string Class, float Hp, float Speed, float Force, float Range, float Width, float Height, string Shot)[] Enemies =
        {
            ("Wolf", "MeleeFighter", 20, 1.5f, 3, 0, 1.0f, 0.7f, null),
            ("SkeletonHeavy", "MeleeFighter", 60, 0.8f, 6, 0, 0.8f, 1.2f, null),
            ("Troll", "MeleeFighter", 120, 0.7f, 10, 0, 1.2f, 1.5f, null),
            ("OrcArcher", "RangedFighter", 40, 1.0f, 5, 8, 0.8f, 1.2f, "EnemyArrow"),
            ("QuickSkeleton", "MeleeFighter", 30, 2.2f, 4, 0, 0.7f, 1.1f, null),
            ("GoblinArcher", "RangedFighter", 30, 1.2f, 4, 9, 0.7f, 1.0f, "EnemyArrow"),
            ("Shaman", "Shaman", 50, 0.9f, 4, 9, 0.8f, 1.2f, "EnemyMagic"),
            ("Boar", "MeleeFighter", 50, 2.0f, 6, 0, 1.1f, 0.8f, null),
            ("Phoenix", "Phoenix", 80, 1.3f, 8, 0, 1.2f, 1.0f, null),
            ("Werewolf", "MeleeFighter", 90, 1.8f, 9, 0, 1.0f, 1.5f, null),
            ("Ghost", "Ghost", 60, 1.2f, 7, 0, 0.8f, 1.2f, null),
            ("Knight", "MeleeFighter", 180, 0.8f, 12, 0, 0.9f, 1.5f, null),
            ("Necromancer", "Necromancer", 70, 0.9f, 6, 10, 0.8f, 1.3f, "EnemyMagic"),
            ("Druid", "Druid", 100, 0.8f, 8, 0, 0.8f, 1.3f, null),
            ("Wizard", "Magician", 80, 1.0f, 8, 10, 0.8f, 1.3f, "EnemyMagic"),
            ("Golem", "MeleeFighter", 300, 0.5f, 20, 0, 1.6f, 2.0f, null),
        };

        // The player's attack objects: class, size of the area collider on its untagged child(ren) (none for arrows),
        // its particle fields (a name ending in Prefab is a prefab) and other serialised settings.
        private static readonly (string Class, float Area, string Particles, (string, object)[] Fields)[] Attacks =
        {
            ("Arrow", 0, "_particle", new (string, object)[0]),
            ("HotshotArrow", 0, "_particle", new (string, object)[0]),
            ("SpikeAttack", 1.5f, "", new (string, object)[] { ("TrapDeltaTime", 1f) }),
            ("IgniteArrack", 2.5f, "IgniteEffect IgniteMeteor", new (string, object)[] { ("Extends", new Vector2(3, 6)), ("Duration", 0.5f), ("Delay", 0.5f) }),
            ("LightningAttack", 2f, "LightningEffect LightningMeteor CollateralDamagePrefab",
                new (string, object)[] { ("Extends", new Vector2(0, 6)), ("Duration", 0.3f), ("Delay", 0.2f) }),
            ("ThunderstormAttack", 4f, "ThunderstormEffect", new (string, object)[0]),
            ("CurseAttack", 3f, "CurseEffect", new (string, object)[] { ("PoisonDeltaTime", 1f) }),
            ("ForceWaveAttack", 3f, "ForceWaveEffect", new (string, object)[0]),
            ("RootsAttack", 3f, "RootsPrefab", new (string, object)[0]),
        };


        /// <summary>
        /// Each map, level file and enemy prefab is indexed 0 to 15, so index i of Maps, Datas and
        /// _enemiesPrefabs go together.
        /// </summary>
        public static void Build()
        {
            var camera = MainCamera();
            // The scaler's width of 19.2 matches the 19.2 by 10.8 ground sprite of every map.
            var scaler = Add(camera, "Game.CameraScaler", ("Width", 19.2f));
            camera.AddComponent<CameraShake>();

            // The ground's -1000 is the lowest sprite value in the scene; bodies use 10 and hp
            // bars 11 and 12.
            var maps = Enumerable.Range(0, 16).Select(i =>
            {
                var map = Make("Map" + i, Prefabs);
                return Add(map, "Game.LevelMap", ("GroundRenderer", Sprite(map, 19.2f, 10.8f, -1000)));
            }).ToArray();
            // Three spawns at x = -10, y = -3, 0 and 3, so enemies start 17 units from the player
            // at x = 7.
            foreach (var y in new[] { -3, 0, 3 })
                Make("Spawn", null, -10, y).tag = "Respawn";

            var music = Make("Music").AddComponent<AudioSource>();
            // This source is both GameController's only SoundSources entry and GameUi's
            // EndAudioSource.
            var endAudio = Make("Sounds").AddComponent<AudioSource>();
            BuildPlayer();

            var schedule = Add(Make("Schedule"), "Game.Schedule");
            var waves = Make("WaveController");
            var silver = Particles("SilverArrowEffect", waves.transform);
            var enemyPool = Add(waves, "Game.EnemyPool", ("SilverArrow", silver));
            // Built once and shared: OrcArcher and GoblinArcher use EnemyArrow; Shaman,
            // Necromancer and Wizard use EnemyMagic.
            var shots = new Dictionary<string, AttackObject>
            {
                ["EnemyArrow"] = Shot("EnemyArrow", "EnemyAO.Arrow", 0.6f, 0.1f, 8),
                ["EnemyMagic"] = Shot("EnemyMagic", "EnemyAO.Magic", 0.4f, 0.4f, 6),
            };
            // Prefab i is made from Enemies row i and records i as its Class, so the array order
            // must follow the table.
            var waveController = Add(waves, "Game.WaveController", ("EnemyPool", enemyPool), ("SpawnMode", 0),
                ("_enemiesPrefabs", Enumerable.Range(0, 16).Select(i => Enemy(i, shots)).ToArray()));

            // Each of the ten digit sprites, 0.22 by 0.3, matches the Letter child of the text
            // prefab. The stun pool uses the same HoldPlace, (30, -30).
            var textPool = Add(Make("TextPool"), "Game.TextPool", ("TextPrefab", TextPrefab()), ("HoldPlace", new Vector2(30, -30)),
                ("Nums", Enumerable.Range(0, 10).Select(_ => UnityEngine.Sprite.Create(0.22f, 0.3f)).ToArray()),
                ("SpecialSprites", new[] { 0.6f, 0.2f, 0.3f, 0.3f, 0.3f }.Select(w => UnityEngine.Sprite.Create(w, 0.3f)).ToArray()));
            var stun = Make("Stun", Prefabs);
            Sprite(stun, 0.6f, 0.3f, 2000);
            // The pooled stun prefab gets one looping Stun state.
            var stanPool = Add(Make("StanEffectPool"), "Game.StanEffectPool",
                ("AnimatorPrefab", Animate(stun, new AnimatorController().State("Stun", 1, true))), ("HoldPlace", new Vector2(30, -30)));

            var controller = Make("GameController");
            var click = Make("ClickEffect", Prefabs);
            // The prefab's ClickEffect gets its own particle system as Effect, which
            // ClickEffect.Play then plays.
            Add(controller, "ClickEffectPool", ("Holder", new Vector3(40, 40)),
                ("Prefab", Add(click, "ClickEffect", ("Effect", click.AddComponent<ParticleSystem>()))));
            var ui = Canvas();
            var blockPos = Ui("BlockPos", ui, 0, -420, 1920, 10);
            // Arguments run left to right, so the whole UI is built inside this call before
            // GameController is added. Its HideGraphic holds only the hud, so the LevelDoneBtn
            // below is parented to the hud.
            var game = Add(controller, "Game.GameController", ("WaveController", waveController), ("Schedule", schedule),
                ("GameUi", GameUi(ui, controller, endAudio)), ("CameraScaler", scaler), ("TextPool", textPool), ("StanEffectPool", stanPool),
                ("Maps", maps), ("Datas", Enumerable.Range(0, 16).Select(i => Resources.Load<TextAsset>("Levels/Level" + i)).ToArray()),
                ("GameFild", new Vector3(12, 8)), ("BlockPos", blockPos), ("MusicSources", new[] { music }), ("SoundSources", new[] { endAudio }));
            // The HUD's button whose click ends the battle at once as a win (GameController.LevelDone), below the pause button.
            Button("LevelDoneBtn", ((Transform[])Get(Get(game, "GameUi"), "HideGraphic"))[0], 880, 360, 120, 100, Call(game, "LevelDone"));
        }

        /// <summary>
        /// The player stands at (7, 0) with a 1 by 1.6 sprite and a box of the same size.
        /// </summary>
        private static void BuildPlayer()
        {
            var go = Make("Player", null, 7, 0);
            go.tag = "Player";
            Sprite(go, 1, 1.6f, 10);
            // Stats and DefaultStats are two separate components with equal values: hp 100, speed
            // 0, force 10, range 20, fire rate 1, fire speed 15.
            var stats = MakeStats(go, 100, 0, 10, 20, 1, 15);
            var defaults = MakeStats(go, 100, 0, 10, 20, 1, 15);
            var hends = Make("Hends", go.transform, -0.2f, 0.3f);
            // ArrowStart sits 0.5 left of Hends, which sits at (-0.2, 0.3) from the player.
            var arrowStart = Make("ArrowStart", hends.transform, -0.5f, 0);
            // The order Ranger, Mage, Druid matches the RangerPts, MagePts and DruidPts texts of
            // the skills panel.
            var effects = new[] { "RangerEffect", "MageEffect", "DruidEffect" }.Select(n => Particles(n, go.transform)).ToArray();
            var levelUp = Particles("LevelUpEffect", go.transform);
            levelUp.main.duration = 1.5f;
            // Each state's pairs are a time and a method name, e.g. OnAttackHendler at 0.5 of
            // Attack. Death does not loop.
            var controller = new AnimatorController()
                .State("Idle", 1, true, "Idle")
                .State("Attack", 1, true, "Attack", (0.5f, "OnAttackHendler"))
                .State("Death", 1, false, "Death", (0.9f, "OnDeath"))
                .Float("Rotate")
                .Layer("Rotate");
            var animator = Animate(go, controller);
            var collider = Box(go, 1, 1.6f);
            go.AddComponent<ActionController>();
            var hendler = go.AddComponent<PlayerAttackHendler>();
            // AttackObjects keep the order of the Attacks table, so Arrow is index 0 and
            // RootsAttack index 8.
            Set(go.AddComponent<Player>(), ("Stats", stats), ("DefaultStats", defaults), ("Animator", animator), ("Collider", collider),
                ("Blood", Particles("Blood", go.transform)), ("LevelUp", levelUp), ("AttackObjects", Attacks.Select(AttackPrefab).ToArray()),
                ("GameData", new GameData()), ("Effects", effects), ("Hends", hends.transform), ("ArrowStart", arrowStart.transform),
                ("AttackHendler", hendler), ("StartPosOffset", new Vector3(0, 0.8f)));
        }

        /// <summary>
        /// Enemies pass only four values, so their fireRate and fireSpeed stay 0.
        /// </summary>
        private static Stats MakeStats(GameObject go, float hp, float speed, float force, float range, float fireRate = 0, float fireSpeed = 0)
        {
            return Set(go.AddComponent<Stats>(), ("hp", hp), ("speed", speed), ("attackForce", force), ("range", range),
                ("fireRate", fireRate), ("fireSpeed", fireSpeed));
        }

        /// <summary>
        /// Every attack gets AttackStats with Range 20, the same as the player's range.
        /// </summary>
        private static AttackObject AttackPrefab((string Class, float Area, string Particles, (string, object)[] Fields) a)
        {
            var go = Make(a.Class, Prefabs);
            var fields = new List<(string, object)>(a.Fields) { ("Stats", new AttackStats { Range = 20 }) };
            // Names ending in Prefab are built as separate prefabs, the rest as children.
            // LightningAttack gets LightningEffect and LightningMeteor as children and
            // CollateralDamagePrefab on its own. SpikeAttack's empty string gives no entries.
            fields.AddRange(a.Particles.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(n => (n, (object)Particles(n, n.EndsWith("Prefab") ? Prefabs : go.transform))));
            // Area 0 marks Arrow and HotshotArrow: a thin 0.8 by 0.15 sprite with a 0.3 box as
            // _collider.
            if (a.Area == 0)
            {
                Sprite(go, 0.8f, 0.15f, 500);
                fields.Add(("_collider", Box(go, 0.3f, 0.3f)));
            }
            else
            {
                // Each area is a.Area wide and 0.7 times as tall, e.g. ThunderstormAttack 4 by
                // 2.8. SpikeAttack alone gets three.
                var areas = Enumerable.Range(0, a.Class == "SpikeAttack" ? 3 : 1).Select(i =>
                {
                    var area = Make("Area" + i, go.transform);
                    Sprite(area, a.Area, a.Area * 0.7f, 5);
                    return (Collider2D)Box(area, a.Area, a.Area * 0.7f);
                }).ToArray();
                // SpikeAttack's Area field takes the whole Collider2D array; the others take only
                // the single collider.
                fields.Add(("Area", a.Class == "SpikeAttack" ? areas : (object)areas[0]));
            }
            return (AttackObject)Add(go, "Game.AttackObjects." + a.Class, fields.ToArray());
        }

        /// <summary>
        /// The type is a path below Game.AttackObjects, e.g. EnemyAO.Arrow. EnemyArrow is 0.6 by
        /// 0.1 at speed 8, and EnemyMagic 0.4 by 0.4 at speed 6.
        /// </summary>
        private static AttackObject Shot(string name, string type, float width, float height, float speed)
        {
            var go = Make(name, Prefabs);
            Sprite(go, width, height, 500);
            var fields = new List<(string, object)> { ("Stats", new AttackStats { Speed = speed }) };
            // Only the magic shot gets a Glow particle child.
            if (type.EndsWith("Magic"))
                fields.Add(("ParticleSystem", Particles("Glow", go.transform)));
            return (AttackObject)Add(go, "Game.AttackObjects." + type, fields.ToArray());
        }

        /// <summary>
        /// The Enemies comment's exp rule gives, e.g., Wolf (class 0, hp 20): 2 + 7 = 9, and Golem
        /// (class 15, hp 300): 30 + 112 = 142.
        /// </summary>
        private static Component Enemy(int id, Dictionary<string, AttackObject> shots)
        {
            var e = Enemies[id];
            var go = Make(e.Name, Prefabs);
            Sprite(go, e.Width, e.Height, 10);
            var stats = MakeStats(go, e.Hp, e.Speed, e.Force, e.Range);
            var defaults = MakeStats(go, e.Hp, e.Speed, e.Force, e.Range);
            // The hp bar sits 0.25 above the head: for Troll, height 1.5, at y = 1.0.
            var hpHolder = Make("HpHolder", go.transform, 0, e.Height / 2 + 0.25f);
            var hpMask = Make("HpMask", hpHolder.transform);
            Sprite(hpMask, 1, 0.1f, 11);
            var hp = Make("Hp", hpHolder.transform);
            // Hp at 12 over HpMask at 11, both 1 by 0.1.
            Sprite(hp, 1, 0.1f, 12);
            // Phoenix alone gets a Fly state; this same name is stored as DefaultAnimation, so the
            // two must match.
            var walk = e.Name + (e.Class == "Phoenix" ? " Fly" : " Walk");
            var controller = new AnimatorController()
                .State(walk, 1, true, "Move", e.Class == "Ghost" ? new[] { (0.5f, "Hide") } : new (float, string)[0])
                .State(e.Name + " Idle", 1, true, "Idle")
                .State(e.Name + " Attack", 1, true, "Attack", (0.5f, "OnAttack"))
                .State(e.Name + " Death", 0.5f, false, "Death");
            // Roots sit at the feet (y = -Height/2), while StartPosOffset lifts by Height/2.
            var fields = new List<(string, object)>
            {
                ("Class", id), ("Stats", stats), ("DefaultStats", defaults), ("Hp", hp.transform), ("HpHolder", hpHolder.transform),
                ("HpMask", hpMask.transform), ("Roots", Make("Roots", go.transform, 0, -e.Height / 2).transform), ("DefaultAnimation", walk),
                ("StartPosOffset", new Vector3(0, e.Height / 2)), ("MinX", -0.3f), ("MaxX", 0.3f), ("MinY", 0.3f), ("MaxY", 0.6f),
            };
            // Ranged rows fire the shared shot from AttackPosition on the left edge (x =
            // -Width/2). Melee rows get WidthExtends instead, e.g. Golem, width 1.6: 0.5 + 0.8 =
            // 1.3.
            if (e.Shot != null)
            {
                fields.Add(("AttackObjectPrefab", shots[e.Shot]));
                fields.Add(("AttackPosition", Make("AttackPosition", go.transform, -e.Width / 2, 0.2f).transform));
            }
            else
                fields.Add(("WidthExtends", 0.5f + e.Width / 2));
            // Class-specific states are added here, before Animate at the end, so they are part of
            // the enemy's animator.
            switch (e.Class)
            {
                case "Shaman":
                    controller.State(e.Name + " Heal", 1, false, "Heal", (0.6f, "OnHeal"));
                    break;
                case "Magician":
                    controller.State(e.Name + " Teleport", 0.6f, false, "Teleportation", (0.8f, "OnTeleportation"));
                    break;
                case "Necromancer":
                    // the clip ends back in Attack, as the state's exit transition does
                    controller.State(e.Name + " Raise", 1, false, "Resurrection", (0.6f, "OnResurrection"), (0.95f, "Attack"));
                    fields.Add(("EffectPrefab", Particles("RaiseEffect", Prefabs)));
                    break;
                case "Druid":
                    // The state name is literal; only the Druid row has this class, so it equals
                    // e.Name + " Summon".
                    controller.State("Druid Summon", 1, false, "Exhortation", (0.7f, "OnExhortation"));
                    fields.Add(("ExhortationPos", Make("ExhortationPos", go.transform, -1, 0).transform));
                    fields.Add(("EffectPrefab", Particles("SummonEffect", Prefabs)));
                    break;
                case "Phoenix":
                    // The three-second Egg runs EnableAgg at 0.1 and Revival at 0.95, with EggHp
                    // 40 and the hp bar moved to 0.6.
                    controller.State(e.Name + " Egg", 3, false, "Egg", (0.1f, "EnableAgg"), (0.95f, "Revival"));
                    fields.Add(("EggHp", 40f));
                    fields.Add(("HpHplderPosY", 0.6f));
                    break;
                case "Ghost":
                    fields.Add(("HideCooldown", 6f));
                    fields.Add(("HideTime", 2f));
                    fields.Add(("Distance", 4f));
                    break;
            }
            fields.Add(("Animator", Animate(go, controller)));
            fields.Add(("Collider", Box(go, e.Width, e.Height)));
            if (e.Class == "Phoenix")
            {
                // AggCollider is 60% of the body height and starts disabled; the body Collider
                // stays the full size.
                var agg = Box(go, e.Width, e.Height * 0.6f);
                agg.enabled = false;
                fields.Add(("AggCollider", agg));
            }
            go.AddComponent<ActionController>();
            return Add(go, "Game.Enemies." + e.Class, fields.ToArray());
        }

        /// <summary>
        /// The damage text prefab has one Letter child the size of a digit sprite, at 3000, the
        /// highest sprite value in the scene.
        /// </summary>
        private static Transform TextPrefab()
        {
            var text = Make("DamageText", Prefabs);
            Sprite(Make("Letter", text.transform), 0.22f, 0.3f, 3000);
            return text.transform;
        }

        // The battle UI, on the canvas (pixels): HUD, skill buttons, pause menu, skills panel, end panels, tutorial.
        private static Component GameUi(Transform ui, GameObject controller, AudioSource endAudio)
        {
            // GameUi sits on the canvas object itself and receives most of its fields in the last
            // Set of this method.
            var gameUi = ui.gameObject.AddComponent(Type("Game.UI.GameUi"));
            var hud = Ui("Hud", ui, 0, 0, 1920, 1080);
            var wavePanel = Fill("WavePanel", hud, 0, 200, 800, 120, 0);
            // Four wave markers of 80 pixels at x = 500, 580, 660 and 740, on the top row at y =
            // 490.
            var wavaObjs = Enumerable.Range(0, 4).Select(i => Ui("Wave" + i, hud, 500 + i * 80, 490, 80, 80)).ToArray();
            var skillsBtn = Button("SkillsBtn", hud, 850, -400, 150, 150, Call(gameUi, "OnSkillsBtn_Click"));
            var skillsBtnAnimator = Animate(skillsBtn.gameObject, new AnimatorController().State("Pulse", 1, true));
            // The skills button's pulse animator starts off.
            skillsBtnAnimator.enabled = false;
            Button("MenuBtn", hud, 900, 490, 100, 100, Call(gameUi, "OnMenuBtn_Click"));
            // Nine slots from x = -820 to 540, 170 apart. Slot i is named and calls UseSkill with
            // i * 3, so the slots use skills 0, 3, ... 24.
            var slots = Enumerable.Range(0, 9).Select(i =>
            {
                var b = Button("Skill" + i * 3, hud, -820 + i * 170, -450, 150, 150, Call(gameUi, "UseSkill", i * 3)).transform;
                var timer = Text("Timer" + i, b, 0, 0, "", 150, 60);
                timer.enabled = false;
                // Per slot: Hider full at fill 1, Selecter 10 pixels larger, Blick at the corner,
                // Gray and Enabled covers, and Timer text disabled.
                return (Hider: Fill("Hider" + i, b, 0, 0, 150, 150, 1), Selecter: Image("Selecter" + i, b, 0, 0, 160, 160, false),
                    Gray: Image("Gray" + i, b, 0, 0, 150, 150), Blick: Image("Blick" + i, b, -77, -77, 40, 150, false),
                    Enabled: Image("Enabled" + i, b, 0, 0, 150, 150), Timer: timer);
            }).ToArray();
            // The volley hint sits 150 pixels above slot 0, at x = -820, and starts hidden.
            var volleyHint = Image("VolleyHint", hud, -820, -300, 100, 100).gameObject;
            volleyHint.SetActive(false);

            var hider = Image("Hider", ui, 0, 0, 1920, 1080);
            // The full-screen hider is black at alpha 0 and starts inactive.
            hider.color = new Color(0, 0, 0, 0);
            hider.gameObject.SetActive(false);
            // The pause menu; "MusicOn" is shown while music plays: pressing it switches music off, and so on.
            var menu = Ui("MenuPanel", ui, 0, 0, 1920, 1080);
            Text("MenuTitle", menu, 0, 420, "PAUSE", 600, 100);
            // Button names drop the part from the underscore on, e.g. ResumeBtn. Rows sit at y =
            // 250, 0 and -250.
            var left = new[] { "ResumeBtn_Click", "RestartBtn_Click", "ToMapBtn_Click" }.Select((handler, i) =>
            {
                var row = Ui("MenuLeft" + i, menu, 0, 250 - i * 250, 400, 150);
                Button(handler.Split('_')[0], row, -250, 0, 400, 150, Call(gameUi, handler));
                return row;
            }).ToArray();
            var toggles = new Dictionary<string, GameObject>();
            var right = new[] { "Music", "Sound", "Vibro" }.Select((n, i) =>
            {
                var row = Ui("MenuRight" + i, menu, 0, 250 - i * 250, 400, 150);
                // On and Off share one spot; On calls the Enable method with false and Off with
                // true. Their keys, such as MusicOn, become the GameUi field names at the toggles
                // Set.
                toggles[n + "On"] = Button(n + "On", row, 250, 0, 150, 150, Call(gameUi, n + "Enable", false)).gameObject;
                toggles[n + "Off"] = Button(n + "Off", row, 250, 0, 150, 150, Call(gameUi, n + "Enable", true)).gameObject;
                return row;
            }).ToArray();
            menu.gameObject.SetActive(false);
            var preloader = Image("Preloader", ui, 0, 0, 1920, 1080).gameObject;
            preloader.SetActive(false);

            var skills = Make("LevelUpPanel", ui);
            var panel = Ui("SkillsPanel", skills.transform, 0, 0, 1600, 1000);
            Image("SkillsBack", panel, 0, 0, 1600, 1000);
            var header = Ui("SkillsHeader", panel, 0, 440, 800, 100);
            Animate(header.gameObject, new AnimatorController().State("Open", 0.5f, false));
            var headerText = Text("SkillsTitle", header, 0, 0, "", 800, 100);
            header.gameObject.SetActive(false);
            // One point text per tree, at x = -520, 0 and 520.
            var treePts = new[] { "RangerPts", "MagePts", "DruidPts" }.Select((n, t) => Text(n, panel, -520 + t * 520, 300)).ToArray();
            // id is the name's index in Enum.GetNames, which lists names in value order; Tytor
            // reads elements by casting Skills values to this index.
            var elements = Enum.GetNames(typeof(Skills)).Select((name, id) => SkillElement(name, id, panel)).ToArray();
            // Made before ResetBtn, whose click calls its Show.
            var refinement = Refinement(ui);
            var resetBtn = Button("ResetBtn", panel, -600, -430, 250, 100, Call(refinement, "Show"));
            Button("SkillsCloseBtn", panel, 740, 440, 100, 100, Call(gameUi, "OnSkillsCloseBtn_Click"));
            var skillPopup = SkillPopup(controller, ui);
            // The skills panel rests active at its start scale (nothing): LevelUpPanel.Init, run as the scene wakes,
            // finds its UiSkillElements with GetComponentsInChildren, which skips inactive objects.
            panel.localScale = Vector3.zero;
            // _panelStartScale zero matches the panel's scale set just above.
            var levelUpPanel = Add(skills, "Game.UI.LevelUpPanel", ("SkillPopup", skillPopup), ("_curve", Curve), ("_panelStartScale", Vector3.zero),
                ("Panel", panel), ("ResetButton", resetBtn), ("Header", header), ("UiSkillElements", elements), ("HederText", headerText),
                ("AvailablePtsText", Text("AvailablePts", panel, 0, 360, "", 600)), ("RangerPTS", treePts[0]), ("MagePTS", treePts[1]),
                ("DruidPTS", treePts[2]));
            // The refinement panel's yes pays, resets the skills and hides the panel.
            var refineYes = (Button)Get(refinement, "YesButton");
            // Listeners run in the order added: pay, reset the skills, then hide.
            foreach (var action in new[] { Call(refinement, "OnYesBtn_Ckick"), Call(levelUpPanel, "OnResetBtn_Click"), Call(refinement, "Hide") })
                refineYes.onClick.AddListener(action);

            var like = Make("Like", ui).AddComponent(Type("Game.UI.LikePanel"));
            var likePanel = Ui("LikePanel", like.transform, 0, 0, 900, 600);
            Text("LikeTitle", likePanel, 0, 200, "Do you like the game?", 800);
            // Yes runs the panel's OnYesBtn_Click before returning to the map; No only returns to
            // the map.
            Button("LikeYes", likePanel, -200, -200, 250, 100, Call(like, "OnYesBtn_Click"), Call(gameUi, "ToMapBtn_Click"));
            Button("LikeNo", likePanel, 200, -200, 250, 100, Call(gameUi, "ToMapBtn_Click"));
            Set(like, ("_curve", Curve), ("_panelStartScale", new Vector3(0.3f, 0.3f, 1)), ("Panel", likePanel),
                ("Circle", Image("Circle", likePanel, 0, 0, 500, 500)));
            likePanel.gameObject.SetActive(false);

            Set(gameUi, toggles.Select(t => (t.Key, (object)t.Value)).ToArray());
            // PlayerHp lies over its mask at fill 1, and XP starts at fill 0. Each slot list keeps
            // slot order. Tytor gets the Skill0 button's position. WinClip and LoseClip are
            // one-second clips: 44100 samples at 44100 Hz, one channel.
            return Set(gameUi, ("Preloder", preloader), ("PlayerHpMask", Fill("PlayerHpMask", hud, -650, 490, 500, 30, 1)),
                ("PlayerHp", Fill("PlayerHp", hud, -650, 490, 500, 30, 1)), ("PlayerXpMask", Fill("PlayerXpMask", hud, -650, 450, 500, 20, 0)),
                ("PlayerXp", Fill("PlayerXp", hud, -650, 450, 500, 20, 0)), ("Hider", hider), ("WavePanel", wavePanel),
                ("HpText", Text("HpText", hud, -650, 490, "", 400, 40)), ("XpText", Text("XpText", hud, -650, 450, "", 400, 30)),
                ("WaveText", Text("WaveText", wavePanel.transform, 0, 0, "", 600, 100)), ("LevelText", Text("LevelText", hud, -930, 470, "", 80, 80)),
                ("Hiders", slots.Select(s => s.Hider)), ("Selecter", slots.Select(s => s.Selecter)), ("GraySkills", slots.Select(s => s.Gray)),
                ("Blicks", slots.Select(s => s.Blick)), ("Enabled", slots.Select(s => s.Enabled)), ("Timers", slots.Select(s => s.Timer)),
                ("MenuPanel", menu), ("LevelUpPanel", levelUpPanel), ("SkillPopup", skillPopup),
                ("WinPanel", EndPanel("Win", "VICTORY", ui, Call(gameUi, "EndBtn"))), ("LosePanel", EndPanel("Lose", "DEFEAT", ui, Call(gameUi, "EndBtn"))),
                ("Tytor", Tytor(ui, gameUi, slots[0].Hider.transform.parent.localPosition, elements)), ("HideGraphic", new[] { hud }), ("LikePanel", like),
                ("SkillBtnParticleSystem", Particles("SkillsBtnEffect", skillsBtn.transform)), ("SkillBtnAnimator", skillsBtnAnimator),
                ("WavaObjs", wavaObjs), ("WaveImages", wavaObjs.Select((w, i) => Fill("WaveImage" + i, w, 0, 0, 70, 70, 0))), ("EndAudioSource", endAudio),
                ("WinClip", AudioClip.Create("Win", 44100, 1, 44100, false)), ("LoseClip", AudioClip.Create("Lose", 44100, 1, 44100, false)),
                ("villey_arrow_tutor", volleyHint), ("MenuBtnsLeft", left), ("MenuBtnsRight", right));
        }

        private static Image Fill(string name, Transform parent, float x, float y, float width, float height, float fill)
        {
            var image = Image(name, parent, x, y, width, height);
            // Callers pass only 0 (empty) or 1 (full).
            image.fillAmount = fill;
            return image;
        }

        // A skill of the skills panel, named by its Skills name: three trees of nine, three to a row.
        private static Component SkillElement(string name, int id, Transform panel)
        {
            // The column of trees is id / 9 (520 apart), the column within a tree is id % 3 (160
            // apart), and the row is (id % 9) / 3 (200 apart). For example, id 13 gives x = -700 +
            // 520 + 160 = -20 and y = 180 - 200 = -20.
            var button = Button(name, panel, -700 + id / 9 * 520 + id % 3 * 160, 180 - id % 9 / 3 * 200, 140, 140);
            var select = Image("Select", button.transform, 0, 0, 150, 150);
            select.gameObject.SetActive(false);
            var element = Add(button.gameObject, "Game.UI.UiSkillElement", ("SkillId", id), ("SelectImage", select),
                ("ShortText", Text(name + "Level", button.transform, 50, -50, "", 60, 40)));
            // Select is wired after the element exists, since the listener targets it.
            button.onClick.AddListener(Call(element, "Select"));
            return element;
        }

        /// <summary>
        /// The popup component goes on the GameController object, while its panel sits on the
        /// canvas and starts inactive.
        /// </summary>
        private static Component SkillPopup(GameObject controller, Transform ui)
        {
            var panel = Ui("SkillPopupPanel", ui, 0, 0, 900, 700);
            Image("PopupBack", panel, 0, 0, 900, 700);
            var confirm = Button("PopupConfirm", panel, 150, -260, 250, 100);
            var glow = Image("PopupGlow", confirm.transform, 0, 0, 270, 120);
            var popup = Add(controller, "Game.UI.SkillPopup", ("_curve", Curve), ("_panelStartScale", new Vector3(0.3f, 0.3f, 1)),
                ("Panel", panel), ("HederText", Text("PopupTitle", panel, 0, 290, "", 800)),
                ("CurrentStateText", Text("PopupCurrent", panel, -220, 50, "", 400, 300)),
                ("FeatureStateText", Text("PopupNext", panel, 220, 50, "", 400, 300)), ("PointCountText", Text("PopupPts", panel, -250, -260, "", 300)),
                ("Animator", Animate(glow.gameObject, new AnimatorController().State("Glow", 1, true))), ("ConfirmButton", confirm),
                ("ArrowImage", Image("PopupArrow", panel, 0, 50, 60, 60)));
            // Confirm and close are wired after the popup exists; the confirm glow loops.
            confirm.onClick.AddListener(Call(popup, "OnConformBtn_Click"));
            Button("PopupClose", panel, 400, 300, 80, 80, Call(popup, "Hide"));
            panel.gameObject.SetActive(false);
            return popup;
        }

        /// <summary>
        /// YesButton gets no listeners here. GameUi adds pay, reset and hide once the LevelUpPanel
        /// exists, while No only hides.
        /// </summary>
        private static Component Refinement(Transform ui)
        {
            var holder = Make("RefinementPanel", ui);
            var block = Image("RefineBlock", holder.transform, 0, 0, 1920, 1080, false);
            var panel = Ui("RefinePanel", holder.transform, 0, 0, 800, 500);
            Text("RefineTitle", panel, 0, 150, "Reset all skills?", 700);
            var refinement = Add(holder, "Game.UI.RefinementPanel", ("_curve", Curve), ("_panelStartScale", new Vector3(0.3f, 0.3f, 1)),
                ("BlockImage", block), ("Panel", panel), ("YesButton", Button("RefineYes", panel, -180, -150, 250, 100)),
                ("CostText", Text("RefineCost", panel, 0, 30, "", 600)));
            Button("RefineNo", panel, 180, -150, 250, 100, Call(refinement, "Hide"));
            panel.gameObject.SetActive(false);
            return refinement;
        }

        /// <summary>
        /// Used for both Win and Lose, with one EndBtn handler for both; panel and header start
        /// inactive.
        /// </summary>
        private static Component EndPanel(string name, string title, Transform ui, UnityAction endBtn)
        {
            var holder = Make(name, ui);
            var panel = Ui(name + "Panel", holder.transform, 0, 0, 1000, 800);
            var header = Ui(name + "Header", panel, 0, 300, 800, 150);
            Animate(header.gameObject, new AnimatorController().State("Open", 0.5f, false));
            Text(name + "Title", header, 0, 0, title, 800, 150);
            header.gameObject.SetActive(false);
            var body = Text(name + "Text", panel, 0, 0, "", 800, 400);
            Button("EndBtn", panel, 0, -320, 300, 100, endBtn);
            panel.gameObject.SetActive(false);
            return Add(holder, "Game.UI.EndPanel", ("Panel", panel), ("Header", header), ("BodyText", body));
        }

        // The tutorial: its areas (0 first skill, 1 skill popup, 5 reset, 6 area attack, 7 its target, 8 mage skill,
        // 10 the menu's next level) over what they point at; a click on an enabled area runs its AreaEvent.
        private static Component Tytor(Transform ui, Component gameUi, Vector3 firstSkill, Component[] elements)
        {
            // The full-screen overlay holds eleven click areas, a shadow, arrow, circle and light,
            // and a hidden reset hint.
            var go = Ui("Tytor", ui, 0, 0, 1920, 1080).gameObject;
            var shadow = Image("TytorShadow", go.transform, 0, 0, 1920, 1080, false);
            var area = Image("TytorArea", go.transform, 0, 0, 200, 200);
            area.gameObject.SetActive(false);
            // Area 5 sits at (-600, -430), ResetBtn's position. Areas 0, 1 and 8 copy the
            // positions of the first skill slot and of the Impair and Ignite elements. All others
            // stay at zero.
            var at = new Dictionary<int, Vector3>
            {
                [0] = firstSkill, [1] = elements[(int)Skills.Impair].transform.localPosition,
                [8] = elements[(int)Skills.Ignite].transform.localPosition, [5] = new Vector3(-600, -430),
            };
            // Eleven areas, 0 to 10, each 160 pixels.
            var areas = Enumerable.Range(0, 11).Select(i =>
            {
                var p = at.TryGetValue(i, out var v) ? v : Vector3.zero;
                return Image("TytorArea" + i, go.transform, p.x, p.y, 160, 160, false);
            }).ToArray();
            var tytorActions = go.AddComponent<ActionController>();
            // With _move zero and _endAlpha 1, ActionController.Play fades the tutorial in over
            // 0.7 seconds without moving it.
            Set(tytorActions, ("_move", Vector3.zero), ("_endAlpha", 1f));
            var resetInfo = Text("ResetInfo", go.transform, 0, 0, "Reset your skills here", 600).gameObject;
            resetInfo.SetActive(false);
            var tytor = Add(go, "Game.UI.Tytor", ("ActionController", tytorActions), ("_curve", Curve), ("_endFade", 0.6f),
                ("Arrow", Image("TytorArrow", go.transform, 0, 0, 100, 100, false)), ("Area", area),
                ("Circle", Image("TytorCircle", go.transform, 0, 0, 200, 200, false)), ("Shadow", shadow), ("ResetInfo", resetInfo),
                ("Areas", areas), ("LightAreas", new[] { Image("TytorLight0", go.transform, 0, 0, 200, 200, false) }));
            // Areas 2, 3, 4 and 9 get no AreaEvent; 6 and 10 get one with no listeners.
            var events = new Dictionary<int, UnityAction[]>
            {
                [0] = new[] { Call(tytor, "Hide"), Call(gameUi, "UseSkill", 0) },
                [1] = new[] { Call(tytor, "Hide"), Call(elements[(int)Skills.Impair], "Select") },
                [5] = new[] { Call(tytor, "Hide") },
                [6] = new UnityAction[0],
                [7] = new[] { Call(tytor, "SetPlayerTerget"), Call(tytor, "Hide") },
                [8] = new[] { Call(tytor, "Hide"), Call(elements[(int)Skills.Ignite], "Select") },
                [10] = new UnityAction[0],
            };
            foreach (var pair in events)
            {
                // Each area gets its own event, run in list order: area 7 sets the target before
                // hiding, while areas 1 and 8 hide before selecting a skill.
                var clicked = new Button.ButtonClickedEvent();
                foreach (var action in pair.Value)
                    clicked.AddListener(action);
                Add(areas[pair.Key].gameObject, "Game.UI.AreaEvent", ("ClickedEvent", clicked));
            }
            return tytor;
        }
    }
}
