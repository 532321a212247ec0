using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Meta;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Builds the player's profile bear, with its chosen gender, for the level.
    /// </summary>
    public class BearController : IBearController
    {
        private readonly IBearFactory _bearFactory;
        private readonly IBearService _bearService;

        public Bear CurrentBear { get; private set; }

        /// <summary>
        /// None until CreateBear has run.
        /// </summary>
        public BearID CurrentBearId { get; private set; }

        public BearController(IBearFactory bearFactory, IBearService bearService)
        {
            _bearFactory = bearFactory;
            _bearService = bearService;
        }

        public void CreateBear()
        {
            CurrentBearId = _bearService.ProfileBear;
            CurrentBear = _bearFactory.Create(CurrentBearId, _bearService.GetGender(CurrentBearId));
        }
    }
}
