/*
 * States of a top notification, from Inactive through background fade and scale, text appearing,
 * showing and slide-up.
 */
namespace LORNEREX.Runtime.UI.HUD
{
    public enum TopNotificationState
    {
        Inactive,
        Begin,
        BackgroundFadeIn,
        BackgroundScaleIn,
        TextAppear,
        Showing,
        SlideUp,
    }
}
