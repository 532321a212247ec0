/*
 * One serializable news entry. The field: target lets Unity serialize each auto-property's backing
 * field, while other code can only read the values.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Menu.News
{
    [Serializable]
    public sealed class NewsModel
    {
        [field: SerializeField] public string Title { get; private set; }
        [field: SerializeField] public Sprite Icon { get; private set; }
        [field: SerializeField, TextArea] public string Description { get; private set; }
        [field: SerializeField] public string Url { get; private set; }
    }
}
