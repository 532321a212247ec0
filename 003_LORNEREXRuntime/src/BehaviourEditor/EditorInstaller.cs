/*
 * Registers the behaviour editor's services with the Zenject container. InstallBindings runs the
 * Bind groups, which attach settings, the action variants provider, view pools, and graph, node,
 * save, connection and command services, mostly as shared single instances. Several services are
 * bound under IInitializable, ITickable, IFixedTickable or System.IDisposable as well as their own
 * interface. That is how Zenject calls their Initialize, per-frame Tick, FixedTick and Dispose,
 * and leaving a contract out of a binding stops that call. The serialized fields are assigned in
 * the Unity inspector and supply the settings asset and the view prototypes handed to the pools.
 */
using LORNEREX.Runtime.StateMachine.Factory;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class EditorInstaller : MonoInstaller
    {
        /// <summary>
        /// Passed as the last constructor argument of all three view pools.
        /// </summary>
        private const int MaxPoolSize = 1000;

        /// <summary>
        /// Bound as-is with FromInstance, so every consumer gets this exact inspector-assigned
        /// asset.
        /// </summary>
        [SerializeField]
        private BehaviourEditorSettings _behaviourEditorSettings;

        [SerializeField]
        private IconsBlockView _blockViewPrototype;

        [SerializeField]
        private CommandView _commandViewPrototype;

        [SerializeField]
        private ConnectionScreenView _connectionScreenViewPrototype;

        public override void InstallBindings()
        {
            BindSettings();
            BindInfrastructure();
            BindGraph();
            BindNodes();
            BindSaves();
            BindConnections();
            BindCommands();
        }

        private void BindSettings()
        {
            Container.Bind<BehaviourEditorSettings>()
                     .FromInstance(_behaviourEditorSettings);
        }

        private void BindInfrastructure()
        {
            // Bound as a singleton, so the tables filled by PrepareInfoFor are the ones every
            // consumer queries.
            Container.Bind<IActionVariantsProvider>()
                     .To<ActionVariantsProvider>()
                     .AsSingle();

            Container.Bind<IEditorToHsmConverter>()
                     .To<EditorToHsmConverter>()
                     .AsSingle();

            // Pools are created here, while bindings are installed, and handed to the container as
            // ready instances rather than built by it.
            Container.Bind<IGameObjectPool<IconsBlockView>>()
                     .FromInstance(new GameObjectPool<IconsBlockView>(_blockViewPrototype, "Editor.IconsBlocks", true, MaxPoolSize))
                     .AsSingle();

            Container.Bind<IGameObjectPool<CommandView>>()
                     .FromInstance(new GameObjectPool<CommandView>(_commandViewPrototype, "Editor.IconsBlocks", true, MaxPoolSize))
                     .AsSingle();

            Container.Bind<IGameObjectPool<ConnectionScreenView>>()
                     .FromInstance(new GameObjectPool<ConnectionScreenView>(_connectionScreenViewPrototype, "Editor.ConnectionScreen", true, MaxPoolSize))
                     .AsSingle();

            Container.Bind<IIconsBlocksBuilder>()
                     .To<IconsBlocksBuilder>()
                     .AsSingle();

            // AsSingle makes all five contracts resolve to one ConnectionScreenBuilder. That
            // object serves both builder interfaces and also receives Initialize, Tick and Dispose
            // calls.
            Container.Bind<IConnectionScreenBuilder, IDebugConnectionScreenBuilder, IInitializable, System.IDisposable, ITickable>()
                     .To<ConnectionScreenBuilder>()
                     .AsSingle();

            // BindInterfacesTo binds every interface the tracker implements, so lifecycle
            // interfaces it adds are picked up without editing this line. The concrete type itself
            // is not resolvable.
            Container.BindInterfacesTo<EditorStatisticsTracker>()
                     .AsSingle();
        }

        private void BindGraph()
        {
            Container.Bind<IGraphProvider>()
                     .To<GraphProvider>()
                     .AsSingle();

            // Bound to itself, so consumers ask for the concrete EditorHelper type.
            Container.Bind<EditorHelper>()
                     .To<EditorHelper>()
                     .AsSingle();

            Container.Bind<IGraphBuilder>()
                     .To<GraphBuilder>()
                     .AsSingle();

            Container.Bind<IBehaviourLoadingHelper>()
                     .To<BehaviourLoadingHelper>()
                     .AsSingle();

            Container.Bind<IGraphNameProvider>()
                     .To<GraphNameProvider>()
                     .AsSingle();

            // The zoom controller has no service interface here. It is bound only so Zenject
            // creates it and drives its Initialize and Dispose.
            Container.Bind<IInitializable, System.IDisposable>()
                     .To<GraphZoomController>()
                     .AsSingle();

            Container.BindInterfacesTo<GraphMoveController>()
                     .AsSingle();

            Container.Bind<IInitializable, System.IDisposable>()
                     .To<ConnectionUpdateController>()
                     .AsSingle();

            // BindInterfacesAndSelfTo also exposes the concrete opener type, unlike the
            // BindInterfacesTo bindings above.
            Container.BindInterfacesAndSelfTo<GraphRadialMenuOpener>()
                     .AsSingle();
        }

        private void BindSaves()
        {
            Container.Bind<ISaveInfoHelper>()
                     .To<SaveInfoHelper>()
                     .AsSingle();

            Container.Bind<ISchemeChangedProvider>()
                     .To<SchemeChangedProvider>()
                     .AsSingle();

            Container.Bind<IInitializable, ISchemeSavesController>()
                     .To<SchemeSavesController>()
                     .AsSingle();
        }

        private void BindNodes()
        {
            Container.Bind<INodeIdProvider>()
                     .To<NodeIdProvider>()
                     .AsSingle();

            // The nodes controller is driven by FixedTick rather than Tick, so its updates follow
            // Unity's fixed update step.
            Container.Bind<IEditorNodesController, IInitializable, IFixedTickable, System.IDisposable>()
                     .To<EditorNodesController>()
                     .AsSingle();

            Container.Bind<ITickable, IInitializable, System.IDisposable>()
                     .To<EditorNodeParentSwitchController>()
                     .AsSingle();

            Container.Bind<IEditorNodeSelectionController, IInitializable, System.IDisposable>()
                     .To<EditorNodeSelectionController>()
                     .AsSingle();

            Container.Bind<IEditorNodesDatabase>()
                     .To<EditorNodesDatabase>()
                     .AsSingle();

            Container.Bind<IEditorNodesFactory>()
                     .To<EditorNodesFactory>()
                     .AsSingle();

            Container.Bind<EntryNodeController>()
                     .To<EntryNodeController>()
                     .AsSingle();
        }

        private void BindConnections()
        {
            Container.Bind<IEditorConnectionsController, IInitializable, System.IDisposable>()
                     .To<EditorConnectionsController>()
                     .AsSingle();
        }

        private void BindCommands()
        {
            // CommandController is exposed under its concrete type together with its lifecycle
            // contracts, all resolving to one instance.
            Container.Bind<CommandController, IInitializable, System.IDisposable>()
                     .To<CommandController>()
                     .AsSingle();

            Container.Bind<CommandInitializer>()
                     .To<CommandInitializer>()
                     .AsSingle();
        }
    }
}
