/*
 * Base classes for UI panels. Panel shows and hides itself by toggling its Canvas and raises
 * Opened or Closed, and it gives subclasses injected translator, icon and sound services.
 * Panel<TOpenData> adds a typed Open that stores the data in OpenData before calling Open, so
 * overrides can read it.
 */
using System;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.Panels
{
    public abstract class Panel : PanelBase
    {
        public event Action Opened;
        public event Action Closed;
        
        [SerializeField] 
        protected Canvas Canvas;

        [Inject]
        protected ITranslator Translator;
        [Inject]
        protected IIconsProvider IconsProvider;
        [Inject]
        protected ISoundService SoundService;

        /// <summary>
        /// Empty defaults, so panels without buttons need no override.
        /// </summary>
        public override void Subscribe()
        {
        }
        
        public override void Unsubscribe()
        {
        }

        public override void Open()
        {
            Canvas.enabled = true;
            Opened?.Invoke();
        }

        public override void Hide()
        {
            // If the Canvas reference is null or destroyed, Hide returns without raising Closed.
            if (Canvas == null) return;
			
            Canvas.enabled = false;
            Closed?.Invoke();
        }
    }

    public abstract class Panel<TOpenData> : Panel, IOpener<TOpenData>
    {
        /// <summary>
        /// Holds the last data passed in; it is not cleared when the panel hides.
        /// </summary>
        protected TOpenData OpenData;
        
        public void Open(TOpenData openData)
        {
            OpenData = openData;
            Open();
        }
    }
}
