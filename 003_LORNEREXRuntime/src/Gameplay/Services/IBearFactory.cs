/*
 * Builds a Bear from an ID and a gender, and exposes the bear registry.
 */
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.Gameplay.Services
{
    public interface IBearFactory: IFactory<BearRegistry>
    {
        Bear Create(BearID id, BearGender gender); 
    }
}
