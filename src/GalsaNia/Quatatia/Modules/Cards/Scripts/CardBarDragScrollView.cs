/*
 * Passes drag movement to the scroll view only while the shared card-bar flag marks the drag as
 * horizontal.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    public class CardBarDragScrollView : UIDragScrollView
    {
        protected override void OnDrag(UnityEngine.Vector2 delta)
        {
            if (CardBarDragItem.IsHorizontalDragMovement)
            {
                base.OnDrag(delta);
            }
        }
    }
}
