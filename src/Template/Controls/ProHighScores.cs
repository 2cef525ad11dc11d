using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.Input;
using Quasar.GameUtils.Scores;
using AvatarPanic.Scores;

namespace AvatarPanic.Template.Controls
{
    /// <summary>
    /// High-score table: one page of the score organizer's entries for the mode and player-count
    /// filters. LT switches the location, RT the period, left/right turn the pages, Y jumps to the
    /// page holding the player's best score and B cancels.
    /// </summary>
    class ProHighScores : Control
    {
        public enum ScoreLocations
        {
            Local,
            Global,
            Friends
        }

        /// <summary>
        /// Rows shown on one page.
        /// </summary>
        const int PageSize = 15;

        List<GameHighscore> scores = new List<GameHighscore>();
        List<GameHighscore> page = new List<GameHighscore>();

        public event Action<ProHighScores, PlayerIndex> OnCancel;

        public ScoreLocations ScoreLocation { get; private set; }

        public ScorePeriod ScorePeriod { get; private set; }

        /// <summary>
        /// Zero-based rank of the first row of the shown page.
        /// </summary>
        public int BaseIndex { get; private set; }

        public override string ControlType
        {
            get { return "HighScores"; }
        }

        public ProHighScores(Layout layout)
            : base(layout)
        {
            Refresh(PlayerIndex.One);
        }

        /// <summary>
        /// The entries of the shown page, best first.
        /// </summary>
        public List<GameHighscore> GetEntries()
        {
            return page;
        }

        public override void Update()
        {
            PlayerIndex who;
            if (InputManager.MenuPressed(PadButtons.B | PadButtons.Back, out who))
            {
                if (OnCancel != null)
                {
                    OnCancel(this, who);
                }
                return;
            }

            if (InputManager.MenuPressed(PadButtons.LT, out who))
            {
                ScoreLocation = (ScoreLocations)(((int)ScoreLocation + 1) % 3);
                BaseIndex = 0;
            }
            else if (InputManager.MenuPressed(PadButtons.RT, out who))
            {
                ScorePeriod = (ScorePeriod)(((int)ScorePeriod + 1) % 4);
                BaseIndex = 0;
            }
            else if (InputManager.MenuPressed(PadButtons.Right, out who))
            {
                if (BaseIndex + PageSize < scores.Count)
                {
                    BaseIndex += PageSize;
                }
            }
            else if (InputManager.MenuPressed(PadButtons.Left, out who))
            {
                BaseIndex = Math.Max(0, BaseIndex - PageSize);
            }

            Refresh(who);

            if (InputManager.MenuPressed(PadButtons.Y, out who))
            {
                string name = Quasar.GameUtils.Player.Player.GetPlayerName(who);
                int best = scores.FindIndex(h => h.CompareGamer(name));
                if (best >= 0)
                {
                    BaseIndex = best / PageSize * PageSize;
                    Refresh(who);
                }
            }
        }

        /// <summary>
        /// Reads the entries of the chosen location and period and cuts out the shown page.
        /// </summary>
        void Refresh(PlayerIndex who)
        {
            SearchMode mode = ScoreLocation == ScoreLocations.Local ? SearchMode.Local : ScoreLocation == ScoreLocations.Global ? SearchMode.Global : SearchMode.Friends;
            GameP2PScoreManager.Instance.ScoreOrganizer.QueryHighscores(scores, mode, who, ScorePeriod);
            page.Clear();
            for (int i = BaseIndex; i < Math.Min(BaseIndex + PageSize, scores.Count); i++)
            {
                page.Add(scores[i]);
            }
        }
    }
}
