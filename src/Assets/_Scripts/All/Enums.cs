/*
 * Defines Effect, a byte-sized StateSoundLoad with Resources and AssetBundle members, and a Local
 * list of short codes closed by a none member.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract;

namespace Assets._Scripts.All.Abstract
{
    public enum Effect
    {
        Standart,
        Sortie
    }

    public enum StateSoundLoad : byte
    {
        Resources,
        AssetBundle
    }
}


namespace Assets._Scripts.All
{
    public enum Local
    {
        ENG,
        ISP,
        ITAL,
        GER,
        POL,
        PORT,
        RUS,
        FRA,
        GRES,
        CHI,
        CHE,
        DAU,
        none
    }
}
