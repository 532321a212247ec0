/*
 * Gets and sets LevelExpModel data, either without a level or for a given level number.
 */
namespace LORNEREX.Runtime.GameResults
{

    public interface ILevelExperienceProvider
    {
        LevelExpModel Get();
        LevelExpModel Get(int level);
        void Set(LevelExpModel model);
        void Set(int level, LevelExpModel model);
    }
}
