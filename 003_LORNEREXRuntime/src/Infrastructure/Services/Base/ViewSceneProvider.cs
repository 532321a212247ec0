/*
 * Maps a level index to the name of its visuals scene. The names are read once from LevelsInfo, in
 * order, when the object is built.
 */
using System.Linq;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Infrastructure.Services.Base
{
    public class ViewSceneProvider : IViewSceneProvider
    {
        private readonly string[] _scenes;

        public ViewSceneProvider(IStaticDataService staticDataService)
        {
            var levels = staticDataService.LevelsInfo;
            _scenes = levels.Select(level => level.VisualsSceneName).ToArray();
        }

        public string GetSceneNameByLevel(int level)
        {
            // The same fallback as the ambient provider: an out-of-range level logs an error and
            // returns the first scene name.
            if(level < 0 || level >= _scenes.Length)
            {
                LogService.Log<ViewSceneProvider>($"Can't find scene name for level {level}", LogLevel.Error);
                return _scenes[0];
            }
            return _scenes[level];
        }
    }
}
