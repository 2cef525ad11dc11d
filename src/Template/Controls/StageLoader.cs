using System;
using Quasar.GUI;
using Quasar.Input;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Logic.Mode;
using AvatarPanic.Sections;

namespace AvatarPanic.Template.Controls
{
    /// <summary>
    /// Loading control: starts the next round of the current game, loads its stage and builds the
    /// section that plays it. The section is handed on through OnInteraction, at once or, when
    /// NeedsUserConfirm is set, after a player presses interact.
    /// </summary>
    class StageLoader : Control
    {
        bool waitingForConfirm;

        public event Action LoadFinished;
        public event Action OnInteraction;
        public event Action LoadError;

        public bool NeedsUserConfirm { get; set; }

        public GameSection LoadedSection { get; private set; }

        public override string ControlType
        {
            get { return "StageLoader"; }
        }

        public StageLoader(Layout layout)
            : base(layout)
        {
        }

        /// <summary>
        /// Loads synchronously; any failure raises LoadError instead.
        /// </summary>
        public void startLoading()
        {
            try
            {
                GameManager.PrepareNextRound().LoadStage();
                StageSection section = new StageSection(((Logic.Mode.CommonGameData)GameManager.CurrentGame).Stage);
                // The stage section needs its scenes before its render processes.
                section.InitScenes();
                section.InitRenderProcesses();
                LoadedSection = section;
            }
            catch (Exception)
            {
                if (LoadError != null)
                {
                    LoadError();
                }
                return;
            }

            if (LoadFinished != null)
            {
                LoadFinished();
            }

            if (NeedsUserConfirm)
            {
                waitingForConfirm = true;
            }
            else if (OnInteraction != null)
            {
                OnInteraction();
            }
        }

        public override void Update()
        {
            if (waitingForConfirm && InputManager.MenuInteract())
            {
                waitingForConfirm = false;
                if (OnInteraction != null)
                {
                    OnInteraction();
                }
            }
        }
    }
}
