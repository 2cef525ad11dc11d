// Stand-in for the engine's menu template and elements (Quasar.GameUtils.Template, Quasar.GUI.Elements): builds a layout's elements.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Meshes.Text;

namespace Quasar.GUI.Elements
{
    /// <summary>
    /// The element of a control in a group.
    /// </summary>
    public class GroupControlElement : RenderItem
    {
        /// <summary>Creates the element of a group control.</summary>
        public GroupControlElement(GroupControl control)
        {
            Control = control;
        }

        /// <summary>The control shown.</summary>
        public GroupControl Control { get; }
    }

    /// <summary>
    /// The element of a group; holds the elements of its controls.
    /// </summary>
    public class GroupNode : RenderItem
    {
        /// <summary>Creates the element of a group.</summary>
        public GroupNode(Group group)
        {
            Group = group;
        }

        /// <summary>The group shown.</summary>
        public Group Group { get; }
    }

    /// <summary>
    /// The element of an open dialog.
    /// </summary>
    public class DialogNode : RenderItem
    {
        /// <summary>Creates the element of a dialog.</summary>
        public DialogNode(Dialog dialog)
        {
            Dialog = dialog;
        }

        /// <summary>The dialog shown.</summary>
        public Dialog Dialog { get; }
    }

    /// <summary>
    /// The root element of a layout. Elements of controls outside groups sit under ControlsRoot;
    /// the title, groups and dialog are shown on the text screen from the layout itself.
    /// </summary>
    public class LayoutElement : RenderItem
    {
        /// <summary>Creates the root element of a layout.</summary>
        public LayoutElement(Layout layout)
        {
            Layout = layout;
            ControlsRoot = new Element();
            addChild(ControlsRoot);
        }

        /// <summary>The layout shown.</summary>
        public Layout Layout { get; }

        /// <summary>Parent of the elements of controls that are not in a group.</summary>
        public Element ControlsRoot { get; }
    }
}

namespace Quasar.GameUtils.Template
{
    /// <summary>
    /// A menu look: fonts, colours, sounds, and the elements made for layouts, groups, controls and dialogs.
    /// </summary>
    public class GameTemplate
    {
        /// <summary>Sound played when a button is used.</summary>
        protected PooledAudio interactionAudio;

        /// <summary>Sound played when a selector changes.</summary>
        protected PooledAudio selectorAudio;

        /// <summary>Sound played on cancel.</summary>
        protected PooledAudio cancelAudio;

        /// <summary>Sound played when the focus moves.</summary>
        protected PooledAudio moveAudio;

        /// <summary>Sound name of interactionAudio.</summary>
        protected string interactAudioName = "MenuSelect";

        /// <summary>Sound name of selectorAudio.</summary>
        protected string selectorAudioName = "MenuSelector";

