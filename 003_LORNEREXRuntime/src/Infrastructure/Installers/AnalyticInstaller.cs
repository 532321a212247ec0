/*
 * Registers the analytics services in the Zenject container. A single AnalyticsController receives
 * the serialized settings, and one analytics sender is bound, chosen by the kind of build.
 */
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Data.CustomAnalytics;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    using Debug = UnityEngine.Debug;

    public class AnalyticInstaller : MonoInstaller
    {
        [SerializeField] private AnalyticsSettings _analyticsSettings;
        
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<AnalyticsController>().AsSingle().WithArguments(_analyticsSettings);
            // Debug builds and the Unity editor get EditorAnalyticsSender and return early. Only
            // release player builds reach the AppMetrica sender below.
            if (Debug.isDebugBuild || Application.isEditor)
            {
                Container.BindInterfacesTo<EditorAnalyticsSender>().AsSingle();
                return;
            }
            Container.BindInterfacesTo<AppMetricaAnalyticSender>().AsSingle();
        }
    }
}
