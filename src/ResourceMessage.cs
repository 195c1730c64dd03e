/*
 * Message published by the repositories with the key of the entry just added or updated.
 */
using GalsaNia.Core.Messages;

public class ResourceMessage : MessageBase
{
    public ResourceMessage(object sender, string spriteName) : base(sender)
    {
        SpriteName = spriteName;
    }

    public string SpriteName { get; set; }
}
