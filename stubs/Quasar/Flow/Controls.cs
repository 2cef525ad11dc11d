// Stand-in for the engine's menu controls (Quasar.GUI.Controls): groups of buttons and selectors, button hints.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;

namespace Quasar.GUI.Controls
{
    /// <summary>
    /// A vertical list of buttons and selectors with one focused control.
    /// Up/down move the focus, left/right change a focused selector, A uses the focused control,
    /// B raises the group's OnCancel and then, if not taken, the layout's.
    /// </summary>
    public class Group : Control
    {
        private GroupControl activeControl;

        /// <summary>Creates a group of a layout.</summary>
        public Group(Layout layout)
            : base(layout)
        {
        }

        /// <summary>"Group".</summary>
        public override string ControlType
        {
            get { return "Group"; }
        }

        /// <summary>The controls in add order.</summary>
        public List<GroupControl> Controls { get; } = new List<GroupControl>();

        /// <summary>The focused control (the first one added unless set).</summary>
        public GroupControl ActiveControl
        {
            get { return activeControl; }
            set { activeControl = value; }
        }

        /// <summary>Raised by B; handlers run in order until one returns true.</summary>
        public event Func<Group, PlayerIndex, bool> OnCancel;

        /// <summary>Adds a control.</summary>
        public void addControl(GroupControl control)
        {
            Controls.Add(control);
            if (activeControl == null)
            {
                activeControl = control;
            }
        }

        internal void RemoveControl(GroupControl control)
        {
            int index = Controls.IndexOf(control);
            if (index < 0)
            {
                return;
            }
            Controls.RemoveAt(index);
            if (activeControl == control)
            {
                activeControl = Controls.Count == 0 ? null : Controls[Math.Min(index, Controls.Count - 1)];
            }
        }

        /// <summary>Whether focus wraps (from the group configuration of this id).</summary>
        private bool Loop
        {
            get
            {
                GroupConfiguration configuration = GroupConfigurationManager.Config.GetConfig(Id);
                return configuration != null && configuration.Loop;
            }
        }

        /// <summary>Handles this frame's menu input when this is the layout's active group.</summary>
        public override void Update()
        {
            if (Layout.ActiveGroup != this)
            {
                return;
            }
            PlayerIndex who;
            if (InputManager.MenuPressed(PadButtons.Up, out who))
            {
                MoveFocus(-1);
            }
            if (InputManager.MenuPressed(PadButtons.Down, out who))
            {
                MoveFocus(1);
            }
            Selector selector = activeControl as Selector;
            if (selector != null)
            {
                if (InputManager.MenuPressed(PadButtons.Left, out who))
                {
                    selector.Step(-1);
                }
                if (InputManager.MenuPressed(PadButtons.Right, out who))
                {
                    selector.Step(1);
                }
            }
            if (InputManager.MenuPressed(PadButtons.A, out who))
            {
                Button button = activeControl as Button;
                if (button != null)
                {
                    button.Interact(who);
                }
            }
            else if (InputManager.MenuPressed(PadButtons.B | PadButtons.Back, out who))
            {
                if (!RaiseCancel(who))
                {
                    Layout.RaiseCancel(who);
                }
            }
        }

        private void MoveFocus(int step)
        {
            if (Controls.Count == 0)
            {
                return;
            }
            int index = Controls.IndexOf(activeControl) + step;
            if (index < 0)
            {
                index = Loop ? Controls.Count - 1 : 0;
            }
            else if (index >= Controls.Count)
            {
                index = Loop ? 0 : Controls.Count - 1;
            }
            activeControl = Controls[index];
        }

        private bool RaiseCancel(PlayerIndex who)
        {
            if (OnCancel == null)
            {
                return false;
            }
            foreach (Func<Group, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
            {
                if (handler(this, who))
                {
                    return true;
                }
            }
            return false;
        }

        internal override void AppendScreen(List<string> lines)
        {
            foreach (GroupControl control in Controls)
            {
                lines.Add((control == activeControl ? "> " : "  ") + control.ScreenLine);
            }
        }
    }

    /// <summary>
    /// A row of button hints ("[A] OK  [B] BACK").
    /// </summary>
    public class ButtonInstructions : Control
    {
        /// <summary>
        /// Pad buttons a hint can name.
        /// </summary>
        public enum InstructionsButtons
        {
            /// <summary>Accept (A).</summary>
            Accept,
            /// <summary>Cancel (B).</summary>
            Cancel,
            /// <summary>Interact (A).</summary>
            Interact,
            /// <summary>Start.</summary>
            Start,
            /// <summary>Down.</summary>
            Down,
            /// <summary>A.</summary>
            ButtonA,
            /// <summary>B.</summary>
            ButtonB,
            /// <summary>Back.</summary>
            BUTTON_BACK,
            /// <summary>Y.</summary>
            BUTTON_Y,
            /// <summary>D-pad down.</summary>
            DPAD_DOWN,
            /// <summary>Left trigger.</summary>
            BUTTON_LEFT_TRIGGER,
            /// <summary>Right trigger.</summary>
            BUTTON_RIGHT_TRIGGER
        }

        /// <summary>Creates a hint row of a layout.</summary>
        public ButtonInstructions(Layout layout)
            : base(layout)
        {
        }

        /// <summary>"ButtonInstructions".</summary>
        public override string ControlType
        {
            get { return "ButtonInstructions"; }
        }

