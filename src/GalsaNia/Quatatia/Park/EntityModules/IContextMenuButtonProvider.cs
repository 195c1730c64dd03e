/*
 * Supplies context menu button configs in two forms: full ContextMenuButtonConfig entries and base
 * configs.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IContextMenuButtonProvider
    {
        IEnumerable<ContextMenuButtonConfig> GetButtonConfig();
        IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs();
    }
}
