/*
 * Yes/No confirmation pop-up. Open shows the title in bold or regular weight, and each button
 * plays a click sound, runs its callback if one is set, and closes the pop-up. The close button
 * closes it without calling either callback.
 */
using System;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Panels
{
	public sealed class PanelYesNoPopUp : Panel<PanelYesNoPopUp.OpenModel>
	{
		[SerializeField] private RectTransform _rect;
		[SerializeField] private TMP_Text _title;
		[SerializeField] private Button _yesButton;
		[SerializeField] private Button _noButton;
		[SerializeField] private Button _closeButton;

		#region Unity Methods

		private void Update()
		{
		}

		#endregion

		public sealed class OpenModel
		{
			public string Title;
			public bool IsBold = true;
			public Action OnYesClick;
			public Action OnNoClick;
		}

		public override void Subscribe()
		{
			_yesButton.onClick.AddListener(OnYesClick);
			_noButton.onClick.AddListener(OnNoClick);
			_closeButton.onClick.AddListener(OnCloseClick);
		}

		public override void Unsubscribe()
		{
			_yesButton.onClick.RemoveListener(OnYesClick);
			_noButton.onClick.RemoveListener(OnNoClick);
			_closeButton.onClick.RemoveListener(OnCloseClick);
		}

		public override void Open()
		{
			// OpenData is read here without a null check, so the opener must always pass a model.
			_title.text = OpenData.Title;
			_title.fontWeight = OpenData.IsBold ? FontWeight.Bold : FontWeight.Regular;
			
			base.Open();
			
			// Rebuilt after base.Open so the layout fits the new title.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
		}

		private void OnNoClick()
		{
			OpenData?.OnNoClick?.Invoke();
			SoundService.PlayShotSound(SoundsID.UIButtonClick);
			Close();
		}

		/// <summary>
		/// Yes plays its sound before its callback and No plays it after; both close afterwards.
		/// </summary>
		private void OnYesClick()
		{
			SoundService.PlayShotSound(SoundsID.UIButtonClick);
			OpenData?.OnYesClick?.Invoke();
			Close();
		}

		private void OnCloseClick()
		{
			SoundService.PlayShotSound(SoundsID.UIButtonClose);
			Close();
		}
	}
}
