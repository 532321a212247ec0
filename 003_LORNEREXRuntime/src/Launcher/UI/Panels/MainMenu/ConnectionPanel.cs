/*
 * Panel opened with an OpenModel whose optional callback runs on hiding. Hide calls the base Hide
 * first, then invokes BeforeCloseAction when both the open data and the callback are set.
 */
using System;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Launcher.UI.Panels.MainMenu
{
    public sealed class ConnectionPanel : Panel<ConnectionPanel.OpenModel>
    {
        public sealed class OpenModel
        {
            /// <summary>
            /// Invoked from Hide after base.Hide has returned.
            /// </summary>
            public Action BeforeCloseAction;
        }

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _acceptButton;

        [Inject]
        private readonly ApplicationInitializationState _applicationInitialization;

        [Inject]
        private readonly IPanelsService _panelsService;

        public override void Hide()
        {
            base.Hide();

            OpenData?.BeforeCloseAction?.Invoke();
        }
    }
}
