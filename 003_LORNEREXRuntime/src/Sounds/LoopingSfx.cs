/*
 * Looping pooled effect: it runs BaseSfx's update only once initialized and never stops itself.
 */
namespace LORNEREX.Runtime.Sounds
{
    public class LoopingSfx : BaseSfx
    {
        protected override void Update()
        {
            if (!IsInitialized)
            {
                return;
            }
            base.Update();
        }
    }
}
