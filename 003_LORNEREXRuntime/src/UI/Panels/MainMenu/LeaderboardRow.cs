/*
 * One row of a leaderboard list. It is filled either with a player's place, id and score, or as an
 * empty placeholder that keeps only the place number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Panels.MainMenu
{
    public class LeaderboardRow : MonoBehaviour
    {
        [SerializeField]
        private Image _back;
        [SerializeField]
        private GameObject _cupIcon;
        [SerializeField] 
        private TMP_Text _place;
        [SerializeField]
        private TMP_Text _id;
        [SerializeField]
        private TMP_Text _score;
        [Header("Settings")]
        [SerializeField] 
        private Sprite _commonBack;
        [SerializeField]
        private Sprite _userBack;

        public void Init(int place, string id, int score, bool isLocalPlayer)
        {
            _place.text = place.ToString();
            _id.text = id;
            _score.text = score.ToString();

            // The local player's row gets a distinct background sprite; every other row uses the
            // common one.
            _back.sprite = isLocalPlayer ? _userBack : _commonBack;
            _cupIcon.SetActive(true);
        }

        /// <summary>
        /// For places with no entry: clears id and score, uses the common background and hides the
        /// cup icon, which Init always shows.
        /// </summary>
        public void InitEmpty(int place)
        {
            _place.text = place.ToString();
            _id.text = string.Empty;
            _score.text = string.Empty;

            _back.sprite = _commonBack;
            _cupIcon.SetActive(false);
        }
    }
}
