// Stand-in for I2 Localization (I2.Loc): the Localize component. Not the real library.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace I2.Loc
{
    /// <summary>
    /// Shows a term's translation: on enable and on each language change it looks the term up, writes the text into the
    /// first other component on its GameObject that has a public string "text" property (a label), then invokes
    /// LocalizeEvent. A term with no translation leaves the label as it is.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        [SerializeField] private string _term;

        public UnityEvent LocalizeEvent = new UnityEvent();

        private string _localizedLanguage;

        public string Term
        {
            get => _term;
            set
            {
                _term = value;
                OnLocalize(true);
            }
        }

        /// <summary>Stand-in: the text last written for the term (null if none was found).</summary>
        public string Translation { get; private set; }

        private void OnEnable()
        {
            LocalizationManager.Register(this);
            OnLocalize();
        }

        private void OnDisable() => LocalizationManager.Unregister(this);

        private void OnDestroy() => LocalizationManager.Unregister(this);

        /// <summary>Applies the current language; without force, does nothing if it is already applied.</summary>
        public void OnLocalize(bool Force = false)
        {
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && _localizedLanguage == language)
                return;
            _localizedLanguage = language;

            Translation = null;
            if (!string.IsNullOrEmpty(_term) && LocalizationManager.TryGetTranslation(_term, out string translation))
            {
                Translation = translation;
                SetLabelText(translation);
            }

            LocalizeEvent?.Invoke();
        }

        private void SetLabelText(string text)
        {
            foreach (Component component in GetComponents<Component>())
            {
                if (component == null || component == this)
                    continue;
                PropertyInfo property = component.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(component, text);
                    return;
                }
            }
        }
    }
}
