/*
 * One row of the wave info tip: it shows a ready-made name and count string and an icon, and
 * Display overwrites all three each time the row is reused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class EnemyWaveElementInfo : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _textEnemyName;

        [SerializeField]
        private TMP_Text _textEnemyCount;

        [SerializeField]
        private Image _enemyIcon;

        public void Display(string name, string count, Sprite icon)
        {
            _textEnemyName.text = name;
            _textEnemyCount.text = count;
            _enemyIcon.sprite = icon;
        }
    }
}
