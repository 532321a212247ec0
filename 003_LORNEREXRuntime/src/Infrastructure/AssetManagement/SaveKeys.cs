namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    /// <summary>
    /// Keys of the game's sections in the save storage.
    /// </summary>
    public static class SaveKeys
    {
        public const string PlayerSaveNameKey = "PlayerInfo";
        public const string BearsDataNameKey = "BearsData";
        public const string AchievementsDataNameKey = "AchievementsData";
        public const string BackendDataNameKey = "BackendData";
        public const string TutorialStepsDataNameKey = "TutorialSteps";
    }
}
