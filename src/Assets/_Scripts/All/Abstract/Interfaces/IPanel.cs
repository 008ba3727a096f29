namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// Common contract for panels that can be shown and hidden.
    /// </summary>
    public interface IPanel
    {
        //ReSharper disable once InconsistentNaming
        void Show();
        //ReSharper disable once InconsistentNaming
        void Hide();
    }
}
