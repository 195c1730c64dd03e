// Global namespace on purpose: the users are spread over namespaces that import GalsaNia.Core.Messages
// and window classes that import only GalsaNia.Quatatia.Modules.Windows; every one of them reaches it here.

/// <summary>
/// How a window opened through Navigate treats the rest of the screen.
/// </summary>
public enum WindowMode
{
    DEFAULT,
    FullyModal,
    Modal,
    RessourcesUsable
}
