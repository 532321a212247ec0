/*
 * Looks up audio clip containers by sound ID, with an existence check and a try-get.
 */
using LORNEREX.Runtime.Sounds;

namespace LORNEREX.Runtime.Music.Providers
{
    public interface ISoundsProvider
    {
        bool Has(SoundsID key);
        bool TryGet(SoundsID key, out AudioClipContainer value);
        AudioClipContainer Get(SoundsID key);
    }
}
