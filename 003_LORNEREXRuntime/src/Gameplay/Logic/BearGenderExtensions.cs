/*
 * Maps a gender to its opposite; any value other than Male, including an unnamed one, yields Male.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public static class BearGenderExtensions
    {
        public static BearGender GetOther(this BearGender gender)
        {
            return gender switch
            {
                BearGender.Male => BearGender.Female,
                _ => BearGender.Male
            };
        }
    }
}
