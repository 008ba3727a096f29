/*
 * Shows the achievements popup and tracks achievement progress in static state. Kill counters live
 * in PlayerPrefs under a prefix plus the achievement's enum name. Each counter setter saves the
 * new total and raises OnAchievement the first time its threshold is met, using _complateAchieves
 * as the in-memory set of completed achievements, indexed by enum value. Init must run before any
 * counter changes, because the setters read that array. Init builds the array and the name and
 * description tables, fires events for mission, play-time and skill goals newly met, and greys
 * incomplete tiles. GetProgress supplies each tile's colored "current/max" text, and Show and Hide
 * animate the panel with DOTween.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets._Scripts.Menu
{
	internal class AchievementPanel : MonoBehaviour, IPanel, IInitializable
	{
		/// <summary>
		/// The full key is this prefix plus the enum name, for example
		/// "AchiveKeyPrefix_Kill100Enemy", which holds the running kill total.
		/// </summary>
		private const string SavingPrefixKey = "AchiveKeyPrefix_";

		public RectTransform Panel;
		public RectTransform Header;
		public Image Hider;

		[SerializeField] private AnimationCurve _curve;
		[SerializeField] private Vector3 _panelStartScale;
		public AchiveElement[] Achievements;
		[SerializeField] private float _speed = 0.2f;
		/// <summary>
		/// Read by index as enum values in Init, so entry i names achievement i; Descriptions must
		/// be at least as long as Names.
		/// </summary>
		[SerializeField] private string[] Names;
		[SerializeField] private string[] Descriptions;
		public static event Action<Achievement> OnAchievement;

		/// <summary>
		/// Null until the first Init. Entries start as each condition's value at that moment, and
		/// the setters and later Init calls then flip them to true.
		/// </summary>
		private static bool[] _complateAchieves;
		public static Dictionary<Achievement, string> AchiveNames;
		public static Dictionary<Achievement, string> AchiveDescriptions;

		#region Progress

		public static string GetProgress(Achievement achievement)
		{
			var currentProgress = 0;
			var progressMax = 1;
			switch (achievement)
			{
				case Achievement.AllSkillsToMaximum:
				{
					// Counts how many of the 27 skill ids, 0 to 26, sit at their table maximum;
					// the bool result of SkillCurrentMux is ignored, and only the out values are
					// compared.
					for (var i = 0; i < 27; i++)
					{
						GameData.Instance.SkillCurrentMux((Skills) i, out var current, out var max);
						if (current == max)
						{
							currentProgress++;
						}
					}

					progressMax = 27;
					break;
				}
				case Achievement.Complete10Missions:
				{
					currentProgress = Save.Instance.LastLevel;
					progressMax = 10;
					break;
				}
				case Achievement.CompleteAllMissions:
				{
					currentProgress = Save.Instance.LastLevel;
					progressMax = 16;
					break;
				}
				case Achievement.InTheGame5Hours:
				{
					// The cast truncates before integer division, so GameTime is taken in seconds:
					// 9000 gives 2 and 18000 gives 5.
					currentProgress = (int) Save.Instance.GameTime / 60 / 60;
					progressMax = 5;
					break;
				}
				case Achievement.Kill100Enemy:
				{
					currentProgress = KilledEnemy;
					progressMax = 100;
					break;
				}
				case Achievement.Kill200EnemiesWithMagic:
				{
					currentProgress = KilledEnemiesWithMagic;
					progressMax = 200;
					break;
				}
				case Achievement.Kill200Golems:
				{
					currentProgress = KilledGolems;
					progressMax = 200;
					break;
				}
				case Achievement.Kill200Mages:
				{
					currentProgress = KilledMages;
					progressMax = 200;
					break;
				}
				case Achievement.Kill200Necromancers:
				{
					currentProgress = KilledNecromancers;
					progressMax = 200;
					break;
				}
				case Achievement.Kill500OpponentsFizSkill:
				{
					currentProgress = KilledOpponentsFizSkill;
					progressMax = 500;
					break;
				}
				case Achievement.Kill1000EnemiesWithArrows:
				{
					currentProgress = KilledEnemiesWithArrows;
					progressMax = 1000;
					break;
				}
				case Achievement.KillAnyEnemy:
				{
					currentProgress = KillAnyEnemy ? 1 : 0;
					progressMax = 1;
					break;
				}
			}

			// Green once the goal is reached; the count is not clamped, so 150 kills shows
			// "150/100" in green.
			var complateColor = currentProgress >= progressMax
				? "#5BF17E"
				: "#EF6666";

			// Uses Unity rich-text color tags, so the Text showing it needs rich text to render
			// the color.
			return $"<color={complateColor}>{currentProgress}/{progressMax}</color>";
		}

		#endregion
		
		#region Conditions

		public static bool Kill100Enemy => KilledEnemy >= 100;

		public static bool Kill200EnemiesWithMagic => KilledEnemiesWithMagic >= 200;
		public static bool Kill200Golems => KilledGolems >= 200;
		public static bool Kill200Mages => KilledMages >= 200;
		public static bool Kill200Necromancers => KilledNecromancers >= 200;
		public static bool Kill500OpponentsFizSkill => KilledOpponentsFizSkill >= 500;
		public static bool Kill1000EnemiesWithArrows => KilledEnemiesWithArrows >= 1000;

		public static bool AllSkillsToMaximum
		{
			get
			{
				// Fails on the first of the 27 skills that is below its maximum.
				for (var i = 0; i < 27; i++)
				{
					GameData.Instance.SkillCurrentMux((Skills) i, out var current, out var max);
					if (current != max)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// LastLevel above 9 means at least 10, matching the progress maximum of 10; the next
		/// condition likewise means 16.
		/// </summary>
		public static bool Complete10Missions => Save.Instance.LastLevel > 9;
		public static bool CompleteAllMissions => Save.Instance.LastLevel > 15;
		/// <summary>
		/// 18000 seconds is 5 hours, the same threshold GetProgress shows.
		/// </summary>
		public static bool InTheGame5Hours => Save.Instance.GameTime > 18000;

		public static bool KillAnyEnemy
		{
			// Stored as the text of a bool, "True" or "False", and read as false when the key is
			// absent.
			get => bool.Parse(PlayerPrefs.GetString(SavingPrefixKey + Achievement.KillAnyEnemy, false.ToString()));
			set
			{
				// Does nothing once completed in memory; a false value is never written, so the
				// flag can only turn on.
				if (_complateAchieves[(int)Achievement.KillAnyEnemy])
				{
					return;
				}

				if (value)
				{
					PlayerPrefs.SetString(SavingPrefixKey + Achievement.KillAnyEnemy, value.ToString());
					_complateAchieves[(int)Achievement.KillAnyEnemy] = value;
					OnAchievement.Invoke(Achievement.KillAnyEnemy);
				}
			}
		}

		#endregion

		#region Saved

		private static int KilledEnemy
		{
			// Reads 0 when the key was never saved.
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill100Enemy);
			set
			{
				// The total is saved before the completion check, so it keeps counting after the
				// achievement fires.
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill100Enemy, value);
				if (_complateAchieves[(int)Achievement.Kill100Enemy])
				{
					return;
				}

				if (!Kill100Enemy)
				{
					return;
				}

				// Raised once per process: the flag set next blocks every later increment from
				// raising it again.
				OnAchievement.Invoke(Achievement.Kill100Enemy);
				_complateAchieves[(int)Achievement.Kill100Enemy] = true;
			}
		}

		private static int KilledEnemiesWithMagic
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill200EnemiesWithMagic);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill200EnemiesWithMagic, value);
				if (_complateAchieves[(int)Achievement.Kill200EnemiesWithMagic])
				{
					return;
				}

				if (!Kill200EnemiesWithMagic)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill200EnemiesWithMagic);
				_complateAchieves[(int)Achievement.Kill200EnemiesWithMagic] = true;
			}
		}

		private static int KilledGolems
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill200Golems);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill200Golems, value);
				if (_complateAchieves[(int)Achievement.Kill200Golems])
				{
					return;
				}

				if (!Kill200Golems)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill200Golems);
				_complateAchieves[(int)Achievement.Kill200Golems] = true;
			}
		}

		private static int KilledMages
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill200Mages);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill200Mages, value);
				if (_complateAchieves[(int)Achievement.Kill200Mages])
				{
					return;
				}

				if (!Kill200Mages)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill200Mages);
				_complateAchieves[(int)Achievement.Kill200Mages] = true;
			}
		}

		private static int KilledNecromancers
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill200Necromancers);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill200Necromancers, value);
				if (_complateAchieves[(int)Achievement.Kill200Necromancers])
				{
					return;
				}

				if (!Kill200Necromancers)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill200Necromancers);
				_complateAchieves[(int)Achievement.Kill200Necromancers] = true;
			}
		}

		private static int KilledOpponentsFizSkill
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill500OpponentsFizSkill);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill500OpponentsFizSkill, value);
				if (_complateAchieves[(int)Achievement.Kill500OpponentsFizSkill])
				{
					return;
				}

				if (!Kill500OpponentsFizSkill)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill500OpponentsFizSkill);
				_complateAchieves[(int)Achievement.Kill500OpponentsFizSkill] = true;
			}
		}

		private static int KilledEnemiesWithArrows
		{
			get => PlayerPrefs.GetInt(SavingPrefixKey + Achievement.Kill1000EnemiesWithArrows);
			set
			{
				PlayerPrefs.SetInt(SavingPrefixKey + Achievement.Kill1000EnemiesWithArrows, value);
				if (_complateAchieves[(int)Achievement.Kill1000EnemiesWithArrows])
				{
					return;
				}

				if (!Kill1000EnemiesWithArrows)
				{
					return;
				}

				OnAchievement.Invoke(Achievement.Kill1000EnemiesWithArrows);
				_complateAchieves[(int)Achievement.Kill1000EnemiesWithArrows] = true;
			}
		}

		#endregion

		public void Init()
		{
			// Only the first call builds the array and the dictionaries; later calls reuse them
			// and only re-check conditions.
			if (_complateAchieves == null)
			{
				// Element order must follow the Achievement enum's numeric values, because this
				// array and the Achievements tiles are both indexed by them. Goals already met at
				// this point start true and never raise the event.
				_complateAchieves = new[]
				{
					AllSkillsToMaximum,
					Complete10Missions,
					CompleteAllMissions,
					InTheGame5Hours,
					Kill100Enemy,
					Kill200EnemiesWithMagic,

					Kill200Golems,
					Kill200Mages,
					Kill200Necromancers,
					Kill500OpponentsFizSkill,
					Kill1000EnemiesWithArrows,
					KillAnyEnemy
				};
				AchiveNames = new Dictionary<Achievement, string>(12);
				AchiveDescriptions = new Dictionary<Achievement, string>(12);
				for (var i = 0; i < Names.Length; i++)
				{
					AchiveNames[(Achievement) i] = Names[i];
					AchiveDescriptions[(Achievement) i] = Descriptions[i];
				}
			}

			// These four goals have no setter to notice them, so each Init polls them and fires
			// for any met since the array was built.
			if (!_complateAchieves[(int)Achievement.Complete10Missions] && Complete10Missions)
			{
				_complateAchieves[(int)Achievement.Complete10Missions] = true;
				OnAchievement.Invoke(Achievement.Complete10Missions);
			}

			if (!_complateAchieves[(int)Achievement.CompleteAllMissions] && CompleteAllMissions)
			{
				_complateAchieves[(int)Achievement.CompleteAllMissions] = true;
				OnAchievement.Invoke(Achievement.CompleteAllMissions);
			}

			if (!_complateAchieves[(int)Achievement.InTheGame5Hours] && InTheGame5Hours)
			{
				_complateAchieves[(int)Achievement.InTheGame5Hours] = true;
				OnAchievement.Invoke(Achievement.InTheGame5Hours);
			}

			if (!_complateAchieves[(int)Achievement.AllSkillsToMaximum] && AllSkillsToMaximum)
			{
				_complateAchieves[(int)Achievement.AllSkillsToMaximum] = true;
				OnAchievement.Invoke(Achievement.AllSkillsToMaximum);
			}


			// Tile i stands for achievement i; tiles for incomplete achievements are tinted grey.
			for (var i = 0; i < _complateAchieves.Length; i++)
			{
				if (!_complateAchieves[i])
				{
					Achievements[i].GetComponent<Image>().color = Color.gray;
				}
			}
		}

		/// <summary>
		/// Every call adds one to the overall kill count; isMagicSkill defaults to true, so a
		/// caller that omits it counts a magic kill. Each increment goes through a setter, which
		/// writes PlayerPrefs and may raise an achievement.
		/// </summary>
		public static void RegistrateDeath(EnemyClass enemyClass, bool isArrow = false, bool isFizSkill = false, bool isMagicSkill = true)
		{
			KilledEnemy++;

			if (isArrow)
			{
				KilledEnemiesWithArrows++;
			}

			if (isFizSkill)
			{
				KilledOpponentsFizSkill++;
			}

			if (isMagicSkill)
			{
				KilledEnemiesWithMagic++;
			}

			// Only these three classes have their own counters; other classes change only the
			// general counts above.
			switch (enemyClass)
			{
				case  EnemyClass.Necromancer:
					KilledNecromancers++;
					break;
				
				case EnemyClass.Wizard:
					KilledMages++;
					break;
				
				case EnemyClass.Golem:
					KilledGolems++;
					break;
			}
		}

		#region Show/Hide

		public void Show()
		{
			Hider.gameObject.SetActive(true);
			// The backdrop fades in over 0.1 s while the panel scales from its start scale to full
			// size along the curve; the header appears and restarts its "Open" animation from time
			// 0 only after the scale finishes.
			Hider.DOFade(1f, 0.1f);
			Panel.gameObject.SetActive(true);
			Panel.localScale = _panelStartScale;
			Panel.DOScale(Vector3.one, _speed).SetEase(_curve).OnComplete(() =>
			{
				Header.gameObject.SetActive(true);
				var animator = Header.GetComponent<Animator>();
				animator.Play("Open", animator.GetLayerIndex("Base Layer"), 0f);
			});
		}

		public void Hide()
		{
			// The backdrop is switched off only after its fade ends, while the panel and header
			// are hidden at once.
			Hider.DOFade(0f, 0.1f).OnComplete(() => { Hider.gameObject.SetActive(false); });
			Panel.gameObject.SetActive(false);
			Header.gameObject.SetActive(false);
		}

		#endregion
	}
	
	
	/// <summary>
	/// One achievement tile. Clicking it opens the detail popup with the tile's sprite.
	/// </summary>
	class AchiveElement : MonoBehaviour, IPointerClickHandler
	{
		public Achievement Achievement;
		public Text Name;
		public Text Progress;

		public void OnPointerClick(PointerEventData eventData)
		{
			MenuController.Instance.MenuUi.AchivePopup.Show(Achievement, GetComponent<Image>().sprite);
		}

		private void Awake()
		{
			// Reads AchiveNames in Awake, so AchievementPanel.Init must already have filled the
			// dictionary.
			Name.text = AchievementPanel.AchiveNames[Achievement];
		}

		private void OnEnable()
		{
			// Refreshed on every enable, so progress is current each time the tile appears.
			Progress.text = AchievementPanel.GetProgress(Achievement);
		}
	}
}
