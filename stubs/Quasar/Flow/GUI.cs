// Stand-in for the engine's menu system (Quasar.GUI): layouts of controls, menu input, dialogs and messages, templates.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Template;
using Quasar.Input;
using Quasar.Language;

namespace Quasar.GUI
{
    /// <summary>
    /// Base of every control of a layout.
    /// </summary>
    public class Control
    {
        /// <summary>Creates a control of a layout.</summary>
        public Control(Layout layout)
        {
            Layout = layout;
        }

        /// <summary>The layout the control belongs to.</summary>
        public Layout Layout { get; }

        /// <summary>The control id (used in paths "groupId/controlId").</summary>
        public string Id { get; private set; }

        /// <summary>The kind of control, used by templates to pick its element.</summary>
        public virtual string ControlType
        {
            get { return "Control"; }
        }

        /// <summary>Raised when the control is removed from its layout.</summary>
        public event Action<Control> OnRemoved;

        /// <summary>Sets the control id.</summary>
        public void SetId(string id)
        {
            Id = id;
        }

        /// <summary>Handles this frame's input; called by Layout.Update while no dialog is open.</summary>
        public virtual void Update()
        {
        }

        internal void RaiseRemoved()
        {
            if (OnRemoved != null)
            {
                OnRemoved(this);
            }
        }

        /// <summary>Adds the lines that show this control on the text screen.</summary>
        internal virtual void AppendScreen(List<string> lines)
        {
        }
    }

    /// <summary>
    /// Buttons offered by a dialog.
    /// </summary>
    public enum DialogOptions
    {
        /// <summary>Yes and No.</summary>
        YesNo,
        /// <summary>A single OK (messages).</summary>
        OK
    }

