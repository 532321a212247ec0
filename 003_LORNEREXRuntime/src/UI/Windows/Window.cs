/*
 * Base window in which the canvas's enabled flag is the visibility. Open raises Opened, Hide
 * raises Closed, and Subscribe and Unsubscribe are empty hooks. The generic subclass stores its
 * open data before calling Open, so an overridden Open can read that data.
 */
using System;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.Windows
{
    public abstract class Window : WindowBase
    {
        [SerializeField] protected Canvas Canvas;

        [Inject] protected ITranslator Translator;
        [Inject] protected IIconsProvider IconsProvider;
        [Inject] protected ISoundService SoundService;
        
        public event Action Opened;
        public event Action Closed;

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
            // Returns early, without a Closed event, when the canvas is missing or destroyed.
            if (Canvas == null) return;
            
            Canvas.enabled = false;
            Closed?.Invoke();
        }
    }

    public abstract class Window<TOpenData> : Window, IOpener<TOpenData>
    {
        protected TOpenData OpenData;
        
        public void Open(TOpenData openData)
        {
            OpenData = openData;
            Open();
        }
    }
}
