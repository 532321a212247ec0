/*
 * Compares player data using a PlayerBackendSaveData argument and returns nothing.
 */
namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public interface IDataComparer
    {
        void ComparePlayerData(PlayerBackendSaveData playerBackendSaveData);
    }
}