    /// <summary>
    /// The answer given to a dialog.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>Yes.</summary>
        Yes,
        /// <summary>No (also given by B).</summary>
        No
    }

    /// <summary>
    /// A modal dialog or message open on a layout.
    /// </summary>
    public class Dialog
    {
        private readonly Action<DialogResult, PlayerIndex> callback;
        private readonly long openedAt;
        private readonly int delay;

        internal Dialog(string title, string text, DialogOptions options, int delay, Action<DialogResult, PlayerIndex> callback)
        {
            Title = title;
            Text = text;
            Options = options;
            this.delay = delay;
            this.callback = callback;
            openedAt = Timer.DefaultTimer.TotalTime;
            if (options == DialogOptions.YesNo)
            {
                OptionTexts = new List<string> { "YES".Translate(), "NO".Translate() };
            }
            else
            {
                OptionTexts = new List<string> { "OK".Translate() };
            }
        }

        /// <summary>The dialog title.</summary>
        public string Title { get; }

        /// <summary>The dialog text.</summary>
        public string Text { get; }

        /// <summary>The buttons offered.</summary>
        public DialogOptions Options { get; }

        /// <summary>The texts of the options, in order.</summary>
        public List<string> OptionTexts { get; }

        /// <summary>Index of the focused option.</summary>
        public int FocusedOption { get; private set; }

        /// <summary>Whether this is a message (OK only, no answer).</summary>
        public bool IsMessage
        {
            get { return Options == DialogOptions.OK; }
        }

        /// <summary>
        /// Menu input: up/left and down/right move the focus, A picks the focused option, B answers No
        /// (or closes a message). Input is ignored during the opening delay.
        /// </summary>
        internal void HandleInput(Layout layout)
        {
            if (Timer.DefaultTimer.TimeSince(openedAt) < delay)
            {
                return;
            }
            PlayerIndex who;
            if (InputManager.MenuPressed(PadButtons.Up | PadButtons.Left, out who))
            {
                FocusedOption = Math.Max(0, FocusedOption - 1);
            }
            if (InputManager.MenuPressed(PadButtons.Down | PadButtons.Right, out who))
            {
                FocusedOption = Math.Min(OptionTexts.Count - 1, FocusedOption + 1);
            }
            if (InputManager.MenuPressed(PadButtons.A, out who))
            {
                Close(layout, FocusedOption == 0 ? DialogResult.Yes : DialogResult.No, who);
            }
            else if (InputManager.MenuPressed(PadButtons.B | PadButtons.Back, out who))
            {
                Close(layout, DialogResult.No, who);
            }
        }

        private void Close(Layout layout, DialogResult result, PlayerIndex who)
        {
            layout.CloseDialog(this);
            if (!IsMessage && callback != null)
            {
                callback(result, who);
            }
        }
    }

    /// <summary>
    /// A menu screen: a title and controls, with at most one open dialog. Update handles the menu input.
    /// </summary>
    public class Layout
    {
        /// <summary>Creates a layout drawn with the named template.</summary>
        public Layout(string id, string title, string templateName)
        {
            Id = id;
            Title = title;
            TemplateName = templateName;
        }

        /// <summary>The layout id.</summary>
        public string Id { get; }

        /// <summary>The title shown at the top.</summary>
        public string Title { get; set; }

        /// <summary>Name of the template that builds its elements.</summary>
        public string TemplateName { get; }

        /// <summary>The controls in add order.</summary>
        public List<Control> Controls { get; } = new List<Control>();

        /// <summary>The open dialog or message, or null.</summary>
        public Dialog ActiveDialog { get; private set; }

        /// <summary>Whether a dialog or message is open.</summary>
        public bool IsDialogShown
        {
            get { return ActiveDialog != null; }
        }

        /// <summary>
        /// Raised by B when no group handled it; handlers run in order until one returns true.
        /// </summary>
        public event Func<Layout, PlayerIndex, bool> OnCancel;

        /// <summary>Adds a control.</summary>
        public void AddControl(Control control)
        {
            Controls.Add(control);
        }

        /// <summary>Finds a control by "groupId/controlId" (or a top-level "controlId"), or null.</summary>
        public Control GetControl(string path)
        {
            Group group;
            return Find(path, out group);
        }

        /// <summary>Removes the control at a path; the control raises OnRemoved.</summary>
        public void Remove(string path)
        {
            Group group;
            Control control = Find(path, out group);
            if (control == null)
            {
                return;
            }
            if (group != null)
            {
                group.RemoveControl((GroupControl)control);
            }
            else
            {
                Controls.Remove(control);
            }
            control.RaiseRemoved();
        }

        /// <summary>Opens a modal OK message.</summary>
        public void ShowMessage(string title, string text)
        {
            ActiveDialog = new Dialog(title, text, DialogOptions.OK, 0, null);
        }

        /// <summary>Opens a modal dialog; the callback gets the answer and the pad that gave it.</summary>
        public void ShowDialog(string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> callback)
        {
            ShowDialog(title, text, options, 0, callback);
        }

        /// <summary>Opens a modal dialog that ignores input for the first milliseconds.</summary>
        public void ShowDialog(string title, string text, DialogOptions options, int delay, Action<DialogResult, PlayerIndex> callback)
        {
            ActiveDialog = new Dialog(title, text, options, delay, callback);
        }

        /// <summary>
        /// Handles this frame's menu input: the open dialog only, else each control in order, then
        /// B for the layout when it holds no group.
        /// </summary>
        public void Update()
        {
            if (ActiveDialog != null)
            {
                ActiveDialog.HandleInput(this);
                return;
            }
            bool hasGroup = false;
            foreach (Control control in Controls.ToArray())
            {
                hasGroup |= control is Group;
                control.Update();
                if (ActiveDialog != null)
                {
                    return;
                }
            }
            PlayerIndex who;
            if (!hasGroup && InputManager.MenuPressed(PadButtons.B | PadButtons.Back, out who))
            {
                RaiseCancel(who);
            }
        }

        /// <summary>The first group of the layout (the one that takes the input), or null.</summary>
        internal Group ActiveGroup
        {
            get { return (Group)Controls.Find(c => c is Group); }
        }

        /// <summary>Raises OnCancel; true if a handler took it.</summary>
        internal bool RaiseCancel(PlayerIndex who)
        {
            if (OnCancel == null)
            {
                return false;
            }
            foreach (Func<Layout, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
            {
                if (handler(this, who))
                {
                    return true;
                }
            }
            return false;
        }

        internal void CloseDialog(Dialog dialog)
        {
            if (ActiveDialog == dialog)
            {
                ActiveDialog = null;
            }
        }

        private Control Find(string path, out Group group)
        {
            group = null;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Split('/');
            Control top = Controls.Find(c => c.Id == parts[0]);
            if (parts.Length == 1)
            {
                return top;
            }
            group = top as Group;
            if (group == null)
            {
                return null;
            }
            return group.Controls.Find(c => c.Id == parts[1]);
        }

        /// <summary>The lines that show this layout on the text screen.</summary>
        internal List<string> ScreenLines()
        {
            List<string> lines = new List<string>();
            lines.Add(("Layout: " + Title).TrimEnd());
            List<string> controlLines = new List<string>();
            foreach (Control control in Controls)
            {
                control.AppendScreen(controlLines);
            }
            foreach (string line in controlLines)
            {
                lines.Add("  " + line);
            }
            if (ActiveDialog != null)
            {
                lines.Add((ActiveDialog.IsMessage ? "Message: " : "Dialog: ") + ActiveDialog.Title);
                foreach (string textLine in (ActiveDialog.Text ?? string.Empty).Split('\n'))
                {
                    lines.Add("  " + textLine.TrimEnd('\r'));
                }
                for (int i = 0; i < ActiveDialog.OptionTexts.Count; i++)
                {
                    lines.Add((i == ActiveDialog.FocusedOption ? "  > " : "    ") + ActiveDialog.OptionTexts[i]);
                }
            }
            return lines;
        }
    }

    /// <summary>
    /// How focus moves at the ends of a group.
    /// </summary>
    public enum GroupNavigateMode
    {
        /// <summary>Focus stops at the ends (unless the group loops).</summary>
        Stop
    }

    /// <summary>
    /// Horizontal placement of a group's controls.
    /// </summary>
    public enum GroupHorizontalLayoutMode
    {
        /// <summary>Centred.</summary>
        Center
    }

    /// <summary>
    /// Settings of the groups with a given id.
    /// </summary>
    public class GroupConfiguration
    {
        /// <summary>Whether focus wraps from the last control to the first and back.</summary>
        public bool Loop { get; set; }

        /// <summary>How focus moves at the ends.</summary>
        public GroupNavigateMode NavigateMode { get; set; }

        /// <summary>Position of the group.</summary>
        public Vector2 Position { get; set; }

        /// <summary>Space between controls.</summary>
        public float Margin { get; set; }

        /// <summary>Horizontal placement.</summary>
        public GroupHorizontalLayoutMode HorizontalMode { get; set; }
    }

    /// <summary>
    /// Registry of group settings by group id.
    /// </summary>
    public class GroupConfigurationManager
    {
        private readonly Dictionary<string, GroupConfiguration> configs = new Dictionary<string, GroupConfiguration>();

        /// <summary>The shared registry.</summary>
        public static GroupConfigurationManager Config { get; } = new GroupConfigurationManager();

        /// <summary>Registers the settings of groups with this id.</summary>
        public void AddConfig(string groupId, GroupConfiguration configuration)
        {
            configs[groupId] = configuration;
        }

        /// <summary>The settings of groups with this id, or null.</summary>
        public GroupConfiguration GetConfig(string groupId)
        {
            GroupConfiguration configuration;
            if (groupId != null && configs.TryGetValue(groupId, out configuration))
            {
                return configuration;
            }
            return null;
        }
    }

    /// <summary>
    /// Registry of menu templates by name.
    /// </summary>
    public class TemplateManager
    {
        private readonly Dictionary<string, GameTemplate> templates = new Dictionary<string, GameTemplate>();
        private GameTemplate fallback;

        /// <summary>The shared registry.</summary>
        public static TemplateManager Templates { get; } = new TemplateManager();

        /// <summary>Registers a template; it also becomes the current one.</summary>
        public void AddTemplate(string name, GameTemplate template)
        {
            templates[name] = template;
            GameTemplate.Current = template;
        }

        /// <summary>The template with this name, else the current one, else a plain default.</summary>
        public GameTemplate this[string name]
        {
            get
            {
                GameTemplate template;
                if (name != null && templates.TryGetValue(name, out template))
                {
                    return template;
                }
                if (GameTemplate.Current != null)
                {
                    return GameTemplate.Current;
                }
                return fallback ?? (fallback = new GameTemplate());
            }
        }
    }

    /// <summary>
    /// A scene holding the elements of a layout, built by its template; the open dialog gets a node too.
    /// </summary>
    public class LayoutScene : Scene
    {
        private readonly GameTemplate template;
        private readonly LayoutElement root;
        private Dialog shownDialog;
        private DialogNode dialogNode;

        /// <summary>Creates the scene and builds the layout's elements.</summary>
        public LayoutScene(Layout layout)
        {
            Layout = layout;
            template = TemplateManager.Templates[layout.TemplateName];
            root = template.BuildLayoutElement(layout);
            Add(root);
        }

        /// <summary>The layout shown.</summary>
        public Layout Layout { get; }

        /// <summary>Keeps the dialog node in step with the layout, then updates the elements.</summary>
        public override void Update()
        {
            if (Layout.ActiveDialog != shownDialog)
            {
                if (dialogNode != null)
                {
                    root.removeChild(dialogNode);
                    dialogNode.Dispose();
                    dialogNode = null;
                }
                shownDialog = Layout.ActiveDialog;
                if (shownDialog != null)
                {
                    dialogNode = template.CreateDialog(Layout);
                    root.addChild(dialogNode);
                }
            }
            base.Update();
        }
    }
}
