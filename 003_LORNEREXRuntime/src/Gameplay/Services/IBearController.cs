/*
 * Creates the current bear and exposes it together with its ID.
 */
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.Gameplay.Services
{
    public interface IBearController
    {
        Bear CurrentBear { get; }
        BearID CurrentBearId { get; }

        void CreateBear();
    }
}