        /// <summary>Creates a template with the default sounds.</summary>
        public GameTemplate()
        {
            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 3);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);
            if (Current == null)
            {
                Current = this;
            }
        }

        /// <summary>The template registered last (its sounds are the static ones).</summary>
        internal static GameTemplate Current { get; set; }

        /// <summary>Font of titles.</summary>
        public static BitmapFont TitleFont
        {
            get { return BitmapFontManager.Fonts["Title"]; }
        }

        /// <summary>Font of ordinary texts.</summary>
        public static BitmapFont StandardFont
        {
            get { return BitmapFontManager.Fonts["Standard"]; }
        }

        /// <summary>Colour of titles.</summary>
        public static Vector3 TitleColor { get; set; } = Vector3.One;

        /// <summary>Colour of dialog titles.</summary>
        public static Vector3 DialogTitleColor { get; set; } = Vector3.One;

        /// <summary>Colour of disabled dialog titles.</summary>
        public static Vector3 DialogTitleColorDisabled { get; set; } = Vector3.One;

        /// <summary>Margins of HUD rectangles (4 values).</summary>
        public static float[] HUDRectangleMargins { get; } = new float[4];

        /// <summary>Pattern size of HUD rectangles (2 values).</summary>
        public static float[] HUDRectanglePatternSize { get; } = new float[2];

        /// <summary>The interaction sound of the current template.</summary>
        public static PooledAudio InteractionAudio
        {
            get { return Current != null ? Current.interactionAudio : null; }
        }

        /// <summary>The selector sound of the current template.</summary>
        public static PooledAudio SelectorAudio
        {
            get { return Current != null ? Current.selectorAudio : null; }
        }

        /// <summary>The size of a button.</summary>
        public virtual Vector2 GetButtonSize(Button button)
        {
            return new Vector2(400, 60);
        }

        /// <summary>The element of a control in a group.</summary>
        public virtual GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            return new GroupControlElement(control);
        }

        /// <summary>The element of a layout's open dialog.</summary>
        public virtual DialogNode CreateDialog(Layout layout)
        {
            return new DialogNode(layout.ActiveDialog);
        }

        /// <summary>The element of a group.</summary>
        public virtual GroupNode CreateGroup(Group group)
        {
            return new GroupNode(group);
        }

        /// <summary>Adds the layout's own elements (title and so on) to its root element.</summary>
        protected virtual void CreateElement(Layout layout, LayoutElement element)
        {
        }

        /// <summary>The element of a control outside groups, or null for none.</summary>
        public virtual Element CreateControl(Control control)
        {
            return null;
        }

        /// <summary>Plays the cancel sound for a control that was cancelled.</summary>
        protected void OnControlCancelled(Control control)
        {
            if (cancelAudio != null)
            {
                cancelAudio.Start();
            }
        }

        /// <summary>Builds the element tree of a layout.</summary>
        internal LayoutElement BuildLayoutElement(Layout layout)
        {
            LayoutElement root = new LayoutElement(layout);
            CreateElement(layout, root);
            foreach (Control control in layout.Controls.ToArray())
            {
                Group group = control as Group;
                if (group != null)
                {
                    GroupNode node = CreateGroup(group);
                    foreach (GroupControl groupControl in group.Controls.ToArray())
                    {
                        Button button = groupControl as Button;
                        if (button != null)
                        {
                            button.Size = GetButtonSize(button);
                        }
                        GroupControlElement element = CreateGroupControl(groupControl, group);
                        if (element != null)
                        {
                            node.addChild(element);
                        }
                    }
                    root.addChild(node);
                }
                else
                {
                    Element element = CreateControl(control);
                    if (element != null)
                    {
                        root.ControlsRoot.addChild(element);
                    }
                }
            }
            return root;
        }
    }

    /// <summary>
    /// The buttons named by the usual hints.
    /// </summary>
    public static class TemplateButtons
    {
        /// <summary>The accept button.</summary>
        public const ButtonInstructions.InstructionsButtons OK = ButtonInstructions.InstructionsButtons.Accept;

        /// <summary>The cancel button.</summary>
        public const ButtonInstructions.InstructionsButtons Cancel = ButtonInstructions.InstructionsButtons.Cancel;
    }

    /// <summary>
    /// The dialog element of the game template (draws nothing; the text screen shows the dialog).
    /// </summary>
    public class GameDialogNode : DialogNode
    {
        /// <summary>Creates the element of a dialog.</summary>
        public GameDialogNode(Dialog dialog)
            : base(dialog)
        {
        }
    }
}

namespace Quasar.GameUtils.Template.Controls
{
    using Quasar.Global;
    using Quasar.Input;

    /// <summary>
    /// Who may join a player select.
    /// </summary>
    public enum PlayerLevel
    {
        /// <summary>Any local pad.</summary>
        Player
    }

    /// <summary>
    /// The join screen: four slots, one per pad. A or Start joins, B leaves; B with nobody joined
    /// cancels. With a timeout, once someone has joined a countdown of 5000 ms runs (restarted on
    /// each join or leave) and then OnAccept is raised with the joined pads.
    /// </summary>
    public class PlayerSelect : Control
    {
        /// <summary>Length of the countdown in milliseconds.</summary>
        public const int CountdownTime = 5000;

