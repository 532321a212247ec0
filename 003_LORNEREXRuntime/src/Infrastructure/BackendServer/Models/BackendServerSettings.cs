/*
 * Defines a ScriptableObject asset, created from the Dev/Settings menu, that holds the backend URL
 * settings and a debug flag. Both are serialized auto-properties with private setters, so they are
 * set in the inspector and are read-only at runtime.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [CreateAssetMenu(menuName = "Dev/Settings/BackendServerSettings", fileName = "BackendServerSettings")]
    public sealed class BackendServerSettings : ScriptableObject
    {
        /// <summary>
        /// The nested URL settings are serialized inside this asset; the installer binds them
        /// separately for injection.
        /// </summary>
        [field: SerializeField] public BackendUrlSettings UrlSettings { get; private set; }

        /// <summary>
        /// Only the inspector attributes here come with the tooltip text; the code that reads this
        /// flag is elsewhere.
        /// </summary>
        [field: Space(20),
                Header("Debug settings"),
                Tooltip("Если включено, то при запуске игры будет автоматически производиться регистрация на бэке " +
                        "(как не девайсе). По умолчачнию отключена, чтобы в редакторе минимизировать время запуска и " +
                        "избежать нежелательных реквестов к сети. Регистрация на бэке произойдет, если в редакторе " +
                        "запросить подключение к таланту. Запросы к сети будут, если есть сохраненные ключи " +
                        "(бэк и талант).")]
        [field: SerializeField] public bool IsAutoRegistrationInEditorEnabled { get; private set; }
    }
}
