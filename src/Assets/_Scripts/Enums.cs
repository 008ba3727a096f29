/*
 * Game-wide enums for skills, states, spawn modes, animation states, perks, achievements, fade
 * modes, skill trees and enemy classes. Save keeps Skills and Perks values in its per-player
 * lists, and its default lists mirror these two enums member for member, so they must change
 * together.
 */
namespace Assets._Scripts
{
    /// <summary>
    /// JsonUtility writes enum fields as integers, and these members take implicit numbers 0, 1, 2
    /// and so on, so inserting or reordering entries would make existing save files point at
    /// different skills; new members go at the end, at the //--&gt;NewSkill marker.
    /// </summary>
    public enum Skills
    {
        Volley,//Залп
        ArmoredVast,//Броня Величества
        Impair,//Камнем Преткновения
        PiercingBolt,//Пронзающая Молния
        Thornmail,//Лесной Доспех
        SilverArrows,//Серебряные Оковы
        SpikeTrap,//Ловушка
        QuickDraw,//Быстрый Выстрел
        LifeSteal,//Излечение
        Ignite,//Воспламенение
        Combustion,//Горение
        BurnMark,//Метка горения
        Lightning,//Молния
        CollateralDamage,//Сопутствующий урон
        Overcharge,//Перегрузка
        Thunderstorm,//Гроза
        Sorcery,//Колдовство
        WizardsWrath,//Гнев Мага
        Curse,//Проклятье
        Poison,//Яд
        Weakness,//Слабость
        ForceWave,//Всплеск энергии
        Exhaustion,//Усталость
        Debility,//Уныние
        Roots,//Корни
        Focus,//Фокусировка
        ForceOfNature,//Сила природы
        //-->NewSkill
    }

    public enum State
    {
        Done,
        Open,
        Close
    }

    public enum SpawnMode
    {
        InPoints,
        BetweenPoints
    }

    /// <summary>
    /// Explicit numbers fix each state's integer, Idle 0 through Egg 8, whatever the member order.
    /// </summary>
    public enum AnimState
    {
        Idle = 0,
        Attack = 1,
        Move = 2,
        Death = 3,
        Heal = 4,
        Exhortation = 5,
        Teleportation = 6,
        Resurrection = 7,
        Egg = 8,
    }

    public enum Perks
    { 
        Vitality,
        Accuracy,
        Wisdom,
        Streangth,
        Dexterity,
        Economy
    }

    public enum Achievement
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
    }

    public enum FadeMode
    {
        Immediately,
        OnComplete
    }

    public enum SkillTree
    {
        Ranger,
        Mage,
        Druid
    }

    /// <summary>
    /// Explicit numbers 0 to 15 keep each class's integer fixed if members are reordered.
    /// </summary>
    public enum EnemyClass
    {
        Wolf = 0,
        SkeletonHeavy = 1,
        Troll = 2,
        OrcArcher = 3,
        QuickSkeleton = 4,
        GoblinArcher = 5,
        Shaman = 6,
        Boar = 7,
        Phoenix = 8,
        Werewolf = 9,
        Ghost = 10,
        Knight = 11,
        Necromancer = 12,
        DruidSummoner = 13,
        Wizard = 14,    
        Golem = 15
    };
}
