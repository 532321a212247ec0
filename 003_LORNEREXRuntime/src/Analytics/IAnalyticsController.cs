/*
 * Declares the analytics event types and the contract for sending them, once per call or once per
 * saved type.
 */
namespace LORNEREX.Runtime.Analytics
{
    public enum AnalyticEventType
    {
        /// <summary>
        /// None is the first member, so it has value 0 and is the default of the type. Values
        /// follow declaration order, so inserting a member shifts the values of all later ones.
        /// </summary>
        None,
        FirstEditorOpen,
        TryAuthorizeInTalent,
        AuthorizeInTalent,
        OpenEngagementPopUp,
        FirstGameOpen,
        NextGameOpen,
        OpenTalentCalendar,
        StartLevel,
        FinishLevel,
        OpenEditor,
        QuitEditor,
        GameExit,
        OpenBearSelectionWindow,
        BearSelection,
    }
    
    public interface IAnalyticsController
    {
        void TrySendUniqueCustomEvent(AnalyticEventType eventType);
        void SendCustomEvent(AnalyticEventType eventType, bool addCommonParams = true);
        void SendCustomEvent(AnalyticEventType eventType, CustomAnalyticsParameters parameters, bool addCommonParams = true);
    }
}
