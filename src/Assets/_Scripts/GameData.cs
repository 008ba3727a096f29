/*
 * Holds the skill and perk tables, loaded from the JSON resource "PlayerSkillsHolder" and exposed
 * through a static Instance that Init sets. Lookups join the player's saved entries in
 * Save.Instance.PlayerSkills and PlayerPerks to table rows matched by both id and level. Skill ids
 * fall into three trees by numeric range: 0 to 8, 9 to 17, and 18 upward. Save writes the table
 * back as JSON under the project's Resources folder, where Restore reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All.SaveData;
using Assets._Scripts.Game;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets._Scripts
{
	[Serializable]
	public class GameData
	{
		public const string PlayerSkillsHolderFileName = "PlayerSkillsHolder";
		public List<Skill> Skills;
		public List<Perk> Perks;

		public static GameData Instance { get; private set; }

		public void Init()
		{
			Instance = this;
			// Restore returns a fresh GameData when the resource is absent, and then Skills and
			// Perks stay null.
			var defaultSkillHolder = Restore();
			
			Skills = defaultSkillHolder.Skills;
			Perks = defaultSkillHolder.Perks;
		}

		public Skill GetSkill(Skills skill)
		{
			var playerSkill = Assets._Scripts.Save.Instance.PlayerSkills.Find(s => s.Id == skill);
			// The row must match both the id and the player's current level; it is null when no
			// row has that level.
			return Skills.Find(s => s.Id == playerSkill.Id && s.Level == playerSkill.Level);
		}

		public Skill GetSkill(Skills skill, int level)
		{
			return Skills.Find(s => s.Id == skill && s.Level == level);
		}
		public float[] GetSkillParams(Save.Skill skill)
		{
			var skillField = Skills.Find(s => s.Id == skill.Id && s.Level == skill.Level);
			if (skillField == null)
			{
				// With no matching row, three zeros are returned instead of null.
				return new float[3];
			}
			
			return skillField.Params;
		}
		public float[] GetSkillParams(Skills skill)
		{
			
			var saveSkill = Assets._Scripts.Save.Instance.PlayerSkills.Find(s => s.Id == skill);
			return GetSkillParams(saveSkill);
		}

		public bool SkillCurrentMux(Skills skill, out int current, out int max)
		{
			var saveSkill = Assets._Scripts.Save.Instance.PlayerSkills.Find(s => s.Id == skill);
			current = saveSkill.Level;
			// The maximum is the highest level listed for this id. The result is true only for a
			// partly upgraded skill: level 0 gives false, 2 of 5 gives true, and 5 of 5 gives
			// false.
			max = Skills.Where(s => s.Id == skill).Max(s => s.Level);
			return current > 0 && current < max;
		}

		public int GetPtsInTree(SkillTree tree)
		{
			switch (tree)
			{
				case SkillTree.Ranger:
					// Sums levels by id range: a skill with id 10 at level 3 adds 3 to the Mage
					// total and nothing to the other two trees.
					return Assets._Scripts.Save.Instance.PlayerSkills.Sum(skill => (int) skill.Id < 9
						? skill.Level
						: 0);

				case SkillTree.Mage:
					return Assets._Scripts.Save.Instance.PlayerSkills.Sum(skill => (int) skill.Id > 8 && (int) skill.Id < 18
						? skill.Level
						: 0);

				case SkillTree.Druid:
					return Assets._Scripts.Save.Instance.PlayerSkills.Sum(skill => (int) skill.Id > 17
						? skill.Level
						: 0);
			}

			return 0;
		}

		public SkillTree GetTree(Skills skill)
		{
			// Uses the same id ranges as GetPtsInTree.
			if ((int) skill < 9)
			{
				return SkillTree.Ranger;
			}

			return (int) skill < 18
				? SkillTree.Mage
				: SkillTree.Druid;
		}

		public float[] GetPerkParams(Perks perk)
		{
			return GetPerk(perk).Params;
		}
		
		public Perk GetPerk(Perks perk)
		{
			var savePerk = Assets._Scripts.Save.Instance.PlayerPerks.Find(p => p.Id == perk);
			return GetPerk(perk, savePerk.Level);
		}
		public Perk GetPerk(Perks perk, int lvl)
		{
			return Perks.Find(p => p.Id == perk && p.Level == lvl);
		}

		public bool PerkCurrentMux(Perks perk, out int current, out int max)
		{
			var savePerk = Assets._Scripts.Save.Instance.PlayerPerks.Find(p => p.Id == perk);
			current = savePerk.Level;
			max = Perks.Where(p => p.Id == perk).Max(s => s.Level);
			// True whenever the saved perk level differs from the highest level in the table.
			return current != max;
		}


		public static void Save(GameData skillsHolder)
		{
			// Writes to Assets/Resources under the same name that Restore loads; Resources.Load
			// takes the name without its extension.
			var filePath = Application.dataPath + "/Resources/PlayerSkillsHolder.json";
			SaveData<string>.WriteToFile(JsonUtility.ToJson(skillsHolder), filePath);
		}

		public static GameData Restore()
		{
			var textAsset = Resources.Load<TextAsset>(PlayerSkillsHolderFileName);
			return textAsset == null
				? new GameData()
				: JsonUtility.FromJson<GameData>(textAsset.text);
		}
	}
}
