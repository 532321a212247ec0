/*
 * Base for abilities: holds the asset provider that Init supplies and shared helpers that turn a
 * whole-number percent into a factor or an amount.
 */
using BRAMENEX.AssetManagementService;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class AbilityBase
    {
        protected IAssetProvider AssetProvider;
        
        public abstract void Activate(Bear bear);
        
        public void Init(IAssetProvider assetProvider)
        {
            AssetProvider = assetProvider;
        }

        public virtual void CleanUp()
        {
        }

        /// <summary>
        /// Percent 20 gives a factor of 1.2 here, 20 as a reduction gives 0.8, and a bonus on 200
        /// at 15 percent gives 30.
        /// </summary>
        protected float CalculateIncrease(float percent) => 1 + percent / 100;

        protected float CalculateReduction(float percent) => 1 - percent / 100;

        protected float CalculateBonus(float value, float percentСhange) => value * (percentСhange / 100);
    }
}
