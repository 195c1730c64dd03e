/*
 * A view-model behaviour that holds the drag-and-drop cursor's sprite, UI camera and card bar, and
 * registers itself with the DragDropManager from the service locator once its services are set up.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropCursor : ViewModelBehavior
    {
        public UISprite DragDropIcon;
        public Camera UICamera;
        public CardBar CardBar;

        private DragDropManager _manager;

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<DragDropManager>();
            _manager.RegisterCursor(this);
        }
    }
}
