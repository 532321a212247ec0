/*
 * Builds backend endpoint URLs from inspector-set base addresses and relative paths. Three
 * families have separate test and release bases: the identity server, awards and activities.
 * Debug.isDebugBuild picks between them, so the editor and development builds use test servers,
 * and release builds use release servers. News has a single base with no test/release switch. Each
 * public URL is recomputed on every read by concatenating a base with a path. Paths with a {{...}}
 * placeholder get their id through string.Replace.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    using Debug = UnityEngine.Debug;

    [System.Serializable]
    public sealed class BackendUrlSettings
    {
        [field: Header("Velrevan IDP")]
        [field: SerializeField] public string TestServerUrl { get; private set; }
        [field: SerializeField] public string ReleaseServerUrl { get; private set; }

        [field: Header("News")]
        [field: SerializeField] public string NewsServerUrl { get; private set; }

        [field: Header("Awards")]
        [field: SerializeField] public string AwardsTestServerUrl { get; private set; }
        [field: SerializeField] public string AwardsReleaseServerUrl { get; private set; }

        [field: Header("Activities")]
        [field: SerializeField] public string ActivitiesTestServerUrl { get; private set; }
        [field: SerializeField] public string ActivitiesReleaseServerUrl { get; private set; }

        #region IDP

        [Header("IDP endpoints")] 
        [SerializeField] private string _registerPath = "/auth/register/";
        [SerializeField] private string _issueTokenPath = "/issue-token/";
        [SerializeField] private string _migratePath = "/players/migrate/";
        [SerializeField] private string _requestTalentLoginPath = "/auth/connect-talent/";
        [SerializeField] private string _requestTalentDisconnect = "/talent-oauth/disconnect";
        /// <summary>
        /// The {{player_id}} placeholder is replaced in GetPlayerDataUrl. If an inspector value
        /// lacks it, the id is silently left out.
        /// </summary>
        [SerializeField] private string _getPlayerDataPath = "/player/{{player_id}}";
        [SerializeField] private string _user = "/users/me/";
        [SerializeField] private string _getGamesList = "/applications";
        
        public string ServerUrl
        {
            get
            {
                // Debug.isDebugBuild is true in the editor and in development builds, so only
                // non-development player builds reach the release URL.
                if (!Debug.isDebugBuild) return ReleaseServerUrl;

                return TestServerUrl;
            }
        }
        
        public string RegisterUrl => ServerUrl + _registerPath;
        public string IssueTokenUrl => ServerUrl + _issueTokenPath;
        public string MigrateUrl => ServerUrl + _migratePath;
        /// <summary>
        /// The redirect value is appended as stored after "?redirect_uri=", so whatever is set in
        /// the inspector goes into the query string verbatim.
        /// </summary>
        public string RequestTalentLoginUrl => ServerUrl + _requestTalentLoginPath + "?redirect_uri=" + _desktopRequestTalentLoginRedirectPath;
        public string RequestTalentDisconnect => ServerUrl + _requestTalentDisconnect;
        /// <summary>
        /// For example, playerId "42" turns "/player/{{player_id}}" into "/player/42" after
        /// ServerUrl.
        /// </summary>
        public string GetPlayerDataUrl(string playerId) => ServerUrl + _getPlayerDataPath.Replace("{{player_id}}", playerId);
        /// <summary>
        /// This uses NewsServerUrl directly, so news ignores the debug/release switch that the
        /// other families follow.
        /// </summary>
        public string GetNewsList => NewsServerUrl + _getNewsList;
        public string User => ServerUrl + _user;
        public string GetGamesList => ServerUrl + _getGamesList;

        #endregion

        #region News

        [Header("News endpoints")]
        [SerializeField] private string _getNewsList = "/api/banners/?available_news=true&content_format=json&ordering=-created_at";

        #endregion

        #region Awards

        [Header("Awards endpoints")]
        [SerializeField] private string _getAwardsList = "/awards";
        [SerializeField] private string _getTraditionsList = "/traditions";
        [SerializeField] private string _getTraditionToolsList = "/traditions/{{tradition_id}}/instruments";
        [SerializeField] private string _getUserAwards = "/user-awards";
        [SerializeField] private string _getUserProgress = "/user-progress";

        public string AwardsServerUrl
        {
            get
            {
                if (!Debug.isDebugBuild) return AwardsReleaseServerUrl;

                return AwardsTestServerUrl;
            }
        }

        public string GetUserAwards => AwardsServerUrl + _getUserAwards;
        public string GetTraditionsList => AwardsServerUrl + _getTraditionsList;
        public string GetUserProgress => AwardsServerUrl + _getUserProgress;
        public string GetAwardsList => AwardsServerUrl + _getAwardsList;
        public string GetTraditionToolsList(int traditionId)
        {
            // For example, traditionId 7 yields AwardsServerUrl followed by
            // "/traditions/7/instruments".
            return AwardsServerUrl + _getTraditionToolsList.Replace("{{tradition_id}}", traditionId.ToString());
        }

        #endregion

        #region Activites

        [Header("Activities")]
        [SerializeField] private string _postPlayerActivity = "/activities";
        [SerializeField] private string _uploadArtefact = "/artefacts";
        [SerializeField] private string _confirmArtefactUpload = "/artefacts/{{artefact_id}}/set-uploaded";

        public string ActivitiesServerUrl
        {
            get
            {
                if (!Debug.isDebugBuild) return ActivitiesReleaseServerUrl;

                return ActivitiesTestServerUrl;
            }
        }

        public string PostPlayerActivity => ActivitiesServerUrl + _postPlayerActivity;
        public string UploadArtefact => ActivitiesServerUrl + _uploadArtefact;

        public string ConfirmArtefactUpload(string artefactId)
        {
            // The artefact id replaces {{artefact_id}} exactly as given, and no escaping is
            // applied.
            return ActivitiesServerUrl + _confirmArtefactUpload.Replace("{{artefact_id}}", artefactId);
        }

        #endregion

        [Header("Other links")]
        [SerializeField] private string _sendFeedbackUrl = "https://accounts.example/registration?event=6115&player_id=";
        [SerializeField] private string _desktopRequestTalentLoginRedirectPath = "https://accounts.example/deeplink_redirect_complete";

        /// <summary>
        /// The player id is appended directly to the end of the stored feedback URL. That URL is
        /// expected to end with the parameter that receives it.
        /// </summary>
        public string GetUrlForFeedbackSend(string playerId) => _sendFeedbackUrl + playerId;
    }
}
