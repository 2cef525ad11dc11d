/*
 * Builds the in-game HUD for a Stage and turns end-of-game confirmations into a single
 * OnFinishConfirm event. The constructor adds the countdown, the stopped-time counter, the score
 * notifier and a mode-specific HUD item. In Campaign it also prepares a level-passed item. The
 * game-over and level-passed items are created up front, but ShowResults or lpi_OnConfirm add them
 * to the scene only when they are needed. Their confirmations then reach subscribers either
 * unchanged or mapped to an action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar;
using Quasar.Input;
using Quasar.Global;
using Quasar.Scenes;
using Quasar.Elements;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;

using AvatarPanic.Items.Game.HUD;

using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Logic.Mode.Campaign;

using AvatarPanic.Items.Game.HUD.Campaign;
using AvatarPanic.Items.Game.HUD.Panic;
using AvatarPanic.Logic.Stage;
using Quasar.GameUtils.XBLIG;
using AvatarPanic.Scores;

namespace AvatarPanic.Scenes
{
	sealed class HUDScene : Scene2D
	{
		public enum EFinishAction
		{
			Retry,
			NextLevel,
			Exit
		}

		public const uint GameEndLingerTime = 4000;

		public delegate void FinishConfirmation(EFinishAction action);
		public event FinishConfirmation OnFinishConfirm;

		Stage stage;
		ScoreNotifyItem scoreNotify;

		LevelPassedItem levelPassed;
		GameOverItem gameOver;

		public HUDScene(Stage stage)
		{
			this.stage = stage;

			this.Add(new CountdownItem(stage));
			this.Add(new StoppedTimeCounter(stage));

			this.scoreNotify = new ScoreNotifyItem(stage);
			// The notifier gets the HUD camera here, while the stage camera is supplied later
			// through StageCamera.
			this.scoreNotify.HUDCamera = this.Camera;
			this.Add(this.scoreNotify);

			switch ((GameMode)GameManager.GameMode)
			{
				case GameMode.Panic:
					this.Add(new PanicHUDItem());
					break;
				case GameMode.Campaign:
					this.Add(new CampaignHUDItem());

					// levelPassed exists only in Campaign and stays null in Panic mode.
					levelPassed = new LevelPassedItem();
					levelPassed.OnConfirm += this.lpi_OnConfirm;
					break;
			}

			gameOver = new GameOverItem();
			// Game-over confirmations are forwarded with whatever action the item reports.
			gameOver.OnConfirm += OnConfirm;
		}

		protected void InvokeFinishConfirm(EFinishAction action)
		{
			// With no subscriber, raising the event does nothing.
			if (OnFinishConfirm != null)
			{
				OnFinishConfirm(action);
			}
		}

		void OnConfirm(EFinishAction action)
		{
			this.InvokeFinishConfirm(action);
		}

		public void ShowResults()
		{
			switch ((GameMode)GameManager.GameMode)
			{
				case GameMode.Panic:
					gameOver.Show();
					this.Add(gameOver);
					break;

				case GameMode.Campaign:
					// The `as` cast yields null unless the current game is a CampaignGameData, so
					// Campaign mode expects that type.
					var campaignGame = GameManager.CurrentGame as CampaignGameData;

					// A won level shows the level-passed item, and a lost one shows game over.
					if (campaignGame.WonLevel)
					{
						levelPassed.Show();
						this.Add(levelPassed);
					}
					else
					{
						gameOver.Show();
						this.Add(gameOver);
					}
					break;
			}
		}

		void goi_OnConfirm(EFinishAction action)
		{
			this.InvokeFinishConfirm(action);
		}

		void lpi_OnConfirm()
		{
			// After a passed level, the campaign continues to the next level unless the persistent
			// data marks the campaign as over. In that case the game-over item is shown, and its
			// own confirmation decides the action.
			var data = GameManager.PersistentData as CampaignPersistentGameData;

			if (!data.GameOver)
			{
				this.InvokeFinishConfirm(EFinishAction.NextLevel);
			}
			else
			{
				gameOver.Show();
				this.Add(gameOver);
			}
		}

		public Camera StageCamera
		{
			set
			{
				// The setter only forwards the camera to the score notifier.
				this.scoreNotify.StageCamera = value;
			}
		}
	}
}
