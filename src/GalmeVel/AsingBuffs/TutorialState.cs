namespace GalmeVel.AsingBuffs
{
    /// <summary>
    /// Hint states that the need controllers compare with IngameTutorial.GetKey.
    /// </summary>
    public static class TutorialState
    {
        /// <summary>
        /// A hint that has not been started yet, so it may start now.
        /// </summary>
        public const IngameTutorialState BeforeComplete = IngameTutorialState.NOT_STARTED;
    }
}
