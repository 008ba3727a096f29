/*
 * Controls the player character: mouse input sets Target, which either aims the bow or casts an
 * armed skill, and each attack event fires a pooled arrow or the next queued skill shot. Skills
 * take two paths: Volley and PiercingBolt wait in _skills until the next attack, while any other
 * skill is held in _skill and released by the next Target assignment. Init must run first, since
 * it sets Instance, loads perk and skill values from GameData, creates the pool lists and wires
 * the attack handler. _isDisable, set by Pause and Death, stops input, regeneration and incoming
 * damage.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.AttackObjects;
using Assets._Scripts.Game.Enemies;
using UnityEngine;

namespace Assets._Scripts.Game
{
	public class Player : Character, IObjectsPooller<AttackObject>
	{
		/// <summary>
		/// Set in Init; static helpers such as AddExp go through it, so they need Init to have run.
		/// </summary>
		public static Player Instance { get; private set; }

        [SerializeField]
        private Vector2 _holdPlace = new Vector2(20, 20);

	    public ParticleSystem Blood;
	    public ParticleSystem LevelUp;
		
		public AttackObject[] AttackObjects;
		public GameData GameData;

	    public List<AttackObject> AllObjects { get; set; }
	    public List<AttackObject> InUseObjects { get; set; }

	    /// <summary>
	    /// Played by skill tree when an armed skill is cast: 0 Ranger, 1 Mage, 2 Druid; UseSkill
	    /// also toggles index 0 for queued shots.
	    /// </summary>
	    public ParticleSystem[] Effects;

	    public Transform Hends;
	    public Transform ArrowStart;

	    public PlayerAttackHendler AttackHendler;
	    private float _nextRedenTime;
	    /// <summary>
	    /// Static skill values copied from GameData in Init and again in Restore: Impair gives stun
	    /// chance and duration, LifeSteal the steal value, ForceOfNature the heal amount and
	    /// interval.
	    /// </summary>
	    public static float StunProbability;
	    public static float StunTime;
	    public static float HpSteal;
	    public static float RegenDelta;
	    public static float RegenForce;

	    private float _attackLock;
	    private bool _isDisable;
	    /// <summary>
	    /// Armed skill waiting for the next Target assignment to be cast; null when nothing is
	    /// armed.
	    /// </summary>
	    private Skills? _skill;
	    /// <summary>
	    /// Thornmail and ArmoredVast hold percent params divided by 100, so 20 becomes 0.2.
	    /// </summary>
	    public static float Thornmail;
	    public static float ArmoredVast;
	    /// <summary>
	    /// Queued Volley and PiercingBolt shots, consumed in order by the attack handler built in
	    /// Init.
	    /// </summary>
	    private readonly Queue<Skills> _skills = new Queue<Skills>();
	    /// <summary>
	    /// Carried only by the next plain arrow; the attack handler copies it and resets it to 0.
	    /// </summary>
	    public float BurnMark { get; set; }
	    public override bool EnableAnim
	    {
	        get { return Animator.enabled; }
	        set { Animator.enabled = value; }
	    }

	    /// <summary>
	    /// Arrows of the latest volley; ReturnObject resets their stats because the volley
	    /// overwrote their Force.
	    /// </summary>
	    private readonly List<AttackObject> _arrows = new List<AttackObject>(8);

	    #region public

	    public Vector2 Target
	    {
	        get { return _target; }
	        set
	        {
	            // While a Volley heads the queue and nothing is armed, the aim is forced to
	            // -position, so value + position lands on the world origin.
	            if (!_skill.HasValue && _skills != null && _skills.Count > 0 && _skills.Peek() == Skills.Volley)
	            {
	                value = -(Vector2) transform.position;
	            }
                if (_skill.HasValue)
                {
                    switch (GameData.GetTree(_skill.Value))
                    {
                        case SkillTree.Ranger:
                            Effects[0].Play(true);
                            break;
                        case SkillTree.Mage:
                            Effects[1].Play(true);
                            break;
                        case SkillTree.Druid:
                            Effects[2].Play(true);
                            break;
                    }
                }

                if (_skill != null)
                {
                    // Copied into a local so the scheduled lambdas keep it after _skill is cleared
                    // below.
                    var skill = _skill.Value;
                    if (skill == Skills.Ignite)
                    {
                        // Ignite fires ignite.Count shots, the i-th after 0.2*(i+1) +
                        // AditiveDelay*i seconds: with AditiveDelay 0.1 that is 0.2, 0.5, 0.8,
                        // each at a random offset within ±RandomExtends of the target.
                        var ignite = (IgniteArrack) AttackObjects.First(ao => typeof(IgniteArrack) == ao.GetType());
                        for (int i = 0; i < ignite.Count; i++)
                        {
                            GameController.Instance.Schedule.Registrate(0.2f * (i + 1) + ignite.AditiveDelay*i, (Action)
                                (() => GetFreeObject(skill)
                                .PlayOn(value + (Vector2) transform.position + new Vector2(UnityEngine.Random.Range(-ignite.RandomExtends.x, ignite.RandomExtends.x),
                                    UnityEngine.Random.Range(-ignite.RandomExtends.y, ignite.RandomExtends.y)))));

                        }
                    }
                    else
                    {
                        GameController.Instance.Schedule.Registrate(0.2f, (Action)(() => GetFreeObject(skill)
                            .PlayOn(value + (Vector2)transform.position)));

                    }
                    // Cooldown starts and the skill is disarmed once the cast is scheduled; the
                    // stored aim is left unchanged.
                    GameController.Instance.GameUi.SkillCooldown(_skill.Value);
                    _skill = null;
                }
                else
                {
                    // Plain aiming accepts only points at least 0.3 left of the player; anything
                    // else keeps the old target.
                    if(value.x> -0.3f)
                        return;

                    // The angle from Hends, shifted by 90, must lie within ±75 and maps to Rotate
                    // as (angle+75)/150: -75 gives 0, 0 gives 0.5, 75 gives 1.
                    var angle = Feature.Angle2D(Hends.position, value + (Vector2)transform.position) - 90;

                    if (Mathf.Abs(angle) > 75)
                        return;

                    Animator.SetFloat("Rotate", (angle + 75) / 150);
                    _target = value;
                }
	        }
	    }

	    public Stats DefaultStats;

	    /// <summary>
	    /// Example: default Hp 100 with class value 0 gives 10 + 7 = 17.
	    /// </summary>
	    public static float EnemyExp(Enemy enemy)
	    {
            return enemy.DefaultStats.Hp/10 + ((int)enemy.Class+1)*7;
	    }

	    /// <summary>
	    /// Level 3 needs 200 + 3*120 = 560.
	    /// </summary>
	    public static float NeadExp()
	    {
	        return 200 + Save.Instance.Level*120;
	    }

	    /// <summary>
	    /// Setting Exp raises OnExpChange, which Init hooks to write the value into Save.
	    /// </summary>
	    public static void AddExp(Enemy enemy)
	    {
	        Instance.Stats.Exp += EnemyExp(enemy);
	    }

	    /// <summary>
	    /// Уровни для ia <br/>
	    /// 200 + 120 * lvl;
	    /// </summary>
	    public void ResetNeadExp()
	    {
	        // DefaultStats.Exp holds the threshold to reach, while Stats.Exp holds the current
	        // amount.
	        DefaultStats.Exp = NeadExp();
	    }

	    #endregion public

	    #region private

        /// <summary>
        /// Order matters: sorting orders are recorded, Instance is set, stats are built from perks,
        /// and only then does base.Init receive the extended attack callback.
        /// </summary>
        public override void Init(Action onDeath, Action onAttack)
        {
            #region Renderers
            SpriteRenderer[] r = GetComponentsInChildren<SpriteRenderer>(true);
            SortingOrders = new Dictionary<SpriteRenderer, int>();
            foreach (SpriteRenderer renderer in r)
            {
                SortingOrders.Add(renderer, renderer.sortingOrder);
            }
            #endregion

            Enemy.OrderList.Add(this);

            #region other
            Instance = this;

            // With nothing armed or queued this goes through the plain aiming branch.
            Target = Vector2.left*2;
	        GameData.Init();

            // Registered before Stats.Exp is loaded below, so that load writes the same value back
            // to Save.
            Stats.OnExpChange += exp =>
            {
                Save.Instance.Exp = exp;
            };


            var perks = GameData.GetPerkParams(Perks.Accuracy);
            Stats.CritChance = DefaultStats.CritChance = perks[0];
            Stats.CritDamage = DefaultStats.CritDamage = perks[1];


            perks = GameData.GetPerkParams(Perks.Dexterity);
            // Dexterity params are percentages of the defaults: 150 turns a default FireRate of 1
            // into 1.5; animator speed follows FireRate, also on later changes.
            Stats.FireRate = perks[0]/100 * DefaultStats.FireRate;
	        Animator.speed = Stats.FireRate;
            Stats.OnFireRateChange += value =>
            {
                Animator.speed = value;
            };
            Stats.FireSpeed = perks[1] / 100 * DefaultStats.FireSpeed;

            perks = GameData.GetPerkParams(Perks.Streangth);
            Stats.AttackForce = DefaultStats.AttackForce = perks[0];

            perks = GameData.GetPerkParams(Perks.Vitality);
            Stats.Hp = DefaultStats.Hp = (int)perks[0];

            perks = GameData.GetPerkParams(Perks.Wisdom);
	        // Wisdom adds to the current bonus: default 1 with param 20 gives 1.2, also copied
	        // into DefaultStats.
	        DefaultStats.CooldownBonus = Stats.CooldownBonus += perks[0] / 100;

            Stats.Exp = Save.Instance.Exp;
	        ResetNeadExp();

	        var impair = GameData.GetSkillParams(Skills.Impair);
	        StunProbability = impair[0];
	        StunTime = impair[1];
	        HpSteal = GameData.Instance.GetSkillParams(Skills.LifeSteal)[0];
	        var reg = GameData.Instance.GetSkillParams(Skills.ForceOfNature);
	        RegenDelta = reg[1];
	        RegenForce = reg[0];
            Thornmail = GameData.Instance.GetSkillParams(Skills.Thornmail)[0] / 100;
            ArmoredVast = GameData.Instance.GetSkillParams(Skills.ArmoredVast)[0] / 100;

            AllObjects = new List<AttackObject>();
	        InUseObjects = new List<AttackObject>();

	        // += builds a new delegate that runs the caller's onAttack first, then this shot
	        // logic; base.Init receives the combination.
	        onAttack += () =>
	        {
	            if (!CanAttack)
	                return;

	            // A queued skill replaces the plain arrow for this attack.
	            if (_skills.Count > 0)
	            {
	                var skill = _skills.Dequeue();
                    var skillParams = GameData.GetSkillParams(skill);
	                GameController.Instance.GameUi.SkillCooldown(skill);
	                switch (skill)
	                {
	                    case Skills.Volley:
	                        _arrows.Clear();

                            for (int i = 0; i < (int)skillParams[0]; i++)
                            {
                                var ar = GetFreeObject();
                                ((Arrow)ar).Id = -1;
                                ar.Stats.Force = skillParams[1];
                                _arrows.Add(ar);
                            }
	                        // Volley arrows are spread 0.25 apart vertically at Stats.Range to the
	                        // left: with 4 arrows y starts at 0.5 and shots land at 0.25, 0, -0.25
	                        // and -0.5.
	                        var delta = 0.25f;
	                        var y = delta*skillParams[0]/2;
	                        for (int i = 0; i < skillParams[0]; i++)
	                        {
	                            y -= delta;
                                _arrows[i].PlayOn(new Vector2(-Stats.Range, y) + (Vector2)transform.position);
	                        }
	                        // After 0.05 seconds the aim saved in _privTarget by UseSkill is
	                        // restored, with _skill cleared meanwhile so the assignment aims
	                        // instead of casting.
	                        GameController.Instance.Schedule.Registrate(0.05f, (Action) (() =>
	                        {
                                var armed = _skill;
                                _skill = null;
                                Target = _privTarget;
                                _skill = armed;
	                        }));

                            return;
                        case Skills.PiercingBolt:
	                        var ao = GetFreeObject(skill);
                            ao.Stats.Force = skillParams[0];
                            ((Arrow) ao).Id = -1;
                            ao.PlayOn(Target + (Vector2) transform.position);
                            return;
	                }
                }

                // Any other dequeued skill falls through to a plain arrow with a running Id.
                var arrow = (Arrow) GetFreeObject();

	            arrow.Id = _arrowId++;
	            arrow.BurnMark = BurnMark;
	            BurnMark = 0;

                arrow.PlayOn(Target + (Vector2)transform.position);

	        };

	        #endregion

            // Animation attack events from AttackHendler are then forwarded to OnAttack.
            base.Init(onDeath, onAttack);
            Reinit();
            AttackHendler.OnAttack += OnAttack;
        }
	    private int _arrowId;
		
	    protected override void SetAnimationSpeed()
	    {
	        Animator.speed = Stats.FireRate;
	    }

	    private Vector2 _target;
	    private Vector2 _privTarget;

	    /// <summary>
	    /// Animator speed is zeroed after base.Pause, and every pooled object is paused, idle ones
	    /// included.
	    /// </summary>
	    public override void Pause()
	    {
	        _isDisable = true;
	        base.Pause();
	        Animator.speed = 0;
	        foreach (var ao in AllObjects)
	        {
	            ao.Pause();
	        }
	    }

	    /// <summary>
	    /// Skill values are reread so GameData changes since Init apply; animator speed returns to
	    /// FireRate after base.Restore.
	    /// </summary>
	    public override void Restore()
	    {
	        _isDisable = false;
            HpSteal = GameData.Instance.GetSkillParams(Skills.LifeSteal)[0];
            var impair = GameData.Instance.GetSkillParams(Skills.Impair);
            StunProbability = impair[0];
            StunTime = impair[1];
            var reg = GameData.Instance.GetSkillParams(Skills.ForceOfNature);
            RegenDelta = reg[1];
            RegenForce = reg[0];
            Thornmail = GameData.Instance.GetSkillParams(Skills.Thornmail)[0] / 100;
            ArmoredVast = GameData.Instance.GetSkillParams(Skills.ArmoredVast)[0] / 100;
            base.Restore();
	        Animator.speed = Stats.FireRate;
	        foreach (var ao in AllObjects)
	        {
	            ao.Restore();
	        }
	    }

	    protected override void OnTriggerEnter2D(Collider2D collision)
	    {
	        
	    }

	    protected override void Update()
	    {
	        // Only cursor points above BlockPos count; the point becomes an offset from the player
	        // before reaching Target.
	        if (Input.GetMouseButton(0) && !_isDisable)
	        {
                var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	            if (point.y > GameController.Instance.BlockPos.transform.position.y)
	            {
                    Target = point - transform.position;
	            }
	        }

	        // Heals RegenForce every RegenDelta seconds while Hp is below DefaultStats.Hp; only
	        // the state before healing is checked, so 95 of 100 with force 10 becomes 105.
	        if (_nextRedenTime < Time.time && !_isDisable)
	        {
	            _nextRedenTime = Time.time + RegenDelta;
	            if (Stats.Hp < DefaultStats.Hp)
	                Stats.Hp += RegenForce;
	        }
	    }

        /// <summary>
        /// Zeroing Hp raises OnHpChange before base.Death runs.
        /// </summary>
        public override void Death()
        {
            Animator.SetLayerWeight(Animator.GetLayerIndex("Rotate"), 0);
            _isDisable = true;
			GameController.Instance.WaveController.Pause();
	        Stats.Hp = 0;
	        base.Death();
        }

	    /// <summary>
	    /// Returns true only for the killing hit; while disabled nothing is taken and false is
	    /// returned.
	    /// </summary>
	    public override bool GetDamage(int damage, string description = "")
	    {
	        if (_isDisable)
	            return false;

	        if (description == "Arrow")
	        {
	            Blood.Play();
	        }


	        // Truncated share: 50 damage with 0.2 becomes 40, 7 damage becomes 7 - 1 = 6.
	        damage -= (int) (ArmoredVast*damage);

	        ShowText(damage.ToString(), Color.white, 30);

            Stats.Hp -= damage;
	        if (Stats.Hp <= 0)
	        {
	            Death();
	            return true;
	        }

	        return false;
	    }

	    /// <summary>
	    /// Returns the skill that has just stopped being active, or null; arming a different
	    /// non-queued skill returns the one it replaced.
	    /// </summary>
	    public Skills? UseSkill(Skills skill)
	    {
            if (skill == Skills.Volley || skill == Skills.PiercingBolt)
            {
                if (_skills.Contains(skill))
                {
                    // The queue is rebuilt without the first matching entry, keeping the order of
                    // the rest.
                    var list = _skills.ToList();
                    list.Remove(skill);
                    _skills.Clear();
                    foreach (var s in list)
                    {
                        _skills.Enqueue(s);
                    }
                    Effects[0].Stop(true);
                    return skill;
                }
                Effects[0].Play(true);
                _skills.Enqueue(skill);
                // A Volley at the head saves the current aim in _privTarget and turns aim toward
                // the world origin without casting the armed skill.
                if (_skills.Peek() == Skills.Volley)
                {
                    _privTarget = Target;
                    var armed = _skill;
                    _skill = null;
                    Target = -(Vector2)transform.position;
                    _skill = armed;
                }
                return null;
            }

	        if (skill != _skill)
	        {
	            var previous = _skill;
	            _skill = skill;
                return previous;
	        }
	        _skill = null;
	        return skill;
	    }

        /// <summary>
        /// Used when arrows join the pool and when volley arrows return.
        /// </summary>
        private void ArrowInitStats(Arrow arrow)
        {
            arrow.Stats.Force = Stats.AttackForce;
            arrow.Stats.Speed = Stats.FireSpeed;
            arrow.BurnMark = 0;
        }

        #region Interface Ipoller;

        /// <summary>
        /// New objects are tagged, parked at _holdPlace, initialised and paused, and return
        /// themselves to the pool on completion.
        /// </summary>
        public void AddObject(AttackObject @object)
        {
            AllObjects.Add(@object);
            @object.tag = "PlayerAttackObject";
            @object.transform.position = _holdPlace;
            @object.Init();
            @object.Pause();
            @object.OnComplete += () =>
            {
                ReturnObject(@object);
            };

            var arrow = @object as Arrow;
            if(arrow != null)
                ArrowInitStats(arrow);
        }

        public void RemoveObject(AttackObject @object)
        {
            AllObjects.Remove(@object);
            InUseObjects.Remove(@object);
            Destroy(@object.gameObject);
        }

        public AttackObject GetFreeObject()
        {
            return GetFreeObject(typeof(Arrow));
        }
	    /// <summary>
	    /// Matches exact runtime type only; if nothing matches, the prefab of that type is
	    /// instantiated and pooled, and First throws when AttackObjects holds none.
	    /// </summary>
	    public AttackObject GetFreeObject(Type type)
	    {
	        var free = AllObjects.Distinct(InUseObjects).FirstOrDefault(ao => type == ao.GetType());

	        if (free == null)
	        {
	            free = Instantiate(AttackObjects.First(ao => type == ao.GetType()));
	            AddObject(free);
	        }

	        InUseObjects.Add(free);

	        free.transform.position = ArrowStart.position;
	        free.Restore();
	        return free;
	    }

	    /// <summary>
	    /// Skills without a dedicated attack object, Volley among them, get a plain arrow.
	    /// </summary>
	    public AttackObject GetFreeObject(Skills skill)
	    {
            switch (skill)
            {
                case Skills.PiercingBolt:
                    return GetFreeObject(typeof (HotshotArrow));
                case Skills.SpikeTrap:
                    return GetFreeObject(typeof(SpikeAttack));
                case Skills.Ignite:
                    return GetFreeObject(typeof(IgniteArrack));
                case Skills.Lightning:
                    return GetFreeObject(typeof(LightningAttack));
                case Skills.Thunderstorm:
                    return GetFreeObject(typeof(ThunderstormAttack));
                case Skills.Curse:
                    return GetFreeObject(typeof(CurseAttack));
                case Skills.ForceWave:
                    return GetFreeObject(typeof(ForceWaveAttack));
                case Skills.Roots:
                    return GetFreeObject(typeof(RootsAttack));
            }
	        return GetFreeObject();
	    }

	    public void ReturnObject(AttackObject @object)
        {
            if (_arrows.Contains(@object))
            {
                _arrows.Remove(@object);
                ArrowInitStats((Arrow) @object);
            }
            InUseObjects.Remove(@object);
            @object.Pause();
            @object.transform.position = _holdPlace;
        }
	    #endregion Interface Ipoller;

        #endregion private
    }
}
