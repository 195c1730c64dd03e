namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// The mesh a sprite is drawn on: the default render box, or a half plane.
    /// </summary>
    public enum MeshType
    {
        Box,
        HalfPlane
    }
}
