/*
 * Builds dot-separated localization keys from game identifiers, looks them up through
 * ITranslator.Get, and assembles readable pseudo-code for events, commands and conditions. Enum
 * arguments enter the keys by their member names, so renaming a member changes its key. The
 * pseudo-code methods reuse the single-key helpers here. In Chinese they print the raw identifiers
 * first and the translated form in parentheses; otherwise they print only the translated form. A
 * lookup that misses yields whatever Get returns for an unknown key.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TutorialSystem;

namespace LORNEREX.Runtime.TranslatorService
{
    public static class TranslatorExtensions
    {
        /// <summary>
        /// For a BearID member X the key is Bear.X. The name, nick and description variants add the
        /// gender member name G and a suffix, as in Bear.X.G.Name.
        /// </summary>
        public static string GetBear(this ITranslator translator, BearID bear)
        {
            string translationKey = $"Bear.{bear}";
            return translator.Get(translationKey);
        }

        public static string GetBearName(this ITranslator translator, BearID bear, BearGender gender)
        {
            string translationKey = $"Bear.{bear}.{gender}.Name";
            return translator.Get(translationKey);
        }

        public static string GetBearNick(this ITranslator translator, BearID bear, BearGender gender)
        {
            string translationKey = $"Bear.{bear}.{gender}.Nick";
            return translator.Get(translationKey);
        }

        public static string GetBearDescription(this ITranslator translator, BearID bear, BearGender gender)
        {
            string translationKey = $"Bear.{bear}.{gender}.Description";
            return translator.Get(translationKey);
        }

        /// <summary>
        /// Tutorial, achievement and level keys follow the same Prefix.Identifier pattern.
        /// GetLevelName inserts the integer directly, so index 3 reads Level.3.
        /// </summary>
        public static string GetTutorMessage(this ITranslator translator, ETutorialStep step)
        {
            string translationKey = $"Tutorial.{step}";
            return translator.Get(translationKey);
        }
        
        public static string GetAchievementName(this ITranslator translator, AchievementId id)
        {
            string translationKey = $"Achievement.{id}.Name";
            return translator.Get(translationKey);
        }

        public static string GetAchievementType(this ITranslator translator, AchievementType type)
        {
            string translationKey = $"AchievementType.{type}";
            return translator.Get(translationKey);
        }
        
        public static string GetAchievementDescription(this ITranslator translator, AchievementId id)
        {
            string translationKey = $"Achievement.{id}.Description";
            return translator.Get(translationKey);
        }

        public static string GetLevelName(this ITranslator translator, int index)
        {
            string translationKey = $"Level.{index}";
            return translator.Get(translationKey);
        }
        
        /// <summary>
        /// All unit keys share the root Unit.T for a unit type T. The bare root is the name, and
        /// .Description, .AbilityName and .AbilityDescription select the other texts.
        /// </summary>
        public static string GetUnitName(this ITranslator translator, PlayerUnitType unit)
        {
            string translationKey = $"Unit.{unit}";
            return translator.Get(translationKey);
        }

        public static string GetUnitDescription(this ITranslator translator, PlayerUnitType unit)
        {
            string translationKey = $"Unit.{unit}.Description";
            return translator.Get(translationKey);
        }

        public static string GetUnitAbilityName(this ITranslator translator, PlayerUnitType unit)
        {
            string translationKey = $"Unit.{unit}.AbilityName";
            return translator.Get(translationKey);
        }

        public static string GetUnitAbilityDescription(this ITranslator translator, PlayerUnitType unit)
        {
            string translationKey = $"Unit.{unit}.AbilityDescription";
            return translator.Get(translationKey);
        }

        /// <summary>
        /// Active abilities, passive abilities and tools each use Prefix.Id.Name and
        /// Prefix.Id.Description.
        /// </summary>
        public static string GetActiveAbilityName(this ITranslator translator, ActiveAbilityID id)
        {
            string translationKey = $"ActiveAbility.{id}.Name";
            return translator.Get(translationKey);
        }

        public static string GetActiveAbilityDescription(this ITranslator translator, ActiveAbilityID id)
        {
            string translationKey = $"ActiveAbility.{id}.Description";
            return translator.Get(translationKey);
        }
        
        public static string GetPassiveAbilityName(this ITranslator translator, PassiveAbilityID id)
        {
            string translationKey = $"PassiveAbility.{id}.Name";
            return translator.Get(translationKey);
        }

        public static string GetPassiveAbilityDescription(this ITranslator translator, PassiveAbilityID id)
        {
            string translationKey = $"PassiveAbility.{id}.Description";
            return translator.Get(translationKey);
        }
        
        public static string GetToolName(this ITranslator translator, ToolID id)
        {
            string translationKey = $"Tool.{id}.Name";
            return translator.Get(translationKey);
        }

        public static string GetToolDescription(this ITranslator translator, ToolID id)
        {
            string translationKey = $"Tool.{id}.Description";
            return translator.Get(translationKey);
        }
        
        /// <summary>
        /// The id string is inserted as given, without the first-letter capitalisation that
        /// GetParameterTranslation applies.
        /// </summary>
        public static string GetAbilityParameterName(this ITranslator translator, string id)
        {
            string translationKey = $"AbilityParameter.{id}";
            return translator.Get(translationKey);
        }
        
        public static string GetEnemyName(this ITranslator translator, Gameplay.Factories.EnemyName enemyName)
        {
            string translationKey = $"Enemy.{enemyName}";
            return translator.Get(translationKey);
        }

        /// <summary>
        /// Both statistic scroll views call these two methods and skip a stat when the result is
        /// null or empty.
        /// </summary>
        public static string GetPlayerStatistic(this ITranslator translator, PlayerStats stat)
        {
            string translationKey = $"PlayerStat.{stat}";

            return translator.Get(translationKey);
        }
        
        public static string GetUnitStatistic(this ITranslator translator, UnitStats stat)
        {
            string translationKey = $"UnitStat.{stat}";

            return translator.Get(translationKey);
        }
        
        /// <summary>
        /// Returns an empty string on null or empty input without calling Get, so no missing-key
        /// warning is logged.
        /// </summary>
        public static string GetModuleTranslation(this ITranslator translator, string moduleName)
        {
            if (string.IsNullOrEmpty(moduleName))
                return string.Empty;
                
            string key = $"Module.{moduleName}";
            return translator.Get(key);
        }

        /// <summary>
        /// Both parts must be non-empty; if either is missing, the result is empty and Get is never
        /// called.
        /// </summary>
        public static string GetEventTranslation(this ITranslator translator, string moduleName, string eventName)
        {
            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(eventName))
                return string.Empty;
                
            string key = $"Event.{moduleName}.{eventName}";
            return translator.Get(key);
        }

        public static string GetCommandTranslation(this ITranslator translator, string moduleName, string commandName)
        {
            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(commandName))
                return string.Empty;
                
            string key = $"Command.{moduleName}.{commandName}";
            return translator.Get(key);
        }

        /// <summary>
        /// There is no guard here: an empty part still produces a key such as Variable.M. and goes
        /// through Get.
        /// </summary>
        public static string GetVariableTranslation(this ITranslator translator, string moduleName, string variableName)
        {
            string key = $"Variable.{moduleName}.{variableName}";
            return translator.Get(key);
        }

        /// <summary>
        /// Only the first character is upper-cased before lookup, and the rest keeps its case:
        /// speed becomes Parameter.Speed, x becomes Parameter.X, and rampUp becomes
        /// Parameter.RampUp.
        /// </summary>
        public static string GetParameterTranslation(this ITranslator translator, string parameterName)
        {
            if (string.IsNullOrEmpty(parameterName))
                return string.Empty;

            // A one-character name takes this separate path and yields the same key the general
            // path would build.
            if (parameterName.Length == 1)
                return translator.Get($"Parameter.{parameterName[0].ToString().ToUpper()}");
            
            string key = $"Parameter.{parameterName[0].ToString().ToUpper()}" + parameterName.Substring(1);
            return translator.Get(key);
        }
        
        public static string GetEventPseudoCode(this ITranslator translator, string moduleName, string eventName)
        {
            // The result is empty only when both names are empty; with just one present, the
            // branches below still run.
            if (string.IsNullOrEmpty(moduleName) && string.IsNullOrEmpty(eventName))
                return string.Empty;

            string pseudoCode;

            // The General module prints the event without a module prefix; in Chinese, the raw
            // event name comes first, as in E (translation). If the event name is empty,
            // GetEventTranslation returns empty, so the non-Chinese result is an empty string.
            if (moduleName == "General")
            {
                pseudoCode = translator.IsActiveLanguageChinese 
                    ? $"{eventName} ({GetEventTranslation(translator, moduleName, eventName)})"
                    : GetEventTranslation(translator, moduleName, eventName);
            }
            else if (string.IsNullOrEmpty(eventName))
            {
                // With no event name, only the module is shown, and the Chinese form is M
                // (translation of Module.M).
                pseudoCode = translator.IsActiveLanguageChinese
                    ? $"{moduleName} ({GetModuleTranslation(translator, moduleName)})"
                    : GetModuleTranslation(translator, moduleName);
            }
            else
            {
                // Writing T(k) for the text Get returns for key k, module M with event E gives
                // T(Module.M).T(Event.M.E) outside Chinese. In Chinese it gives M.E
                // (T(Module.M).T(Event.M.E)).
                pseudoCode = translator.IsActiveLanguageChinese
                    ? $"{moduleName}.{eventName} ({GetModuleTranslation(translator, moduleName)}.{GetEventTranslation(translator, moduleName, eventName)})"
                    : $"{GetModuleTranslation(translator, moduleName)}.{GetEventTranslation(translator, moduleName, eventName)}";
            }

            return pseudoCode;
        }
        
        public static string GetCommandPseudoCode(this ITranslator translator, 
                                                 string moduleName, 
                                                 string commandName, 
                                                 EParameterType parameterType, 
                                                 string parameterValue)
        {
            // Both module and command are required; if either is missing, the result is an empty
            // string.
            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(commandName))
                return string.Empty;

            string pseudoCode;
            
            // Each language has three shapes, chosen by the parameter. With no value, only
            // module.command is printed. For a user-input parameter type, the value is printed as
            // typed inside the brackets. Any other type looks the value up through
            // GetParameterTranslation. Example outside Chinese, module M, command C, value fast:
            // T(Module.M).T(Command.M.C)(T(Parameter.Fast)).
            if (translator.IsActiveLanguageChinese)
            {
                // The Chinese forms start with the raw M.C or M.C(value) and put the translated
                // form in parentheses after it.
                if (string.IsNullOrEmpty(parameterValue))
                    pseudoCode = $"{moduleName}.{commandName} ({GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)})";
                else if (parameterType.IsUserInputParameter())
                    pseudoCode = $"{moduleName}.{commandName}({parameterValue}) ({GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)}({parameterValue}))";
                else
                    pseudoCode =
                        $"{moduleName}.{commandName}({parameterValue}) ({GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)}({GetParameterTranslation(translator, parameterValue)}))";
            }
            else
            {
                if (string.IsNullOrEmpty(parameterValue))
                    pseudoCode = $"{GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)}";
                else if (parameterType.IsUserInputParameter())
                    pseudoCode = $"{GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)}({parameterValue})";
                else
                    pseudoCode = $"{GetModuleTranslation(translator, moduleName)}.{GetCommandTranslation(translator, moduleName, commandName)}({GetParameterTranslation(translator, parameterValue)})";
            }

            return pseudoCode;
        }

        /// <summary>
        /// No argument is checked. Each operand goes through TranslateOperand, so an operand
        /// without a module prints as its raw variable name. Example outside Chinese, with module S
        /// and variable D on the left, no module and 5 on the right, and operation &lt;:
        /// T(Module.S).T(Variable.S.D) &lt; 5.
        /// </summary>
        public static string GetConditionPseudoCode(this ITranslator translator, 
                                                   string firstModuleName, 
                                                   string secondModuleName, 
                                                   string firstVariableName, 
                                                   string secondVariableName,
                                                   string operation)
        {
            string pseudoCode;
            
            if (translator.IsActiveLanguageChinese)
            {
                // In Chinese the raw operands are written M.V, or just V when there is no module,
                // followed by the translated comparison in parentheses.
                string firstVarCode = string.IsNullOrEmpty(firstModuleName) 
                    ? firstVariableName 
                    : $"{firstModuleName}.{firstVariableName}";
                    
                string secondVarCode = string.IsNullOrEmpty(secondModuleName)
                    ? secondVariableName
                    : $"{secondModuleName}.{secondVariableName}";
                
                pseudoCode = $"{firstVarCode} {operation} {secondVarCode} ({TranslateOperand(translator, firstModuleName, firstVariableName)} {operation} {TranslateOperand(translator, secondModuleName, secondVariableName)})";
            }
            else
            {
                pseudoCode = $"{TranslateOperand(translator, firstModuleName, firstVariableName)} {operation} {TranslateOperand(translator, secondModuleName, secondVariableName)}";
            }
            
            return pseudoCode;
        }

        /// <summary>
        /// An operand with a module becomes T(Module.M).T(Variable.M.V); without one, the variable
        /// name is returned unchanged and no lookup is made.
        /// </summary>
        private static string TranslateOperand(ITranslator translator, string moduleName, string variableName)
        {
            if (string.IsNullOrEmpty(moduleName))
                return variableName;
                
            return $"{GetModuleTranslation(translator, moduleName)}.{GetVariableTranslation(translator, moduleName, variableName)}";
        }
    }
}
