/*
 * Serializable entry pairing a bear gender and skin with the BearView that shows it.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.Data.Bears
{
    [Serializable]
    public class BearConfig
    {
        public BearGender Gender;
        public BearSkinID Skin;
        public BearView Bear;
    }
}
