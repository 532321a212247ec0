/*
 * Implements IDataComparer, keeping the IDataService it is constructed with for comparing
 * PlayerBackendSaveData.
 */
using CR.DataService;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public class DataComparer: IDataComparer
    {
        private readonly IDataService _dataService;
        
        public DataComparer(IDataService dataService)
        {
            _dataService = dataService;
        }

        public void ComparePlayerData(PlayerBackendSaveData playerBackendSaveData)
        {
        }
    }
}
