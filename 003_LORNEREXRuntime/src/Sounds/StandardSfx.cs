/*
 * One-shot pooled effect: once initialized it runs BaseSfx's update, then stops itself when
 * playback reaches the clip's length or has ended.
 */
namespace LORNEREX.Runtime.Sounds
{
    public class StandardSfx : BaseSfx
    {
        protected override void Update()
        {
            if (!IsInitialized)
            {
                return;
            }
            base.Update();
            if (AudioSource.time >= AudioSource.clip.length || !AudioSource.isPlaying)
            {
                Stop();
            }
        }
    }
}
