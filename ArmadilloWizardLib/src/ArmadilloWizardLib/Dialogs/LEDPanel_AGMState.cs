/*
 * Shows a device state as a row of five indicator lights and a text label, lighting or blinking
 * the light that matches the state. Setting State or PassCount calls _ChangeStateUI, which stops
 * the timer, turns every light off, then builds a frame list, picks one light and restarts the
 * timer as the state needs. Each timer tick shows the next frame on that light, wrapping to the
 * first. The state, frame list, chosen light and frame index are shared between those two methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ArmadilloWizardLib.Properties;
using Infragistics.Win.UltraWinEditors;


namespace ArmadilloWizardLib.Dialogs
{
	public partial class LEDPanel_AGMState : UserControl
	{
		#region Properties
		public AGMState State
		{
			get { return _state; }
			// Goes through _ChangeStateUI, so assigning the current state again does nothing.
			set { _ChangeStateUI(value); }
		}
		private AGMState _state;

		public int PassCount
		{
			get { return _passCount; }
			set
			{
				if (value == _passCount)
					return;
				_passCount = value;
				// Forces a rebuild even though the state is unchanged, because the Monitoring
				// frame list depends on the pass count.
				_ChangeStateUI(_state, true);
			}
		}
		private int _passCount;
		#endregion
		#region Fields
		private List<Image> _animationImages = new List<Image>();
		private UltraPictureBox _animatedLight;
		int _animationIdx;
		#endregion

		public enum AGMState
		{
			Unknown,
			Syncing,
			Ready,
			Levelling,
			Monitoring,
			Triggering,
			Charging,
		}

		public LEDPanel_AGMState()
		{
			InitializeComponent();
			State = AGMState.Unknown;

			toolTip_LEDPanel.SetToolTip(State_Syncing, AGMState.Syncing.ToString());
			toolTip_LEDPanel.SetToolTip(State_Ready, AGMState.Ready.ToString());
			toolTip_LEDPanel.SetToolTip(State_Levelling, AGMState.Levelling.ToString());
			toolTip_LEDPanel.SetToolTip(State_Monitoring, AGMState.Monitoring.ToString());
			toolTip_LEDPanel.SetToolTip(State_Triggering, AGMState.Triggering.ToString());
		}

		#region Helpers
		///<summary>
		///Only change image appearance image if the source and destination are different instances
		///Avoids excessive Invalidation cycles that would occur with simple Image property assignment
		///</summary>
		private void _ChangeImage(UltraPictureBox picBox, Image newImage)
		{
			if (picBox.Appearance.Image != newImage)
			{
				picBox.DefaultImage = newImage;
				picBox.Refresh();
			}
		}
		private void _ChangeStateUI(AGMState newState)
		{
			_ChangeStateUI(newState, false);
		}
		private void _ChangeStateUI(AGMState newState, bool force)
		{
			// Unless forced, a repeated state keeps the running animation and its frame index as
			// they are.
			if (newState == _state && !force)
				return;
			_state = newState;
			// Clears everything left by the previous state before the switch sets up the new one.
			animationTimer.Enabled = false;
			animationTimer.Interval = 300;
			_animationIdx = 0;
			_animatedLight = null;
			_animationImages.Clear();
			_ChangeImage(State_Syncing, Resources.bullet_ball_edge);
			_ChangeImage(State_Ready, Resources.bullet_ball_edge);
			_ChangeImage(State_Levelling, Resources.bullet_ball_edge);
			_ChangeImage(State_Monitoring, Resources.bullet_ball_edge);
			_ChangeImage(State_Triggering, Resources.bullet_ball_edge);
			// Charging borrows the Syncing light's tooltip; every other state gives it back.
			toolTip_LEDPanel.SetToolTip(State_Syncing, AGMState.Syncing.ToString());

			switch (_state)
			{
				case AGMState.Syncing:
					toolTip_LEDPanel.SetToolTip(State_Syncing, AGMState.Syncing.ToString());
					_animationImages.Add(Resources.bullet_ball_glass_pink);
					_animationImages.Add(Resources.bullet_ball_edge);
					_animatedLight = State_Syncing;
					animationTimer.Enabled = true;
					break;
				// Ready lights steadily: no frames are added and the timer stays off, so ticks
				// would return at once.
				case AGMState.Ready:
					_ChangeImage(State_Ready, Resources.bullet_ball_glass_pink);
					_animatedLight = State_Ready;
					break;
				case AGMState.Levelling:
					_animationImages.Add(Resources.bullet_ball_glass_pink);
					_animationImages.Add(Resources.bullet_ball_glass_green);
					_animatedLight = State_Levelling;
					animationTimer.Enabled = true;
					break;
				case AGMState.Monitoring:
					// Example: a pass count of 2 gives green, green, off, green, green, then
					// twelve off frames, 17 frames in all, one full cycle every 5.1 s at 300 ms. A
					// count of 0 or less gives one green frame and twelve off frames.
					if (_passCount > 0)
						for (int idx = 0; idx < _passCount; idx++)
						{
							if (idx > 0) //add an extra off/empty image between each 2 on images
								_animationImages.Add(Resources.bullet_ball_edge);
							_animationImages.Add(Resources.bullet_ball_glass_green);
							_animationImages.Add(Resources.bullet_ball_glass_green);
						}
					else
						_animationImages.Add(Resources.bullet_ball_glass_green);
					for (int idx = 0; idx < 12; idx++) //add twelve off-images to give the final few passes time to actually show on screen
						_animationImages.Add(Resources.bullet_ball_edge);
					_animatedLight = State_Monitoring;
					animationTimer.Enabled = true;
					break;
				case AGMState.Triggering:
					_animationImages.Add(Resources.bullet_ball_glass_green);
					_animationImages.Add(Resources.bullet_ball_edge);
					_animatedLight = State_Triggering;
					// Triggering blinks faster than the 300 ms set for the other states.
					animationTimer.Interval = 125;
					animationTimer.Enabled = true;
					break;
				// Charging blinks the Syncing light yellow, since there is no light of its own.
				case AGMState.Charging:
					toolTip_LEDPanel.SetToolTip(State_Syncing, AGMState.Charging.ToString());
					_animationImages.Add(Resources.bullet_ball_glass_yellow);
					_animationImages.Add(Resources.bullet_ball_edge);
					_animatedLight = State_Syncing;
					animationTimer.Enabled = true;
					break;
			}
			Label_State.Text = _state.ToString();
		}
		#endregion
		#region Events
		private void animationTimer_Tick(object sender, EventArgs e)
		{
			// Covers Ready and Unknown, which have no frames.
			if (_animationImages.Count == 0 || _animatedLight == null)
				return;
			// Wraps back to the first frame; with two frames the index runs 0, 1, then 2 resets to
			// 0, so the light alternates.
			if (_animationIdx > _animationImages.Count - 1 || _animationIdx < 0)
				_animationIdx = 0;
			_ChangeImage(_animatedLight, _animationImages[_animationIdx]);
			_animationIdx++;
		}
		#endregion
	}
}
