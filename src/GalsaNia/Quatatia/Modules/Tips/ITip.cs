/*
 * Tip exposing a name and a content string.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tips
{
    public interface ITip
    {
        String GetName();
        String GetContent();
    }
}
