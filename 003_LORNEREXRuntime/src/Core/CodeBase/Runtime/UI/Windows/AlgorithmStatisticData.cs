/*
 * Plain data for an algorithm statistic: a name, a unit id and name-value string pairs. A default
 * instance has a null Parameters array.
 */
namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public struct AlgorithmStatisticData
    {
        public string Name;
        public string UnitId;
        public ParameterData[] Parameters;
    }
    
    public struct ParameterData
    {
        public string Name;
        public string Value;
    }
}
