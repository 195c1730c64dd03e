namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The answer of a module asked whether its entity may be removed; Empty allows removal.
    /// Subclasses veto and say why.
    /// </summary>
    public class EntityRemovalCancelResult
    {
        private static readonly EntityRemovalCancelResult EmptyResult = new EntityRemovalCancelResult();

        public static EntityRemovalCancelResult Empty
        {
            get { return EmptyResult; }
        }

        public virtual bool CanEntityBeRemoved
        {
            get { return true; }
        }

        public virtual string ReasonDisplay
        {
            get { return string.Empty; }
        }
    }
}
