/*
 * Builds a Stage from parameters stored on a single shared StageLoader. Callers set
 * StageParameters first; LoadStage then adds each listed player, copies the pause flag and loads
 * the level definition.
 */
using Quasar.GameUtils.Logic.Mode;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace AvatarPanic.Logic.Stage
{
    class StageParameters
    {
        private List<PlayerIndex> playerIndices = new List<PlayerIndex>();

        public List<PlayerIndex> PlayerIndices
        {
            get { return playerIndices; }
        }
        
        private LevelDefinition level;

        public LevelDefinition Level
        {
            get { return level; }
            set { level = value; }
        }

        private bool leftMostChildCausesPause;

        public bool LeftMostChildCausesPause
        {
            get { return leftMostChildCausesPause; }
            set { leftMostChildCausesPause = value; }
        }
    }

    class StageLoader : IStageLoader
    {
        static StageLoader instance;
        StageParameters stageParameters;
        public static StageLoader Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// The static constructor creates the one instance that Instance returns.
        /// </summary>
        static StageLoader()
        {
            instance = new StageLoader();
        }

        public StageParameters StageParameters
        {
            get
            {
                return stageParameters;
            }
            set
            {
                this.stageParameters = value;
            }
        }

        /// <summary>
        /// StageParameters must be set before this call. Players are added before LoadLevel runs,
        /// and each call creates a new Stage from the same parameters until they are replaced.
        /// </summary>
        public IStage LoadStage()
        {
            Stage stage = new Stage();
            foreach (PlayerIndex pi in this.stageParameters.PlayerIndices)
            {
                stage.AddPlayer(pi);
            }
            stage.LeftMostChildCausesPause = this.stageParameters.LeftMostChildCausesPause;
            stage.LoadLevel(this.stageParameters.Level);
            return stage;
        }
    }
}
