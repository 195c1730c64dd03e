/*
 * Condition with a configurable target whose parameter, Init and Deinit hooks are empty; it
 * subscribes to nothing, so Progress moves only through the public setter.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;


namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class ShopCatgoryCondition : TutorialCondition
    {
        public ShopCatgoryCondition(int id, IMessageBus bus, int target = 1)
            : base(id, bus, target)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
        }

        protected override void Init()
        {
        }

        protected override void Deinit()
        {
        }
    }
}
