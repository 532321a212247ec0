/*
 * LEDAbility is a world-activated tool that, when activated, adds the LED module data from its
 * static data to the module factory's TraditionModules list, at most once.
 */
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.StateMachine.Factory;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class LEDAbility : ToolAbilityBase
    {
        private readonly ModuleFactory _moduleFactory;
        private readonly IStaticDataService _staticDataService;

        public override ToolID ID => ToolID.LED;
        public override ActivationType Type => ActivationType.World;

        public LEDAbility(ModuleFactory moduleFactory, IStaticDataService staticDataService)
        {
            _moduleFactory = moduleFactory;
            _staticDataService = staticDataService;
        }

        public override void Activate(Bear bear)
        {
            // Nothing happens if no static data is registered for ToolID.LED, or if the data is
            // not LEDToolStaticData.
            if (_staticDataService.Tools.TryGetValue(ID, out ToolStaticData staticData))
            {
                if (staticData is not LEDToolStaticData ledStaticData || ledStaticData == null)
                    return;

                // The Contains check keeps repeated activations from adding the same module data
                // twice.
                if (_moduleFactory.TraditionModules.Contains(ledStaticData.LEDModuleData)) return;
                _moduleFactory.TraditionModules.Add(ledStaticData.LEDModuleData);
            }
        }
    }
}
