/*
 * Pairs Pause with Restore so an implementer can be suspended and then resumed.
 */
namespace Assets._Scripts.All.Abstract.Interfaces
{
    public interface IPauseble
    {
        void Pause();
        void Restore();
    }
}
