namespace GalsaNia.Quatatia.Modules.Tutorial
{
    /// <summary>
    /// The tutorial the player runs (Main unless set otherwise); finishing it refreshes the cards.
    /// </summary>
    public static class TutorialVariant
    {
        public static TutorialType Instance { get; set; }
    }
}
