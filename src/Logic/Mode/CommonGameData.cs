/*
 * Per-stage game data built on persistent data. Loading a stage hooks its score and extra-life
 * events and respawns every configured player. Score goes both to this stage's total and to the
 * persistent total, and extra lives go to persistent data.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using AvatarPanic.Logic.Stage;
using Quasar.Global;

namespace AvatarPanic.Logic.Mode
{
	internal abstract class CommonGameData : BaseGameData<Stage.Stage>
	{
		CommonPersistentGameData persistentData;

		protected long levelScore;

		public CommonPersistentGameData PersistentData { get { return persistentData; } }

		protected CommonGameData(CommonPersistentGameData persistentData)
			: base(persistentData, StageLoader.Instance)
		{
			this.persistentData = persistentData;
		}

		protected override Quasar.GameUtils.Logic.Mode.IStage DoLoadStage()
		{
			// Assumes the base loader returns this game's Stage type, because the event hooks
			// below need it.
			var stage = base.DoLoadStage() as Stage.Stage;
            stage.OnGotExtraLife   += new Action<Stage.Stage, Player>(stage_OnGotExtraLife);
            stage.OnGetScore       += new Action<Stage.Stage, Player, Vector2, int>(stage_OnGetScore);

            // Respawning runs after the handlers are attached.
            foreach (var playerIndex in persistentData.Setup.PlayerIndices)
                stage.RespawnPlayer(playerIndex);
			return stage;
		}

        void stage_OnGetScore(Stage.Stage stage, Player player, Vector2 position, int score)
		{
			// levelScore counts only this stage, while persistent data keeps the running total
			// across stages.
			levelScore += score;
			persistentData.AddScore(score);
		}

        void stage_OnGotExtraLife(Stage.Stage stage, Player player)
		{
			persistentData.IncLives();
		}

		public override void FinishStage()
		{
			// Lets the stage finish its own state before the base mode logic finishes the stage.
			base.Stage.FinishStage();
			base.FinishStage();
		}
	}
}
