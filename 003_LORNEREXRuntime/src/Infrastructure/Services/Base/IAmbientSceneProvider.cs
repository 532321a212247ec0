/*
 * Maps a level number to the ambient sound ID for its scene.
 */
using LORNEREX.Runtime.Sounds;

namespace LORNEREX.Runtime.Infrastructure.Services.Base
{
    public interface IAmbientSceneProvider
    {
        SoundsID GetSceneAmbientSoundByLevel(int level);
    }
}
