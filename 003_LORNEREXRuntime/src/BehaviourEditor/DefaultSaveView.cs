using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    /// <summary>
    /// One row of the default scheme list: either the built-in scheme (no Info) or a save. A click
    /// reports the row; the default mark shows which row is the unit type's default.
    /// </summary>
    public sealed class DefaultSaveView : MonoBehaviour
    {
        private const string DateFormat = "dd.MM.yyyy HH:mm";

        [SerializeField] private Button _clickButton;
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _date;
        [SerializeField] private GameObject _defaultMark;

        /// <summary>The save shown by the row; null for the built-in scheme.</summary>
        public SaveInfo Info { get; private set; }

        /// <summary>The built-in scheme's row: its texts stay as laid out.</summary>
        public void Init(Action<DefaultSaveView> onClick)
        {
            Info = null;
            Bind(false, onClick);
        }

        public void Init(SaveInfo info, bool isDefault, Action<DefaultSaveView> onClick)
        {
            Info = info;
            _name.text = info.Name;
            _date.text = info.Date.ToString(DateFormat);
            Bind(isDefault, onClick);
        }

        public void MakeDefault(bool isDefault)
        {
            _defaultMark.SetActive(isDefault);
        }

        public void Unsubscribe()
        {
            _clickButton.onClick.RemoveAllListeners();
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        private void Bind(bool isDefault, Action<DefaultSaveView> onClick)
        {
            Unsubscribe();
            _clickButton.onClick.AddListener(() => onClick?.Invoke(this));
            MakeDefault(isDefault);

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
