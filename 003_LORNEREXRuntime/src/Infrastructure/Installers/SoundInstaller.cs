/*
 * Sets up sound handling for its container, binding the sound, mixer, sfx, main theme, ambient and
 * voice services as single instances. Two components come from prefabs that Zenject copies into
 * the scene. Inspector settings and the sound element prefab reach their services as constructor
 * arguments.
 */
using System;
using LORNEREX.Runtime.Data.Mixer;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Music.Elements;
using LORNEREX.Runtime.Music.Mixers;
using LORNEREX.Runtime.Music.Providers;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using Zenject;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
  public class SoundInstaller : MonoInstaller
  {
    [SerializeField] private SoundsContainer _spawnParent;
    [SerializeField] private SoundElement _prefab;
    [SerializeField] private SfxContainer _sfxContainer;
    [SerializeField] private MixerSettings _mixerSettings;

    public override void InstallBindings ()
    {
      // SoundService is also bound as ISpeedChangable and IDisposable, so speed-change consumers
      // and Zenject's teardown reach the same instance as ISoundService users.
      Container.Bind<ISoundService, IDisposable, ISpeedChangable>().To<SoundService>().AsSingle();
      Container.Bind<SoundElementFactory>().ToSelf().AsSingle().WithArguments(_prefab);
      Container.Bind<ISoundsProvider>().To<SoundsProvider>().AsSingle();
      // FromComponentInNewPrefab copies the prefab once, on first resolve, and binds the
      // SoundsContainer component found on that copy; the serialized field is only the template.
      Container.Bind<SoundsContainer>().To<SoundsContainer>().FromComponentInNewPrefab(_spawnParent).AsSingle();
      // MixerService gets the mixer settings as a constructor argument and receives Initialize
      // from Zenject after the container is built.
      Container.Bind<IMixerService, IInitializable>().To<MixerService>().AsSingle().WithArguments(_mixerSettings);
      Container.Bind<SfxContainer>().To<SfxContainer>().FromComponentInNewPrefab(_sfxContainer).AsSingle();
      Container.Bind<SfxFactory>().ToSelf().AsSingle();
      Container.Bind<MainThemeSoundService>().To<MainThemeSoundService>().AsSingle();
      Container.Bind<AmbientSoundService>().To<AmbientSoundService>().AsSingle();
      Container.Bind<SfxService>().To<SfxService>().AsSingle();
      Container.Bind<VoiceService>().To<VoiceService>().AsSingle();
    }
  }
}
