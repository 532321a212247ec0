/*
 * Hands out sound effects from two pools supplied by SfxContainer: one for one-shot StandardSfx
 * and one for LoopingSfx. Each Create overload takes a free element at the origin with no rotation
 * and calls the matching Init overload. That overload decides whether the sound is 2D, placed at a
 * position, or following a target. The returned element is not yet playing; the caller starts it.
 * The active-item lists let SfxService reach every sound in use, for example to change pitch, and
 * ClearSfx delegates to each pool's Clear.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Music.Providers;
using CR.PoolService;
using UnityEngine;

namespace LORNEREX.Runtime.Sounds
{
    public class SfxFactory
    {
        private readonly Pool<StandardSfx> _standardSfxPool;
        private readonly Pool<LoopingSfx> _loopingSfxPool;
    
        /// <summary>
        /// Instance id of the looping pool's container. SfxService uses it as the owner key for
        /// loops that are not attached to a target object.
        /// </summary>
        public int LoopingSfxParentInstanceID => _loopingSfxPool.ContainerInstanceID;

        public SfxFactory(SfxContainer sfxContainer)
        {
            _standardSfxPool = sfxContainer.StandardSfxPool;
            _loopingSfxPool = sfxContainer.LoopingSfxPool;
        }
        
        public IReadOnlyList<StandardSfx> StandardSfxList => _standardSfxPool.ActiveItems;
        
        public IReadOnlyList<LoopingSfx> LoopingSfxList => _loopingSfxPool.ActiveItems;
        
        public StandardSfx CreateStandardSfx(SoundsID soundsID, AudioClipContainer clipContainer)
        { 
            // The element is always fetched at the origin. The positioned and target overloads
            // move it afterwards inside Init.
            var sfx = _standardSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer);
            return sfx;
        }
        
        public StandardSfx CreateStandardSfx(SoundsID soundsID, AudioClipContainer clipContainer, Vector3 position)
        {
            var sfx = _standardSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer, position);
            return sfx;
        }
        
        public StandardSfx CreateStandardSfx(SoundsID soundsID, AudioClipContainer clipContainer, GameObject target)
        {
            var sfx = _standardSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer, target);
            return sfx;
        }
        
        /// <summary>
        /// Same three modes as the standard overloads, but drawn from the looping pool, so they
        /// show up in LoopingSfxList.
        /// </summary>
        public LoopingSfx CreateLoopingSfx(SoundsID soundsID, AudioClipContainer clipContainer)
        {
            var sfx = _loopingSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer);
            return sfx;
        }
        
        public LoopingSfx CreateLoopingSfx(SoundsID soundsID, AudioClipContainer clipContainer, Vector3 position)
        {
            var sfx = _loopingSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer, position);
            return sfx;
        }
        
        public LoopingSfx CreateLoopingSfx(SoundsID soundsID, AudioClipContainer clipContainer, GameObject target)
        {
            var sfx = _loopingSfxPool.GetFreeElement(Vector3.zero, Quaternion.identity);
            sfx.Init(soundsID, clipContainer, target);
            return sfx;
        }

        /// <summary>
        /// Both pools are cleared together. Callers that track looping elements, such as
        /// SfxService.ResetAllSfx, drop their own references at the same time.
        /// </summary>
        public void ClearSfx()
        {
            _standardSfxPool.Clear();
            _loopingSfxPool.Clear();
        }
    }
}
