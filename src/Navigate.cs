/*
 * Message asking for an action on a screen of the given window type. It carries the action, window
 * mode, an optional window action and whether to fade in. Values are fixed at construction and
 * default to Show with fade-in.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows;

public class Navigate : MessageBase
{
     public Navigate( object sender, System.Type windowType, NavigateAction action = NavigateAction.Show, WindowMode mode = WindowMode.DEFAULT, BaseWindowAction windowAction = null , bool showFadeIn = true ) : base( sender ) 
    {
        ScreenType = windowType;
        Action = action;
        Mode = mode;
        WindowAction = windowAction;
        ShowFadeIn = showFadeIn;
    }

    public System.Type ScreenType { get; private set; }
    public NavigateAction Action { get; private set; }
    public WindowMode Mode { get; private set; }
    public BaseWindowAction WindowAction { get; private set; }
    public bool ShowFadeIn { get; private set; }
}
