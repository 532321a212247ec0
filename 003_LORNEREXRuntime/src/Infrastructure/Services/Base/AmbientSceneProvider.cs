/*
 * Maps a level index to its ambient sound. The constructor copies each level's AmbientSceneSound,
 * in LevelsInfo order, into an array, and lookups index that array.
 */
using System.Linq;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Infrastructure.Services.Base
{
    public class AmbientSceneProvider : IAmbientSceneProvider
    {
        private readonly SoundsID[] _sceneSounds;

        public AmbientSceneProvider(IStaticDataService staticDataService)
        {
            var levels = staticDataService.LevelsInfo;
            _sceneSounds = levels.Select(level => level.AmbientSceneSound).ToArray();
        }

        public SoundsID GetSceneAmbientSoundByLevel(int level)
        {
            // An index that is negative or past the end is logged as an error and falls back to
            // entry 0. With three levels, level 5 yields the first level's sound.
            if(level < 0 || level >= _sceneSounds.Length)
            {
                LogService.Log<AmbientSceneProvider>($"Can't find scene sound for level {level}", LogLevel.Error);
                return _sceneSounds[0];
            }
            return _sceneSounds[level];
        }
    }
}
