namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// A window tha provides en action must implement this interface
    /// </summary>
    public interface  IWindowActionProvider<WindowActionType> : IWindowActionProvider where WindowActionType : BaseWindowAction
    {
         /// <summary>
         /// Passes the window its action, whose type is fixed by the generic parameter.
         /// </summary>
         void SetWindowAction(WindowActionType action);
    }
}
