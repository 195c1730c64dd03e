/*
 * Mini task template with category, condition, task string, importance and XP, plus methods giving
 * small and big sprite names.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public interface IMiniTask
    {
        String Category { get; set; }
        String Condition { get; set; }
        int Id { get; set; }
        /// <summary>
        /// Image is write-only; the sprite names are read through GetSmallSpriteName and
        /// GetBigSpriteName.
        /// </summary>
        String Image { set; }
        int Importance { get;  set; }
        String Name { get; set; }
        String Task { get; set; }
        int Xp { get;  set; }
        string GetSmallSpriteName();
        string GetBigSpriteName();
    }
}
