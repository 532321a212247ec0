using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.TranslatorService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Services
{
    /// <summary>
    /// Toast for an unlocked achievement: icon, name and description, with a mark for rare ones.
    /// UIFactory creates it per achievement and MainUI shows it for a few seconds.
    /// </summary>
    public sealed class AchievementNotification : UIElementBase
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _description;
        [SerializeField] private GameObject _rareMark;

        private ITranslator _translator;
        private AchievementStaticDataBase _data;

        [Inject]
        private void Construct(ITranslator translator)
        {
            _translator = translator;
        }

        /// <summary>
        /// Called by the factory right after creation, so the texts are in place when it is shown.
        /// </summary>
        public void SetAchievement(AchievementBase achievement)
        {
            _data = achievement.BaseData;
            Refresh();
        }

        protected override void Init() { }

        protected override void SubscribeUpdates() => _translator.LanguageChanged += Refresh;

        protected override void UnsubscribeUpdates() => _translator.LanguageChanged -= Refresh;

        private void Refresh()
        {
            _icon.sprite = _data.Icon;
            _name.text = _translator.GetAchievementName(_data.Id);
            _description.text = _translator.GetAchievementDescription(_data.Id);
            _rareMark.SetActive(_data.IsRare);
        }
    }
}
