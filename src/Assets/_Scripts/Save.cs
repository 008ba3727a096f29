/*
 * Keeps player progress and settings in one JSON file under Application.persistentDataPath. The
 * static constructor loads a single shared Instance, falling back to defaults when the file is
 * missing, cannot be parsed or parses to null, and writes it straight back. Setters for sound,
 * music, coin and level assign the field, raise their change event and then rewrite the whole
 * file; vibration saves without an event, Pts raises an event without saving, and Exp and
 * LastLevel do neither. Each write goes to a temporary file that then replaces the real one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Assets._Scripts
{
    [System.Serializable]
    public class Save
    {
        public const string RefinementPrefix = "RefinementPrefix_&68_";
        public const string PlayerNameKey = "PlayerNameKey_ihyb^&*(hn76b";
        public const string FirstSkillKey = "FirstSkillKey_OAKINb;ma987y";
        public const string PerkKey = "PerkKey_hbn657687980h";
        public const string SkillPopUpKey = "SkillPopUpKey_Ky789)*_)HIN";
        public const string AreaAttackKey = "AreaAttackKey_nayrt76*(*YVB56t7bn";
        public const string ResetKey = "ResetKey_MOy789h&89j231";
        public const string BobusKeyPrefix = "BobusKeyPrefix_";
        public const string AchiveKeyPrefix = "AchiveKeyPrefix_";
        public const string FirstStartKey = "FirstStartKey_Om8u7t68()*UHBbt6798";
        public const string VersionKey = "VersionKey_YTV&^^()fg7h8j8gfwerw";
        public const string MagicSkillPopUp = "MagicSkillPopUp_9u8g76&D*F^g97";

        /// <summary>
        /// File name with no extension; SaveProgress writes FileName plus ".tmp" first and swaps it
        /// in.
        /// </summary>
        private const string FileName = "SaveData";

        /// <summary>
        /// Assigned once by the static constructor, before any code can reach it.
        /// </summary>
        public static readonly Save Instance;
        /// <summary>
        /// JsonUtility serializes these public fields rather than the properties below, so these
        /// lowercase fields are what the file actually holds.
        /// </summary>
        public int level;
        public int lastLevel;
        public int coin;
        public int pts;
        public float exp;
        public bool isSound;
        public bool isMusic;
        public bool isVibro;
        public List<Skill> PlayerSkills;
        public List<Perk> PlayerPerks;
        public List<string> OpenItems;

        /// <summary>
        /// Marked serializable so JsonUtility can store it inside the PlayerSkills list.
        /// </summary>
        [System.Serializable]
        public class Skill
        {
            public Skills Id;
            public int Level;
        }

        [System.Serializable]
        public class Perk
        {
            public Perks Id;
            public int Level;
        }

        /// <summary>
        /// Every assignment, even to the same value, fires the event and rewrites the file.
        /// </summary>
        public bool IsSound
        {
            get { return isSound; }
            set
            {
                isSound = value;
                if (OnSoundSwithChange != null)
                {
                    OnSoundSwithChange(value);
                }
                SaveProgress();
            }
        }

        public bool IsMusic
        {
            get { return isMusic; }
            set
            {
                isMusic = value;
                if (OnMusicSwithChange != null)
                {
                    OnMusicSwithChange(value);
                }
                SaveProgress();
            }
        }

        /// <summary>
        /// For example, Coin += 5 with coin at 10 stores 15, passes 15 to OnCoinCountChange and
        /// then saves.
        /// </summary>
        public int Coin
        {
            get { return coin; }
            set
            {
                coin = value;
                if (OnCoinCountChange != null)
                {
                    OnCoinCountChange(coin);
                }
                SaveProgress();
            }
        }

        public int Level
        {
            get { return level; }
            set
            {
                level = value;
                if (OnLevelChange != null)
                {
                    OnLevelChange(level);
                }
                SaveProgress();
            }
        }

        /// <summary>
        /// Private and not serialized, so it starts at 0 each run, just as Time.time does; it holds
        /// the Time.time of the last save.
        /// </summary>
        private float _gameTimeTmp = 0f;
        public float gameTime;
        /// <summary>
        /// The setter is private, so only SaveProgress advances the stored play time.
        /// </summary>
        public float GameTime { get { return gameTime; } private set { gameTime = value; } }
        /// <summary>
        /// Neither raises an event nor saves; a new value reaches disk only at the next
        /// SaveProgress.
        /// </summary>
        public float Exp
        {
            get { return exp; }
            set { exp = value; }
        }

        /// <summary>
        /// Notifies listeners but does not save, unlike Coin and Level.
        /// </summary>
        public int Pts
        {
            get { return pts; }
            set
            {
                pts = value;
                if (OnPtsChange != null)
                {
                    OnPtsChange(pts);
                }
            }
        }

        public int LastLevel
        {
            get { return lastLevel; }
            set { lastLevel = value; }
        }

        /// <summary>
        /// Saves on every set but, unlike sound and music, has no change event.
        /// </summary>
        public bool IsVibro
        {
            get
            {
                return isVibro;
            }

            set
            {
                isVibro = value;
                SaveProgress();
            }
        }

        /// <summary>
        /// Handlers run synchronously inside the setters, before SaveProgress, so an exception from
        /// a handler stops that write.
        /// </summary>
        public event System.Action<bool> OnSoundSwithChange;
        public event System.Action<bool> OnMusicSwithChange;
        public event System.Action<int> OnCoinCountChange;
        public event System.Action<int> OnLevelChange;
        public event System.Action<int> OnPtsChange;        


        /// <summary>
        /// Saving right after loading makes sure the file exists from the first access on and
        /// starts the play-time count.
        /// </summary>
        static Save()
        {
            Instance = Init();
            Instance.SaveProgress();
        }

        /// <summary>
        /// Defaults for a new player: sound, music and vibration on, Volley at level 1, every other
        /// skill and every perk at 0, and no open items; numeric fields stay 0.
        /// </summary>
        public Save()
        {
            isSound = true;
            isMusic = true;
            isVibro = true;
            // One entry per Skills member in enum order; a new Skills member needs its entry added
            // at the //-->NewSkill marker.
            PlayerSkills = new List<Skill>
            {
                new Skill {  Id = Skills.Volley, Level = 1},
                new Skill {  Id = Skills.ArmoredVast, Level = 0},
                new Skill {  Id = Skills.Impair, Level = 0},
                new Skill {  Id = Skills.PiercingBolt, Level = 0},
                new Skill {  Id = Skills.Thornmail, Level = 0},
                new Skill {  Id = Skills.SilverArrows, Level = 0},
                new Skill {  Id = Skills.SpikeTrap, Level = 0},
                new Skill {  Id = Skills.QuickDraw, Level = 0},
                new Skill {  Id = Skills.LifeSteal, Level = 0},
                new Skill {  Id = Skills.Ignite, Level = 0},
                new Skill {  Id = Skills.Combustion, Level = 0},
                new Skill {  Id = Skills.BurnMark, Level = 0},
                new Skill {  Id = Skills.Lightning, Level = 0},
                new Skill {  Id = Skills.CollateralDamage, Level = 0},
                new Skill {  Id = Skills.Overcharge, Level = 0},
                new Skill {  Id = Skills.Thunderstorm, Level = 0},
                new Skill {  Id = Skills.Sorcery, Level = 0},
                new Skill {  Id = Skills.WizardsWrath, Level = 0},
                new Skill {  Id = Skills.Curse, Level = 0},
                new Skill {  Id = Skills.Poison, Level = 0},
                new Skill {  Id = Skills.Weakness, Level = 0},
                new Skill {  Id = Skills.ForceWave, Level = 0},
                new Skill {  Id = Skills.Exhaustion, Level = 0},
                new Skill {  Id = Skills.Debility, Level = 0},
                new Skill {  Id = Skills.Roots, Level = 0},
                new Skill {  Id = Skills.Focus, Level = 0},
                new Skill {  Id = Skills.ForceOfNature, Level = 0},
                //-->NewSkill
            };
            PlayerPerks = new List<Perk>
            {
                new Perk {Id = Perks.Vitality, Level = 0},
                 new Perk {Id = Perks.Accuracy, Level = 0},
                 new Perk {Id = Perks.Wisdom, Level = 0},
                 new Perk {Id = Perks.Streangth, Level = 0},
                 new Perk {Id = Perks.Dexterity, Level = 0},
                 new Perk {Id = Perks.Economy, Level = 0},
            };
            OpenItems = new List<string>();
        }

        /// <summary>
        /// Any exception while reading or parsing gives a fresh default Save in place of the stored
        /// one; the ?? covers a null parse result the same way.
        /// </summary>
        private static Save Init()
        {
            var path = string.Format("{0}/{1}", Application.persistentDataPath, FileName);
            if (!File.Exists(path))
            {
                return new Save();
            }

            using (var fileStream = new FileStream(path, FileMode.Open))
            {
                var sr = new StreamReader(fileStream);
                try
                {
                    return JsonUtility.FromJson<Save>(sr.ReadToEnd()) ?? new Save();
                }
                catch (System.Exception)
                {
                    return new Save();
                }
            }
        }

        /// <summary>
        /// Adds the elapsed play time before serializing, so the written JSON already holds the
        /// updated gameTime.
        /// </summary>
        public void SaveProgress()
        {
            // With saves at Time.time 12 and then 30, the first adds 12 - 0 = 12 and the second
            // adds 30 - 12 = 18.
            GameTime += Time.time - _gameTimeTmp;
            _gameTimeTmp = Time.time;
            var path = string.Format("{0}/{1}", Application.persistentDataPath, FileName);
            var jsonString = JsonUtility.ToJson(this);
            var tmpPath = path + ".tmp";
            using (var fileStream = new FileStream(tmpPath, FileMode.Create))
            {
                var sw = new StreamWriter(fileStream);
                sw.Write(jsonString);
                sw.Flush();
                // Flush(true) pushes the data through to disk before the swap, so the file that
                // replaces the save is complete.
                fileStream.Flush(true);
            }
            // File.Replace needs an existing destination, so the very first save moves the
            // temporary file into place instead; passing null keeps no backup.
            if (File.Exists(path))
                File.Replace(tmpPath, path, null);
            else
                File.Move(tmpPath, path);
        }
    }
}
