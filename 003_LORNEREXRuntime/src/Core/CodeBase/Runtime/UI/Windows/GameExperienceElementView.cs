/*
 * A row that shows a player-experience name and a count, with an empty panel as the alternative.
 * Display always switches to the default panel, ShowEmptyView switches to the empty one, and
 * ChangeView keeps exactly one of the two active.
 */
using TMPro;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class GameExperienceElementView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _parameterName;
        [SerializeField] private TMP_Text _experienceCountText;
        [SerializeField] private GameObject _defaultView;
        [SerializeField] private GameObject _emptyView;

        public void Display(string parameterName, string count)
        {
            _parameterName.text = parameterName;
            _experienceCountText.text = count;
            ChangeView(false);
        }

        public void ShowEmptyView() => 
            ChangeView(true);

        private void ChangeView(bool isEmpty)
        {
            _defaultView.SetActive(!isEmpty);
            _emptyView.SetActive(isEmpty);
        }
    }
}
