/*
 * Reports the robot's own health as variables and raises a local "SelfDiagnostics.DamageReceived"
 * event on each damage notification; it is built with no commands, so any AddCommand on it throws.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.StateMachine.EventBus;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class DiagnosticModule : Module, IVariableStorage
    {
        private readonly CharacterHealth _health;
        private readonly LocalEventBus _eventBus;

        public DiagnosticModule(CharacterHealth health, LocalEventBus eventBus):base("SelfDiagnostics", null)
        {
            _eventBus = eventBus;
            _health = health;
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case "SelfDiagnostics.IntegrityPercentage":
                    // Floored to a whole percent, unlike TargetAnalyser.IntegrityPercentage.
                    value = Mathf.Floor(_health.Current / _health.MaxHP * 100);
                    return true;
                
                case "SelfDiagnostics.Integrity":
                    value = _health.Current;
                    return true;
            }

            return false;
        }

        public override void Start()
        {
            // Start and Stop must be paired: calling Start twice attaches the handler twice, and
            // each hit then raises the event twice.
            _health.OnDamageTaken += OnGetDamage;
        }

        public override void Stop()
        {
            base.Stop();
            _health.OnDamageTaken -= OnGetDamage; 
        }

        private void OnGetDamage()
        {
            _eventBus.InvokeEvent("SelfDiagnostics.DamageReceived");
        }
    }
}
