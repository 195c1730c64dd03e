namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Position, flip, id and template id of an object in the park.
    /// </summary>
    public interface IVOParkObject
    {
        int id { get; }

        int cell_x { get; }

        int cell_y { get; }

        bool flipped { get; }

        int TemplateId { get; }
    }
}
