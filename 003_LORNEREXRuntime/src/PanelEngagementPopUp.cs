/*
 * Pop-up that invites the user onward, with its texts and proceed behaviour chosen by whether the
 * user is authorized when it opens. Authorized users are sent to an external page and an analytics
 * event is sent; unauthorized users go through an authorization flow under a cancellable loading
 * panel. On both paths the caller's OnProceedClick runs first and BeforeCloseAction runs just
 * before the pop-up closes. The proceed listener is rebound on every Open, while Subscribe wires
 * only the close button.
 */
using System;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.UI.Panels.MainMenu;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime
{
	public sealed class PanelEngagementPopUp : Panel<PanelEngagementPopUp.OpenModel>
	{
		[SerializeField] private TMP_Text _titleText;
		[SerializeField] private TMP_Text _descriptionText;
		[SerializeField] private TMP_Text _proceedButtonText;
		[SerializeField] private Button _proceedButton;
		[SerializeField] private Button _closeButton;

		[Inject] private readonly IAnalyticsController _analyticsController;
		[Inject] private readonly ITalentAuthorizationController _talentAuthorizationController;

		/// <summary>
		/// Callbacks supplied by the opener; either one may be null.
		/// </summary>
		public sealed class OpenModel
		{
			public Action OnProceedClick;
			public Action BeforeCloseAction;
		}

		public override void Subscribe()
		{
			_closeButton.onClick.AddListener(Close);
		}

		public override void Unsubscribe()
		{
			_proceedButton.onClick.RemoveAllListeners();
			_closeButton.onClick.RemoveAllListeners();
		}

		public override void Open()
		{
			base.Open();
			bool isUserAuthorized = _talentAuthorizationController.IsAuthorized;
			if (!isUserAuthorized)
			{
				_titleText.text = Translator.Get("EngagementPopUp.Title");
				_descriptionText.text = Translator.Get("EngagementPopUp.Description");
				_proceedButtonText.text = Translator.Get("EngagementPopUp.Proceed");
			}
			else
			{
				_titleText.text = Translator.Get("EngagementPopUp.Title_Calendar");
				_descriptionText.text = Translator.Get("EngagementPopUp.Description_Calendar");
				_proceedButtonText.text = Translator.Get("EngagementPopUp.Proceed_Calendar");
			}

			// Removing old listeners first keeps exactly one proceed handler, even when the
			// authorization state differs between openings.
			_proceedButton.onClick.RemoveAllListeners();
			_proceedButton.onClick.AddListener(isUserAuthorized
				? OnProceedClickAuthorized
				: OnProceedClickUnauthorized);

			_analyticsController.SendCustomEvent(AnalyticEventType.OpenEngagementPopUp, addCommonParams: true);
			// Rebuilds the button layout so it fits the newly set label.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_proceedButton.transform as RectTransform);
		}

		private void OnProceedClickAuthorized()
		{
			OpenData?.OnProceedClick?.Invoke();
			SoundService.PlayShotSound(SoundsID.UIButtonClose);
			Application.OpenURL("https://learning-platform.example/platform/");

			var customAnalyticsParameters = new CustomAnalyticsParameters();
			customAnalyticsParameters.AddParameter("Source", "ApiaryDefence.EngagementPopup");
			_analyticsController.SendCustomEvent(AnalyticEventType.OpenTalentCalendar, customAnalyticsParameters,
				addCommonParams: true);

			OpenData?.BeforeCloseAction?.Invoke();
			Close();
		}

		/// <summary>
		/// Closes the pop-up after the authorization attempt finishes, whether it succeeded, failed
		/// or was cancelled.
		/// </summary>
		private async void OnProceedClickUnauthorized()
		{
			OpenData?.OnProceedClick?.Invoke();
			SoundService.PlayShotSound(SoundsID.UIButtonClose);

			await AuthorizeInTalentAsync();

			OpenData?.BeforeCloseAction?.Invoke();
			Close();
		}

		private async UniTask AuthorizeInTalentAsync()
		{
			// The loading panel's cancel action cancels this source, which stops the awaited
			// authorization through its token.
			var cts = new System.Threading.CancellationTokenSource();
			PanelsService.Show<LoadingPanel, LoadingPanel.OpenModel>(new LoadingPanel.OpenModel
			{
				MessageTerm = "LoadingPanel.TalentAuth",
				OnCancel = () => cts.Cancel(),
			});
			var token = cts.Token;
			SendTryAuthorizeInTalentEvent();
			ELoginResult result = await _talentAuthorizationController.AuthorizeAsync(token);
			// The loading panel is closed before the result is checked; any result other than
			// Success shows a try-again-later error and skips the success event.
			PanelsService.Close();

			if (result != ELoginResult.Success)
			{
				PanelsService.Show<ErrorPanel, string>(Translator.Get("ErrorPopUp.TryAgainLater"));
				return;
			}

			SendAuthorizeInTalentEvent();
		}

		private void SendAuthorizeInTalentEvent()
		{
			var customAnalyticsParameters = new CustomAnalyticsParameters();
			customAnalyticsParameters.AddParameter("Id", string.Empty);

			_analyticsController.SendCustomEvent(AnalyticEventType.AuthorizeInTalent, customAnalyticsParameters,
				addCommonParams: true);
		}

		private void SendTryAuthorizeInTalentEvent()
		{
			var customAnalyticsParameters = new CustomAnalyticsParameters();
			customAnalyticsParameters.AddParameter("Source", "Settings");

			_analyticsController.SendCustomEvent(AnalyticEventType.TryAuthorizeInTalent, customAnalyticsParameters,
				addCommonParams: true);
		}
	}
}
