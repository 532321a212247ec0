using System.Collections.Generic;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Keeps the experience results of each level played in this scene. A level with no model of
    /// its own reads the default model.
    /// </summary>
    public sealed class LevelExperienceProvider : ILevelExperienceProvider
    {
        private readonly Dictionary<int, LevelExpModel> _models = new Dictionary<int, LevelExpModel>();
        private LevelExpModel _defaultModel = new LevelExpModel();

        public LevelExpModel Get()
        {
            return _defaultModel;
        }

        public LevelExpModel Get(int level)
        {
            return _models.TryGetValue(level, out LevelExpModel model) ? model : _defaultModel;
        }

        public void Set(LevelExpModel model)
        {
            _defaultModel = model;
        }

        public void Set(int level, LevelExpModel model)
        {
            _models[level] = model;
        }
    }
}