        private readonly bool[] ready = new bool[4];
        private int timeLeft = CountdownTime;
        private bool done;

        /// <summary>Creates the join control of a layout.</summary>
        public PlayerSelect(Layout layout)
            : base(layout)
        {
        }

        /// <summary>"PlayerSelect".</summary>
        public override string ControlType
        {
            get { return "PlayerSelect"; }
        }

        /// <summary>Who may join.</summary>
        public PlayerLevel PlayerLevel { get; set; }

        /// <summary>Whether the countdown starts the game.</summary>
        public bool HasTimeout { get; set; }

        /// <summary>Raised when the countdown ends; true if taken.</summary>
        public event Func<PlayerSelect, bool> OnAccept;

        /// <summary>Raised by B with nobody joined; true if taken.</summary>
        public event Func<PlayerSelect, bool> OnCancel;

        /// <summary>Raised with OnCancel (for the template's cancel sound).</summary>
        public event Action<Control> OnCancelled;

        /// <summary>The joined pads in index order.</summary>
        public List<PlayerIndex> ValidPlayers
        {
            get
            {
                List<PlayerIndex> players = new List<PlayerIndex>();
                for (int i = 0; i < ready.Length; i++)
                {
                    if (ready[i])
                    {
                        players.Add((PlayerIndex)i);
                    }
                }
                return players;
            }
        }

        /// <summary>Milliseconds left of the countdown.</summary>
        public int TimeLeft
        {
            get { return timeLeft; }
        }

        /// <summary>Whether at least one player has joined.</summary>
        public bool IsInValidState
        {
            get { return Array.IndexOf(ready, true) >= 0; }
        }

        /// <summary>Whether this pad has joined.</summary>
        public bool Ready(PlayerIndex index)
        {
            return ready[(int)index];
        }

        /// <summary>Handles joins and leaves of every pad and runs the countdown.</summary>
        public override void Update()
        {
            if (done)
            {
                return;
            }
            for (int i = 0; i < ready.Length; i++)
            {
                Gamepad pad = Gamepad.Instance((PlayerIndex)i);
                if (!ready[i] && pad.WasPressed(PadButtons.A | PadButtons.Start))
                {
                    ready[i] = true;
                    timeLeft = CountdownTime;
                }
                else if (pad.WasPressed(PadButtons.B))
                {
                    if (ready[i])
                    {
                        ready[i] = false;
                        timeLeft = CountdownTime;
                    }
                    else if (!IsInValidState)
                    {
                        if (OnCancelled != null)
                        {
                            OnCancelled(this);
                        }
                        if (Raise(OnCancel))
                        {
                            done = true;
                        }
                        return;
                    }
                }
            }
            if (HasTimeout && IsInValidState)
            {
                timeLeft -= Timer.DefaultTimer.LastInterval;
                if (timeLeft <= 0)
                {
                    timeLeft = 0;
                    if (Raise(OnAccept))
                    {
                        done = true;
                    }
                    else
                    {
                        timeLeft = CountdownTime;
                    }
                }
            }
        }

        private bool Raise(Func<PlayerSelect, bool> handlers)
        {
            bool taken = false;
            if (handlers != null)
            {
                foreach (Func<PlayerSelect, bool> handler in handlers.GetInvocationList())
                {
                    taken |= handler(this);
                }
            }
            return taken;
        }

        internal override void AppendScreen(List<string> lines)
        {
            List<string> slots = new List<string>();
            for (int i = 0; i < ready.Length; i++)
            {
                slots.Add("P" + (i + 1) + (ready[i] ? " joined" : " -"));
            }
            lines.Add("Players: " + string.Join(" | ", slots));
            if (IsInValidState && HasTimeout)
            {
                lines.Add("Starts in: " + ((timeLeft + 999) / 1000));
            }
        }
    }
}
