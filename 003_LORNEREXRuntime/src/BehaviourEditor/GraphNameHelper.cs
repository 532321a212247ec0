/*
 * Extension on ITranslator that gives a graph a name. An empty save name is replaced with a
 * translated default: the typed default, with {UNITY_TYPE} filled in with the translated unit
 * name, or the non-typed default when no unit type is given.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.TranslatorService;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class GraphNameHelper
    {
        public static string ValidateGraphName(this ITranslator translator, string saveName, 
            PlayerUnitType type = PlayerUnitType.None)
        {
            if (saveName.IsNullOrEmpty())
            {
                if (type != PlayerUnitType.None)
                {
                    string unitName = translator.GetUnitName(type);
                    saveName = translator.Get("BehaviourEditor.DefaultBehaviourName")
                        .Replace("{UNITY_TYPE}", unitName);
                }
                else
                {
                    saveName = translator.Get("BehaviourEditor.DefaultNonTypeName");
                }
            }
            
            // Trimming applies to both supplied names and generated defaults.
            saveName = saveName.Trim();
            return saveName;
        }
    }
}
