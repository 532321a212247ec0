/*
 * Drives one selectable bear entry in the main menu. Init saves the default text color and
 * background, sets the translated name, hooks up the toggle and localization events, and then
 * calls Select(false) to show the unselected look. Every toggle change, from the user or from
 * Select, goes to SelectInternal. SelectInternal swaps the text color, the background and the mini
 * icon for the bear's gender.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public class ButtonBearSelect : MonoBehaviour
    {
        public BearID Type;
        public Toggle Toggle;
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Image _icon;
        [SerializeField] private Localize _textLocalize;
        private Color _defaultTextColor;
        [SerializeField] private Color _selectedTextColor;
        private Sprite _defaultBackground;
        [SerializeField] private Sprite _selectedBackground;

        private ITranslator _translator;
        private IIconsProvider _iconsProvider;
        private IBearService _bearService;

        public void Init(ITranslator translator, IIconsProvider iconsProvider, IBearService bearService)
        {
            _translator = translator;
            _iconsProvider = iconsProvider;
            _bearService = bearService;
            // These defaults are read before Select runs, so they still hold the prefab's
            // unselected look.
            _defaultTextColor = _text.color;
            _defaultBackground = _background.sprite;
            _text.text = translator.GetBear(Type);
            Toggle.onValueChanged.AddListener(value => { SelectInternal(value); });
            // Whenever the localization component raises its event, the name is fetched again from
            // the translator.
            _textLocalize.LocalizeEvent.AddListener(UpdateBearText);
            Select(false);
        }

        public void Unsubscribe()
        {
            // This clears every runtime listener on these events, not only the ones Init added.
            Toggle.onValueChanged.RemoveAllListeners();
            _textLocalize.LocalizeEvent.RemoveAllListeners();
        }

        public void Select(bool value)
        {
            // A changed isOn raises onValueChanged, whose listener runs SelectInternal, so
            // returning avoids a second run. An unchanged value raises no event, so the look is
            // applied directly.
            if (Toggle.isOn != value)
            {
                Toggle.isOn = value;
                return;
            }
            SelectInternal(value);
        }

        private void SelectInternal(bool value)
        {
            if (value)
            {
                _text.color = _selectedTextColor;
                _background.sprite = _selectedBackground;
                _icon.sprite = _iconsProvider.GetMiniBear(Type, _bearService.GetGender(Type), true);
            }
            else
            {
                _text.color = _defaultTextColor;
                _background.sprite = _defaultBackground;
                _icon.sprite = _iconsProvider.GetMiniBear(Type, _bearService.GetGender(Type), false);
            }
        }
        
        private void UpdateBearText()
        {
            _text.text = _translator.GetBear(Type);
        }
    }
}
