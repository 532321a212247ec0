/*
 * Contract for listing, saving, loading, deleting and sharing scheme saves, plus marking a save
 * for override or selecting one for loading.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface ISchemeSavesController
    {
        IReadOnlyList<SaveInfo> GetAvailableSaves();
        SaveInfo SaveForOverride { get; }
        string Save(string name);
        string LoadSelectedSave();
        void DeleteSave(SaveInfo info);
        void Share(string name);
        void MarkSaveForOverride(SaveInfo info);
        void SelectSaveForLoad(SaveInfo info);
    }
}
