/*
 * Registers every IconsList asset assigned in the inspector as its own Zenject binding, so
 * IconsProvider can take them all together as one List<IconsList>.
 */
using UnityEngine;
using Zenject;

namespace BRAMENEX.IconsService
{
    [CreateAssetMenu(
        menuName = "Dev/Installers/IconsInstaller",
        fileName = "IconsInstaller",
        order = 0)]
    public sealed class IconsInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private IconsList[] _lists;

        public override void InstallBindings()
        {
            foreach (IconsList list in _lists)
                Container.Bind<IconsList>().FromInstance(list);
        }
    }
}
