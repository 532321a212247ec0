/*
 * The first state: it passes the configured start scene to ApplicationInitializationState as a
 * string payload.
 */
using System;
using BRAMENEX.GameStateMachineService;


namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class BootstrapState : PayloadGameStateBase<BootstrapConfig>
    {
        public BootstrapState(IGameStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override void Enter(BootstrapConfig bootstrapConfig, Action onExit = null)
        {
            base.Enter(bootstrapConfig, onExit);
            StateMachine.Enter<ApplicationInitializationState, string>(bootstrapConfig.StartScene);
        }
    }
}
