using UnityEngine;

namespace CR.DataService
{
    /// <summary>
    /// Key material of the AES encryption of saves and stored activities.
    /// </summary>
    [CreateAssetMenu(fileName = "EncryptionSettings", menuName = "Settings/EncryptionSettings")]
    public class EncryptionSettings : ScriptableObject
    {
        [SerializeField]
        private string _key;
        [SerializeField]
        private string _salt;

        public string Key => _key;
        public string Salt => _salt;
    }
}
