/*
 * Declares a single parameterless Init call for types that need setup.
 */
namespace Assets._Scripts.All.Abstract.Interfaces
{
    public interface IInitializable
    {
        void Init();
    }
}
