/*
 * Builds block views from parsed command data. Views come from one of two pools, plain blocks or
 * command blocks, and are filled with translated names, sprites from the icons provider and border
 * colours from the settings. InitializeCommand and InitializeEvent can also refill a block that
 * already exists. Release puts a view back under its pool's parent object before handing it back
 * to the pool.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using CR.PoolService;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using StateMachine.ModuleSystem;

    public sealed class IconsBlocksBuilder : IIconsBlocksBuilder
    {
        private readonly IGameObjectPool<CommandView> _poolCommand;
        private readonly IGameObjectPool<IconsBlockView> _pool;
        private readonly IIconsProvider _iconsProvider;
        private readonly ITranslator _translator;
        private readonly IActionVariantsProvider _variantsProvider;
        private readonly IconsEditorSettings _settings;

        public IconsBlocksBuilder(IGameObjectPool<CommandView> poolCommand, 
            IGameObjectPool<IconsBlockView> pool, 
            IIconsProvider iconsProvider, 
            ITranslator translator, 
            IActionVariantsProvider variantsProvider, BehaviourEditorSettings settings)
        {
            _poolCommand = poolCommand;
            _pool = pool;
            _iconsProvider = iconsProvider;
            _translator = translator;
            _variantsProvider = variantsProvider;
            // Only the icons part of the editor settings is kept.
            _settings = settings.IconsSettings;
        }

        public IconsBlockView GetForView(Transform parent, ParseHelper.CommandData data)
        {
            // The block is filled before it is reparented. SetParent keeps the world transform by
            // default, so the local scale is then reset to one to fit the parent's layout.
            var blockView = _pool.Get(Vector3.zero, Quaternion.identity);
            InitializeCommand(data, blockView);
            blockView.transform.SetParent(parent);
            blockView.transform.localScale = Vector3.one;
            return blockView;
        }

        public CommandView GetForCommand(Transform parent, ParseHelper.CommandData data)
        {
            // Same steps as GetForView, but uses the command pool so the caller gets a
            // CommandView.
            var blockView = _poolCommand.Get(Vector3.zero, Quaternion.identity);
            InitializeCommand(data, blockView);
            blockView.transform.SetParent(parent);
            blockView.transform.localScale = Vector3.one;
            return blockView;
        }

        public void InitializeCommand(ParseHelper.CommandData data, IconsBlockView blockView)
        {
            InitializeCommand(data.Module, data.Command, data.Parameters, blockView);
        }

        public void InitializeCommand(string moduleName, string commandName, string parameters,
            IconsBlockView blockView, bool useClearSprite = false)
        {
            var newParameters = parameters;
            // The parameter is translated only when both names are present and the parameter type
            // does not count as user input. Typed values such as numbers are therefore shown as
            // entered.
            if (!string.IsNullOrEmpty(moduleName) && !string.IsNullOrEmpty(commandName))
            {
                if (!_variantsProvider.GetParameterType(moduleName, commandName).IsUserInputParameter())
                {
                    newParameters = _translator.GetParameterTranslation(parameters);
                }
            }
            
            // Commands always get a non-event border in the default colour. Sprites are looked up
            // by module name and by "module.command", for example "Move" and "Move.Run".
            blockView.Init(_translator.GetModuleTranslation(moduleName),
                GetSprite(moduleName, useClearSprite),
                _translator.GetCommandTranslation(moduleName, commandName),
                GetSprite(moduleName + "." + commandName, useClearSprite),
                newParameters,
                false,
                _settings.DefaultBorderColor);
        }

        public void InitializeEvent(string moduleName, string eventName, IconsBlockView blockView,
            bool useClearSprite = false)
        {
            // Entry and Exit blocks have no module: the null module sprite picks the single-icon
            // layout, the icon is looked up by the event name itself, and useClearSprite is
            // ignored.
            if (eventName == "Entry")
            {
                blockView.Init(string.Empty,
                    null,
                    eventName,
                    _iconsProvider.GetModuleIcon(eventName),
                    string.Empty, true, _settings.EnterBorderColor);
                return;
            }
            
            if (eventName == "Exit")
            {
                blockView.Init(string.Empty,
                    null,
                    eventName,
                    _iconsProvider.GetModuleIcon(eventName),
                    string.Empty, true, _settings.ExitBorderColor);
                return;
            }
            
            // Other events use the module sprite and the "module.event" sprite, show no parameter,
            // and get the event border colour.
            blockView.Init(_translator.GetModuleTranslation(moduleName),
                GetSprite(moduleName, useClearSprite),
                _translator.GetEventTranslation(moduleName, eventName),
                GetSprite(moduleName + "." + eventName, useClearSprite), 
                string.Empty, true, _settings.EventBorderColor);
        }

        /// <summary>
        /// With useClearSprite, a missing sprite gives null, which for the module sprite means the
        /// single-icon layout and for the value sprite a hidden icon. Without it, GetModuleIcon
        /// falls back to the ModuleNotFound icon.
        /// </summary>
        private Sprite GetSprite(string name, bool useClearSprite = false)
        {
            if (useClearSprite)
                return _iconsProvider.TryGet(name, out Sprite sprite) ? sprite : null;
            
            return _iconsProvider.GetModuleIcon(name);
        }

        public void Release(CommandView view)
        {
            // Moves the view back under the pool's own parent before releasing it, so it leaves
            // the editor hierarchy.
            view.transform.SetParent(_poolCommand.Parent);
            _poolCommand.Release(view);
        }

        public void Release(IconsBlockView view)
        {
            view.transform.SetParent(_pool.Parent);
            _pool.Release(view);
        }
    }
}
