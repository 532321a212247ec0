/*
 * Displays one save as a list row with an icon, name and date, and forwards its click and delete
 * buttons to the owning panel. Init refills a row for reuse, Unsubscribe drops its callbacks, and
 * Show and Hide toggle the row's game object.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LORNEREX.Runtime.Utils;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class SaveInfoView : MonoBehaviour
    {
        [Header("Common")]
        [SerializeField] private Button _clickButton;
        [SerializeField] private Button _deleteButton;
        
        [Header("Available Layout")]
        [SerializeField] private Image _robotIcon;
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _date;

        [Header("Not available Layout")]
        [SerializeField] private Image _robotIconNotAvailable;
        [SerializeField] private TMP_Text _nameNotAvailable;
        [SerializeField] private TMP_Text _dateNotAvailable;

        [Header("Layouts")]
        [SerializeField] private GameObject _availableLayout;
        [SerializeField] private GameObject _notAvailableLayout;

        /// <summary>
        /// Set by Init and read at click time, so a reused row reports the save it currently shows.
        /// </summary>
        public SaveInfo Info { get; private set; }

        /// <summary>Format of the save date shown in a row.</summary>
        private const string DateFormat = "dd.MM.yyyy HH:mm";

        /// <summary>
        /// Fills the row from a save and binds its buttons: a click reports the save, delete
        /// reports this row. A not available save shows its other layout and cannot be clicked.
        /// </summary>
        public void Init(SaveInfo info, Sprite icon, bool isAvailable, Action<SaveInfo> onClick, Action<SaveInfoView> onDelete)
        {
            Info = info;
            // Clearing old listeners first keeps a reused row from also calling the callbacks of
            // its previous use.
            Unsubscribe();

            _availableLayout.SetActive(isAvailable);
            _notAvailableLayout.SetActive(!isAvailable);

            // Only the active layout's widgets get the icon, name and date; the other layout keeps
            // whatever it showed before.
            var date = info.Date.ToString(DateFormat);
            (isAvailable ? _robotIcon : _robotIconNotAvailable).sprite = icon;
            (isAvailable ? _name : _nameNotAvailable).text = info.Name;
            (isAvailable ? _date : _dateNotAvailable).text = date;

            _clickButton.interactable = isAvailable;
            _clickButton.onClick.AddListener(() => onClick?.Invoke(Info));
            // Passing the row itself lets the panel later read its Info and hide it.
            _deleteButton.onClick.AddListener(() => onDelete?.Invoke(this));

            Show();
        }

        public void Unsubscribe()
        {
            _clickButton.onClick.RemoveAllListeners();
            _deleteButton.onClick.RemoveAllListeners();
        }

        public void Show()
        {
            // SetActive is called only when the state actually differs.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
