/*
 * Persistent scene object owning three pools: standard effects, looping effects, and the voice
 * lines that VoiceService uses. Zenject calls Construct, which builds each pool from its prefab
 * under _poolsParent using _sfxMinCapacity and then initializes it. The pool fields stay null
 * until that injection has run.
 */
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Sounds
{
    public class SfxContainer : MonoBehaviour
    {
        [SerializeField] 
        private Transform _poolsParent;
        
        [SerializeField] 
        private StandardSfx _standardSfxPrefab;
        
        [SerializeField] 
        private LoopingSfx _loopingSfxPrefab;
        
        [SerializeField] 
        private StandardSfx _voicePrefab;
        
        /// <summary>
        /// One capacity value is shared by all three pools.
        /// </summary>
        [SerializeField] 
        private int _sfxMinCapacity = 30;
        
        public Pool<StandardSfx> StandardSfxPool;
        public Pool<LoopingSfx> LoopingSfxPool;
        public Pool<StandardSfx> VoicePool;
        
        [Inject]
        public void Construct(DiContainer container)
        {
            StandardSfxPool = new Pool<StandardSfx>(container, _standardSfxPrefab.gameObject,
                _poolsParent, _sfxMinCapacity, true);
            LoopingSfxPool = new Pool<LoopingSfx>(container, _loopingSfxPrefab.gameObject,
                _poolsParent, _sfxMinCapacity, true);
            VoicePool = new Pool<StandardSfx>(container, _voicePrefab.gameObject,
                _poolsParent, _sfxMinCapacity, true);
        
            StandardSfxPool.Initialize();
            LoopingSfxPool.Initialize();
            VoicePool.Initialize();
        }
        
        private void Awake()
        {
            // Keeps this object across scene loads.
            DontDestroyOnLoad(this);
        }
    }
}
