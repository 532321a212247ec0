/*
 * Ability tooltip that adds a list of translated name and value rows below the base text and opens
 * at its button's position. Rows are pooled: existing rows are reused in order, new ones are
 * created only when needed, and surplus rows are deactivated.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.TranslatorService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.Tooltips
{
    public sealed class TooltipAbility : Tooltip
    {
        [SerializeField] private RectTransform _parameterParent;
        [SerializeField] private TooltipParameter _parameterPrototype;
        
        [Inject] private readonly ITranslator _translator;

        private readonly List<TooltipParameter> _parameters = new List<TooltipParameter>();

        public void Init(string title, string body, List<AbilityParameter> parameters)
        {
            Init(title, body);
            
            InitiateParameters( parameters );
        }
        
        private void InitiateParameters(List<AbilityParameter> parameters)
        {
            if (parameters == null)
            {
                // A null list returns before the pool is touched, so rows from the previous Init
                // stay as they were.
                return;
            }
            
            int count = 0;
            foreach (var parameter in parameters)
            {
                var currentParameter = parameter;
                // Example: with 3 pooled rows and 5 parameters, rows 0 to 2 are reused and 2 new
                // rows are created. With 2 parameters, row 2 is hidden by the loop below.
                if (count >= _parameters.Count)
                {
                    TooltipParameter parameterElement = Instantiate(_parameterPrototype, _parameterParent);
                    _parameters.Add(parameterElement);
                }
                
                _parameters[count].Init(_translator.GetAbilityParameterName(currentParameter.Name), currentParameter.Value.ToString());
                _parameters[count].gameObject.SetActive(true);
                
                count++;
            }
        
            for (; count < _parameters.Count; count++)
            {
                _parameters[count].gameObject.SetActive(false);
            }
        }

        public override void Show()
        {
            transform.position = _activationButton.transform.position;
            base.Show();
        }
    }
}
