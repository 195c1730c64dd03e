namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// How an entity is drawn: the sprite (definition) name, the render layer ("GameObject",
    /// "Ground", "Agent", "NGUI") and the visual state.
    /// </summary>
    public class SpriteRenderModule
    {
        public string SpriteName { get; set; }
        public string Layer { get; set; }
        public string State { get; set; }
    }
}
