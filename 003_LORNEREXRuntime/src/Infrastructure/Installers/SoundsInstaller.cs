/*
 * Adds every SoundsList asset from the Inspector array as its own binding, so consumers inject
 * them together as a list; an empty array adds none.
 */
using LORNEREX.Runtime.Music.Providers;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
  [CreateAssetMenu(menuName = "Dev/Installers/SoundsInstaller", fileName = "SoundsInstaller")]
  public sealed class SoundsInstaller : ScriptableObjectInstaller
  {
    [SerializeField] private SoundsList[] _lists;

    public override void InstallBindings ()
    {
      foreach (SoundsList soundsList in _lists)
        Container.Bind<SoundsList>().FromInstance(soundsList);
    }
  }
}
