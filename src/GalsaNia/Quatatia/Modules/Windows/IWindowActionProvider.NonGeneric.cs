namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// A window the Navigator hands the action of a Navigate message to.
    /// </summary>
    public interface IWindowActionProvider
    {
        void SetWindowAction(BaseWindowAction action);
    }
}
