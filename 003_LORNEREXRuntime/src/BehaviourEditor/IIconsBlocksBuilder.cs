/*
 * Contract for producing icon block and command views under a parent transform. It fills them for
 * a command or an event and releases them afterwards.
 */
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IIconsBlocksBuilder
    {
        IconsBlockView GetForView(Transform parent, ParseHelper.CommandData data);
        CommandView GetForCommand(Transform parent, ParseHelper.CommandData data);
        /// <summary>
        /// A command's module, name and parameters can be passed as separate strings or as one
        /// parsed CommandData.
        /// </summary>
        void InitializeCommand(string moduleName, string commandName, string parameters, IconsBlockView blockView, bool useClearSprite = false);
        void InitializeEvent(string moduleName, string eventName, IconsBlockView blockView, bool useClearSprite = false);
        void Release(CommandView view);
        void Release(IconsBlockView view);
        void InitializeCommand(ParseHelper.CommandData commandData, IconsBlockView blockView);
    }
}
