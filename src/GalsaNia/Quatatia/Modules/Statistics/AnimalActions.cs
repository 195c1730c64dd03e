/*
 * Action name constants for breeding and releasing animals; BRED has the same text as
 * TaskTypes.BREED.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    public static class AnimalActions
    {
        public const String BRED = "breed";
        public const String RELEASED = "released";
    }
}
