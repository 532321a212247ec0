/*
 * Asset-based installer that puts the Inspector-assigned LauncherInfo into the container,
 * injectable by its class or any of its interfaces.
 */
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
  [CreateAssetMenu(menuName = "Dev/Installers/MenuDatabaseInstaller", fileName = "MenuDatabaseInstaller")]
  public sealed class MenuDatabaseInstaller : ScriptableObjectInstaller
  {
    [SerializeField] private LauncherInfo _launcherInfo;

    public override void InstallBindings ()
    {
      Container.BindInterfacesAndSelfTo<LauncherInfo>().FromInstance(_launcherInfo).AsSingle();
    }
  }
}