        /// <summary>The hints in order: button and text.</summary>
        public List<KeyValuePair<InstructionsButtons, string>> Instructions { get; } = new List<KeyValuePair<InstructionsButtons, string>>();

        /// <summary>The glyph of a button as text, e.g. "[A]".</summary>
        public static string ButtonToCharacter(InstructionsButtons button, bool big)
        {
            switch (button)
            {
                case InstructionsButtons.Accept:
                case InstructionsButtons.Interact:
                case InstructionsButtons.ButtonA:
                    return "[A]";
                case InstructionsButtons.Cancel:
                case InstructionsButtons.ButtonB:
                    return "[B]";
                case InstructionsButtons.Start:
                    return "[START]";
                case InstructionsButtons.BUTTON_BACK:
                    return "[BACK]";
                case InstructionsButtons.BUTTON_Y:
                    return "[Y]";
                case InstructionsButtons.Down:
                case InstructionsButtons.DPAD_DOWN:
                    return "[DOWN]";
                case InstructionsButtons.BUTTON_LEFT_TRIGGER:
                    return "[LT]";
                case InstructionsButtons.BUTTON_RIGHT_TRIGGER:
                    return "[RT]";
            }
            return "[" + button + "]";
        }

        internal override void AppendScreen(List<string> lines)
        {
            StringBuilder line = new StringBuilder();
            foreach (KeyValuePair<InstructionsButtons, string> instruction in Instructions)
            {
                if (line.Length > 0)
                {
                    line.Append("  ");
                }
                line.Append(ButtonToCharacter(instruction.Key, true)).Append(' ').Append(instruction.Value);
            }
            if (line.Length > 0)
            {
                lines.Add(line.ToString());
            }
        }
    }
}

namespace Quasar.GUI.Controls.GroupControls
{
    /// <summary>
    /// A control that lives in a group.
    /// </summary>
    public class GroupControl : Control
    {
        /// <summary>Creates a control of a layout's group.</summary>
        public GroupControl(Layout layout, Group group)
            : base(layout)
        {
            Group = group;
        }

        /// <summary>The group holding the control.</summary>
        public Group Group { get; }

        /// <summary>Whether the control has the focus of its group.</summary>
        public bool Focused
        {
            get { return Group != null && Group.ActiveControl == this; }
        }

        /// <summary>How the control reads on the text screen.</summary>
        internal virtual string ScreenLine
        {
            get { return Id; }
        }
    }

    /// <summary>
    /// A button: A on it raises OnInteraction.
    /// </summary>
    public class Button : GroupControl
    {
        /// <summary>Creates a button of a layout's group.</summary>
        public Button(Layout layout, Group group)
            : base(layout, group)
        {
        }

        /// <summary>"Button".</summary>
        public override string ControlType
        {
            get { return "Button"; }
        }

        /// <summary>The label.</summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>The size given by the template.</summary>
        public Vector2 Size { get; set; }

        /// <summary>Raised when the button is used, with the pad that used it.</summary>
        public event Action<Button, PlayerIndex> OnInteraction;

        internal void Interact(PlayerIndex who)
        {
            if (OnInteraction != null)
            {
                OnInteraction(this, who);
            }
        }

        internal override string ScreenLine
        {
            get { return Text; }
        }
    }

    /// <summary>
    /// A button with options (value and text); left/right step through them and raise OnChange.
    /// </summary>
    public class Selector : Button
    {
        private readonly List<KeyValuePair<int, string>> options = new List<KeyValuePair<int, string>>();
        private int index;

        /// <summary>Creates a selector; with loop the options wrap at the ends.</summary>
        public Selector(Layout layout, Group group, bool loop)
            : base(layout, group)
        {
            Loop = loop;
        }

        /// <summary>"Selector".</summary>
        public override string ControlType
        {
            get { return "Selector"; }
        }

        /// <summary>Whether the options wrap at the ends.</summary>
        public bool Loop { get; }

        /// <summary>Raised when a player changes the option: selector, new value, new text.</summary>
        public event Action<Selector, int, string> OnChange;

        /// <summary>Adds an option.</summary>
        public void addOption(int value, string text)
        {
            options.Add(new KeyValuePair<int, string>(value, text));
        }

        /// <summary>
        /// The VALUE of the current option (0 when there is none). Setting it picks the option with
        /// that value, without raising OnChange.
        /// </summary>
        public int CurrentOption
        {
            get
            {
                return options.Count == 0 ? 0 : options[index].Key;
            }
            set
            {
                int found = options.FindIndex(o => o.Key == value);
                if (found >= 0)
                {
                    index = found;
                }
            }
        }

        /// <summary>The text of the current option.</summary>
        public string CurrentOptionValue
        {
            get { return options.Count == 0 ? string.Empty : options[index].Value; }
        }

        /// <summary>Whether left would change the option.</summary>
        public bool CanSelectPrevious
        {
            get { return Loop ? options.Count > 1 : index > 0; }
        }

        /// <summary>Whether right would change the option.</summary>
        public bool CanSelectNext
        {
            get { return Loop ? options.Count > 1 : index < options.Count - 1; }
        }

        internal void Step(int step)
        {
            if (step < 0 ? !CanSelectPrevious : !CanSelectNext)
            {
                return;
            }
            index = (index + step + options.Count) % options.Count;
            if (OnChange != null)
            {
                OnChange(this, CurrentOption, CurrentOptionValue);
            }
        }

        internal override string ScreenLine
        {
            get { return Text + ": < " + CurrentOptionValue + " >"; }
        }
    }
}
