/*
 * Bear genders, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public enum BearGender
    {
        None,
        Male,
        Female
    }
}
