/*
 * Base for header and footer drawers. The open and close overrides turn every configured button on
 * or off after the inherited drawer logic runs. Update slides anchoredPosition toward
 * destAnchorPosition and, once it is close enough, tells Controller to recompute the content area.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using USnd;
using Jalvabex.Apps;
using Jalvabex.Core;
using Jalvabex.Controllers.ButtonSetting;

namespace Jalvabex.Controllers.Slidable
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class SlidableHeaderAndFooter : SlidableDrawer
	{
		[SerializeField, FormerlySerializedAs("buttons")]
		protected ButtonSettingBase[] buttonSettings = new ButtonSettingBase[] {};

		public float Height {
			get { return this.rectTransform.sizeDelta.y; }
		}
		/// <summary>
		/// Returns a copy of the array, so callers cannot replace entries, but the
		/// ButtonSettingBase objects in it are shared.
		/// </summary>
		public ButtonSettingBase[] ButtonSettings {
			get {
				int length = buttonSettings.Length;
				ButtonSettingBase[] ret = new ButtonSettingBase[length];
				Array.Copy(this.buttonSettings, ret, length);
				return ret;
			}
		}
		private void setButtonsEnable(bool enable)
		{
			// A null array is skipped. Each entry and its Button are expected to be non-null.
			if (this.buttonSettings == null)
			{
				return;
			}
			for (int i=0; i<this.buttonSettings.Length; i++)
			{
				this.buttonSettings[i].Button.enabled = enable;
			}
		}

		public override void Open()
		{
			base.Open();
			setButtonsEnable(true);
		}

		public override void OpenImmediately()
		{
			base.OpenImmediately();
			setButtonsEnable(true);
		}

		public override void Close()
		{
			base.Close();
			setButtonsEnable(false);
		}

		public override void CloseImmediately()
		{
			base.CloseImmediately();
			setButtonsEnable(false);
		}

		protected override void Update()
		{
			// Nothing moves in the resting states.
			if (this.state == StateType.Closed || this.state == StateType.Opened)
			{
				return;
			}

			// Squared distance compared with 4 means within 2 units, with no square root. For
			// example, an offset of (1.5, 1.5) gives 4.5, so damping goes on.
			if (Vector2.SqrMagnitude(this.rectTransform.anchoredPosition - this.destAnchorPosition) <= 4f /*2.0f*2.0f*/)
			{
				// This method does not change state, so while closing or opening it calls
				// SetContentArea on each frame that the position is within range.
				if (this.state == StateType.Closing)
				{
					Controller.SetContentArea(includeFooter: true, ignore: false);
				}
				else
				{
					Controller.SetContentArea(includeFooter: false, ignore: false);
				}
			}
			else
			{
				// Unscaled time keeps the slide moving while Time.timeScale is 0. The infinite max
				// speed leaves the motion to duration alone.
				this.rectTransform.anchoredPosition = Vector2.SmoothDamp(this.rectTransform.anchoredPosition, this.destAnchorPosition, ref this.velocity,
					this.duration, float.PositiveInfinity, Time.unscaledDeltaTime);
			}
		}
	}
}
