/*
 * Registers bundle sprites like its base class but with '_1.placeholder' appended, so 'tree'
 * becomes 'tree_1.placeholder'.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

public class PlaceholderSpritesheetTypeHandler : MultispriteSpritesheetTypeHandler
{
    public PlaceholderSpritesheetTypeHandler(SpriteArrayRepository spriteRepository) : base(spriteRepository)
    {
    }

    protected override string BuildSpriteName(string name)
    {
        return name + "_1.placeholder";
    }
}
