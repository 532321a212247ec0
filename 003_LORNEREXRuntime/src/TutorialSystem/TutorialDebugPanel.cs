/*
 * Debug GUI drawn with immediate-mode calls that lists every step in the database as a button
 * coloured by its state. It also offers buttons that reset progress or complete it in bulk.
 * Clicking a step either forces it through the debug controller or goes through TryShow, and a
 * refusal shows a red message for two seconds. The bulk buttons call FinishStep once per step, so
 * each step saves and raises OnStepFinished on its own.
 */
using System;
using System.Linq;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.DebugSystem;
using TMPro;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialDebugPanel : IDebugPanel
    {
        public string Name => "Tutorial";

        private readonly ITutorialController _controller;
        private readonly IDebugTutorialController _debugController;
        private readonly ITutorialStepsDatabase _database;

        private Vector2 _scroll = Vector2.zero;
        
        private bool _showLegend;
        /// <summary>
        /// When on, clicking a step bypasses completion, prerequisite and in-progress checks.
        /// </summary>
        private bool _uncheckedShow = true;
        private string _errorMessage;
        /// <summary>
        /// Starts at float.MinValue, so no error label shows until a refused click sets a deadline.
        /// </summary>
        private float _errorMessageShowUntil = float.MinValue;

        public TutorialDebugPanel(
            ITutorialController controller,
            IDebugTutorialController debugController,
            ITutorialStepsDatabase database)
        {
            _controller = controller;
            _debugController = debugController;
            _database = database;
        }
        
        public void Draw()
        {
            // The deadline is set two seconds after the click. It is compared against scaled game
            // time.
            if (Time.time < _errorMessageShowUntil)
            {
                var oldColor = GUI.color;
                GUI.color = Color.red;
                GUILayout.Label(_errorMessage);
                GUI.color = oldColor;
            }
            
            if (GUILayout.Button("Reset tutor progress"))
            {
                _controller.ResetProgress();
            }

            if (GUILayout.Button("Complete tutor"))
            {
                // Includes inactive steps, and the same is true of every key in the database.
                foreach (var step in _database.All.Keys)
                {
                    _controller.FinishStep(step);
                }
            }

            if (GUILayout.Button("Complete basics"))
            {
                // Relies on enum value order: every step before TutorialCompleted (the ordered
                // steps 1 to 13) counts as a basic step.
                foreach (ETutorialStep step in Enum.GetValues(typeof(ETutorialStep)))
                {
                    // Enum.GetValues returns values in ascending numeric order, so the loop stops
                    // at the first value at or above TutorialCompleted.
                    if (step >= ETutorialStep.TutorialCompleted)
                    {
                        break;
                    }
                    
                    _controller.FinishStep(step);
                }
            }

            if (GUILayout.Button($"Show legend {FlagHelper.GetFlag(_showLegend)}"))
            {
                _showLegend = !_showLegend;
            }

            _uncheckedShow = GUILayout.Toggle(_uncheckedShow, "Unchecked show");
            
            if (_showLegend)
            {
                GUILayout.Space(10);
                GUILayout.Label("Legend:");
                GUILayout.Label("  - Not completed step (white text color)");
                
                var oldColor = Color.white;
                
                GUI.color = Color.green;
                GUILayout.Label("  - Completed step (yellow text color)");
                
                GUI.color = Color.red;
                GUILayout.Label("  - Disabled step (red text color)");

                GUI.color = oldColor;
            }

            GUILayout.Space(10);
            GUILayout.Label($"Total steps: {_database.All.Count}");

            _scroll = GUILayout.BeginScrollView(_scroll, false, false, GUILayout.MaxHeight(150));
            // Red is applied after green, so a disabled step that is also completed shows red.
            foreach (var (step, model) in _database.All)
            {
                var oldColor = GUI.color;

                if (_controller.IsCompleted(step))
                {
                    GUI.color = Color.green;
                }

                if (!model.IsActive)
                {
                    GUI.color = Color.red;
                }

                if (GUILayout.Button(step.ToString()))
                {
                    if (_uncheckedShow)
                    {
                        _debugController.ShowStepUnchecked(step);
                    }
                    else if (!_controller.TryShow(step))
                    {
                        // An inactive step is recorded as finished inside TryShow before it
                        // returns false, so it reports "Step already completed". A missing
                        // prerequisite or a running step gives "Step showing failed".
                        _errorMessage = _controller.IsCompleted(step) ? "Step already completed" : "Step showing failed";
                        _errorMessageShowUntil = Time.time + 2;
                    }
                }

                GUI.color = oldColor;
            }
            GUILayout.EndScrollView();
        }
    }
}
