// Stand-in for the engine's input (Quasar.Input): pads fed by the scripted input, menu pad rules, gamepad groups.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Input
{
    /// <summary>
    /// Buttons and directions of one pad (a direction sets both the D-pad and the left stick).
    /// </summary>
    [Flags]
    public enum PadButtons
    {
        /// <summary>Nothing held.</summary>
        None = 0,
        /// <summary>Button A.</summary>
        A = 1 << 0,
        /// <summary>Button B.</summary>
        B = 1 << 1,
        /// <summary>Button X.</summary>
        X = 1 << 2,
        /// <summary>Button Y.</summary>
        Y = 1 << 3,
        /// <summary>Start.</summary>
        Start = 1 << 4,
        /// <summary>Back.</summary>
        Back = 1 << 5,
        /// <summary>Left shoulder.</summary>
        LB = 1 << 6,
        /// <summary>Right shoulder.</summary>
        RB = 1 << 7,
        /// <summary>Left trigger.</summary>
        LT = 1 << 8,
        /// <summary>Right trigger.</summary>
        RT = 1 << 9,
        /// <summary>Up.</summary>
        Up = 1 << 10,
        /// <summary>Down.</summary>
        Down = 1 << 11,
        /// <summary>Left.</summary>
        Left = 1 << 12,
        /// <summary>Right.</summary>
        Right = 1 << 13
    }

    /// <summary>
    /// One local pad. Its state is set once per frame by the game loop from the scripted input.
    /// </summary>
    public class Gamepad
    {
        private static readonly Gamepad[] pads =
        {
            new Gamepad(PlayerIndex.One), new Gamepad(PlayerIndex.Two),
            new Gamepad(PlayerIndex.Three), new Gamepad(PlayerIndex.Four)
        };

        private PadButtons current;
        private PadButtons previous;

        private Gamepad(PlayerIndex index)
        {
            Index = index;
        }

        /// <summary>
        /// A stick dead zone setting.
        /// </summary>
        public class DeadZoneSetting
        {
            /// <summary>Creates a setting with the given size.</summary>
            public DeadZoneSetting(float value)
            {
                Value = value;
            }

            /// <summary>The dead zone size.</summary>
            public float Value { get; }
        }

        /// <summary>Whether vibration is allowed.</summary>
        public static bool VibrationEnabled { get; set; } = true;

        /// <summary>The dead zone last set.</summary>
        public static DeadZoneSetting DeadZone { get; private set; }

        /// <summary>Sets the stick dead zone (kept only).</summary>
        public static void SetDeadZone(DeadZoneSetting setting)
        {
            DeadZone = setting;
        }

        /// <summary>The pad of a player.</summary>
        public static Gamepad Instance(PlayerIndex index)
        {
            return pads[(int)index];
        }

        /// <summary>The player index of this pad.</summary>
        public PlayerIndex Index { get; }

        /// <summary>Pads are always connected here.</summary>
        public bool Connected
        {
            get { return true; }
        }

        /// <summary>Vibrates the pad (nothing happens here).</summary>
        public void vibrateFor(float leftMotor, float rightMotor, int milliseconds)
        {
        }

        /// <summary>Whether all the given buttons are held this frame.</summary>
        public bool IsDown(PadButtons buttons)
        {
            return (current & buttons) == buttons && buttons != PadButtons.None;
        }

        /// <summary>Whether any of the given buttons went down this frame.</summary>
        public bool WasPressed(PadButtons buttons)
        {
            return (current & ~previous & buttons) != 0;
        }

        /// <summary>Starts a frame: the held buttons become the given ones (one entry per pad).</summary>
        internal static void BeginFrame(PadButtons[] held)
        {
            for (int i = 0; i < pads.Length; i++)
            {
                pads[i].previous = pads[i].current;
                pads[i].current = held[i];
            }
        }

        /// <summary>Releases every button on every pad.</summary>
        internal static void ResetAll()
        {
            foreach (Gamepad pad in pads)
            {
                pad.current = PadButtons.None;
                pad.previous = PadButtons.None;
            }
        }

        /// <summary>Left stick (and D-pad) direction, Y up.</summary>
        internal Vector2 Stick
        {
            get
            {
                Vector2 v = Vector2.Zero;
                if (IsDown(PadButtons.Left)) v.X -= 1;
                if (IsDown(PadButtons.Right)) v.X += 1;
                if (IsDown(PadButtons.Up)) v.Y += 1;
                if (IsDown(PadButtons.Down)) v.Y -= 1;
                return v;
            }
        }
    }

    /// <summary>
    /// The controls of one player's pad as the stage reads them each frame.
    /// </summary>
    public class DefaultXboxGamepadGroup
    {
        internal DefaultXboxGamepadGroup(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        /// <summary>The pad read.</summary>
        public PlayerIndex PlayerIndex { get; }

        private Gamepad Pad
        {
            get { return Gamepad.Instance(PlayerIndex); }
        }

        /// <summary>Left stick / D-pad direction (Y up).</summary>
        public Vector2 Movement()
        {
            return Pad.Stick;
        }

        /// <summary>Right stick direction (never moved by the scripted input).</summary>
        public Vector2 Aim()
        {
            return Vector2.Zero;
        }

        /// <summary>A held.</summary>
        public bool ButtonA() { return Pad.IsDown(PadButtons.A); }

        /// <summary>B held.</summary>
        public bool ButtonB() { return Pad.IsDown(PadButtons.B); }

        /// <summary>X held.</summary>
        public bool ButtonX() { return Pad.IsDown(PadButtons.X); }

        /// <summary>Y held.</summary>
        public bool ButtonY() { return Pad.IsDown(PadButtons.Y); }

        /// <summary>Left trigger held.</summary>
        public bool LeftTrigger() { return Pad.IsDown(PadButtons.LT); }

        /// <summary>Right trigger held.</summary>
        public bool RightTrigger() { return Pad.IsDown(PadButtons.RT); }
    }

    /// <summary>
    /// Menu input: which pads may drive the menus and what they pressed this frame.
    /// </summary>
    public class InputManager
    {
        private static readonly PlayerIndex[] allPads = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };
        private static PlayerIndex? forced;
        private readonly List<DefaultXboxGamepadGroup> groups = new List<DefaultXboxGamepadGroup>();

        /// <summary>The shared input manager.</summary>
        public static InputManager Instance { get; } = new InputManager();

        /// <summary>The pads assigned to the menus; empty means any pad.</summary>
        public static List<PlayerIndex> PlayerIndices { get; } = new List<PlayerIndex>();

        /// <summary>Forgets the pad assignment, so any pad drives the menus.</summary>
        public static void ClearIndices()
        {
            PlayerIndices.Clear();
        }

        /// <summary>Makes this pad the one that drives the menus.</summary>
        public static void SetIndex(PlayerIndex index)
        {
            PlayerIndices.Clear();
            PlayerIndices.Add(index);
        }

        /// <summary>Only this pad drives the menus until cleared.</summary>
        public static void SetForcedPlayerIndex(PlayerIndex index)
        {
            forced = index;
        }

        /// <summary>Drops the forced pad.</summary>
        public static void ClearForcedPlayerIndex()
        {
            forced = null;
        }

        /// <summary>Whether this pad pressed Start this frame.</summary>
        public static bool MenuStart(PlayerIndex index)
        {
            return Gamepad.Instance(index).WasPressed(PadButtons.Start);
        }

        /// <summary>Whether a menu pad pressed A this frame.</summary>
        public static bool MenuInteract()
        {
            PlayerIndex who;
            return MenuPressed(PadButtons.A, out who);
        }

        /// <summary>Whether a menu pad pressed B (or Back) this frame.</summary>
        public static bool MenuCancel()
        {
            PlayerIndex who;
            return MenuPressed(PadButtons.B | PadButtons.Back, out who);
        }

        /// <summary>The pads allowed to drive the menus now.</summary>
        internal static IEnumerable<PlayerIndex> MenuPads
        {
            get
            {
                if (forced.HasValue)
                {
                    return new[] { forced.Value };
                }
                if (PlayerIndices.Count > 0)
                {
                    return PlayerIndices.ToArray();
                }
                return allPads;
            }
        }

        /// <summary>Whether a menu pad pressed one of the buttons this frame; gives the first such pad.</summary>
        public static bool MenuPressed(PadButtons buttons, out PlayerIndex who)
        {
            foreach (PlayerIndex index in MenuPads)
            {
                if (Gamepad.Instance(index).WasPressed(buttons))
                {
                    who = index;
                    return true;
                }
            }
            who = PlayerIndex.One;
            return false;
        }

        /// <summary>Creates the control group of a player's pad.</summary>
        public DefaultXboxGamepadGroup CreateXboxGamepadGroup(PlayerIndex index)
        {
            DefaultXboxGamepadGroup group = new DefaultXboxGamepadGroup(index);
            groups.Add(group);
            return group;
        }

        /// <summary>Forgets a control group.</summary>
        public void RemoveGroup(DefaultXboxGamepadGroup group)
        {
            groups.Remove(group);
        }
    }
}
