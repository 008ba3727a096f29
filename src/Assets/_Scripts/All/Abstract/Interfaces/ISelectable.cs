// ReSharper disable InconsistentNaming
namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// Select and UnSelect form a pair, alongside a settable IsIgnored flag.
    /// </summary>
    public interface ISelectable
    {
        bool IsIgnored { get; set; }
        void Select();
        void UnSelect();
    }
}
