namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module naming the entity's type; the entity manager's GetEntitiesOfType matches on it.
    /// </summary>
    public interface ITemplateNameProviderModule
    {
        string TemplateName { get; }
    }
}
