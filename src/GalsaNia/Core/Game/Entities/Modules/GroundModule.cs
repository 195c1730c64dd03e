namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// Marks a ground tile entity and names its materials.
    /// </summary>
    public class GroundModule
    {
        public string MaterialName { get; set; }
        public string TransitionMaterialName { get; set; }
    }
}
