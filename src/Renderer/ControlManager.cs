/*
 * Keeps this frame's and last frame's state for the keyboard, the mouse and each pad. Each pad's
 * buttons, triggers, sticks and mapped keys become one Buttons bit set, so every query is a mask
 * test on the current and previous sets. Update must run exactly once per frame before any query.
 * The overload taking states does the same work without polling the devices. DetectInput picks a
 * pad, and the game keeps that choice in ActiveMenuIndex.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Renderer
{
    /// <summary>
    /// Input of this frame and the last. Gamepads are indexed 0 to 3 as XNA had them; for index 0
    /// the keyboard also drives the pad: Space and Enter = A, Escape = Start, Backspace = Back,
    /// arrow keys = DPad, W/A/S/D = left stick, I/J/K/L = right stick. Index -1 (or out of range)
    /// answers nothing pressed and zero sticks. "Pressed" means down now and up last frame.
    /// </summary>
    public static class ControlManager
    {
        const int PadCount = 4;
        // A stick further than this along an axis counts as that direction's button.
        const float StickThreshold = 0.5f;

        /// <summary>
        /// Every Buttons value, scanned on each update to build a pad's mask.
        /// </summary>
        static readonly Buttons[] m_allButtons = (Buttons[])Enum.GetValues(typeof(Buttons));
        static KeyboardState m_keys;
        static KeyboardState m_lastKeys;
        static MouseState m_mouse;
        static MouseState m_lastMouse;
        /// <summary>
        /// One mask per pad; the previous frame's copy is what turns "held" into "newly pressed".
        /// </summary>
        static Buttons[] m_buttons = new Buttons[PadCount];
        static Buttons[] m_lastButtons = new Buttons[PadCount];
        /// <summary>
        /// Stored after keyboard input is added and clamped, so LeftStick(0) reflects W/A/S/D.
        /// </summary>
        static Vector2[] m_leftSticks = new Vector2[PadCount];
        static Vector2[] m_rightSticks = new Vector2[PadCount];

        /// <summary>The controller that drives the menus; -1 until the first input is detected.</summary>
        public static int ActiveMenuIndex { get; set; } = -1;

        /// <summary>Polls the keyboard, the mouse and the four gamepads.</summary>
        public static void Update()
        {
            GamePadState[] pads = new GamePadState[PadCount];
            for (int i = 0; i < PadCount; i++)
            {
                pads[i] = GamePad.GetState((PlayerIndex)i);
            }
            Update(Keyboard.GetState(), Mouse.GetState(), pads);
        }

        /// <summary>Takes the given states as this frame's; missing pads count as untouched.</summary>
        public static void Update(KeyboardState keyboard, MouseState mouse, GamePadState[] pads)
        {
            // The shift must come before the overwrite. Array.Copy copies the values, so later
            // writes to m_buttons leave m_lastButtons intact. A second Update in the same frame
            // makes last equal current and hides every press.
            m_lastKeys = m_keys;
            m_lastMouse = m_mouse;
            Array.Copy(m_buttons, m_lastButtons, PadCount);
            m_keys = keyboard;
            m_mouse = mouse;

            for (int i = 0; i < PadCount; i++)
            {
                // A null or short array gives the remaining pads a default state.
                GamePadState pad = pads != null && i < pads.Length ? pads[i] : default(GamePadState);
                Buttons buttons = 0;
                foreach (Buttons b in m_allButtons)
                {
                    // Zero holds no bit, so it is skipped.
                    if (b != 0 && pad.IsButtonDown(b))
                    {
                        buttons |= b;
                    }
                }
                // A trigger pulled past half way, for example 0.6, sets its bit, so it can be
                // queried like a button.
                if (pad.Triggers.Left > StickThreshold)
                {
                    buttons |= Buttons.LeftTrigger;
                }
                if (pad.Triggers.Right > StickThreshold)
                {
                    buttons |= Buttons.RightTrigger;
                }
                Vector2 left = pad.ThumbSticks.Left;
                Vector2 right = pad.ThumbSticks.Right;

                if (i == 0)
                {
                    // The keys are ORed into pad 0's mask. Pressing Space while the pad's A is
                    // already held therefore starts no new A press.
                    buttons |= KeyButton(Keys.Space, Buttons.A) | KeyButton(Keys.Enter, Buttons.A)
                        | KeyButton(Keys.Escape, Buttons.Start) | KeyButton(Keys.Back, Buttons.Back)
                        | KeyButton(Keys.Up, Buttons.DPadUp) | KeyButton(Keys.Down, Buttons.DPadDown)
                        | KeyButton(Keys.Left, Buttons.DPadLeft) | KeyButton(Keys.Right, Buttons.DPadRight);
                    // Example: W held with the stick at (0, 0.8) gives (0, 1.8), which is clamped
                    // to (0, 1).
                    left = Vector2.Clamp(left + KeyStick(Keys.W, Keys.S, Keys.A, Keys.D), -Vector2.One, Vector2.One);
                    right = Vector2.Clamp(right + KeyStick(Keys.I, Keys.K, Keys.J, Keys.L), -Vector2.One, Vector2.One);
                }

                // Directions are taken after the keyboard merge, so holding W sets
                // LeftThumbstickUp and PressedUp fires.
                buttons |= StickButtons(left, Buttons.LeftThumbstickUp, Buttons.LeftThumbstickDown,
                    Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight);
                buttons |= StickButtons(right, Buttons.RightThumbstickUp, Buttons.RightThumbstickDown,
                    Buttons.RightThumbstickLeft, Buttons.RightThumbstickRight);
                m_buttons[i] = buttons;
                m_leftSticks[i] = left;
                m_rightSticks[i] = right;
            }
        }

        /// <summary>
        /// The index of the first gamepad with any input (keyboard keys and mouse buttons count as
        /// index 0), else -1.
        /// </summary>
        public static int DetectInput()
        {
            // The lowest index wins. Held input counts as well as new presses, but stick or
            // trigger motion at or below 0.5 does not.
            for (int i = 0; i < PadCount; i++)
            {
                if (m_buttons[i] != 0)
                {
                    return i;
                }
                // Any key counts here, including unmapped ones, and so does any mouse button.
                if (i == 0 && (m_keys.GetPressedKeyCount() > 0
                    || m_mouse.LeftButton == ButtonState.Pressed || m_mouse.RightButton == ButtonState.Pressed
                    || m_mouse.MiddleButton == ButtonState.Pressed || m_mouse.XButton1 == ButtonState.Pressed
                    || m_mouse.XButton2 == ButtonState.Pressed))
                {
                    return 0;
                }
            }
            return -1;
        }

        public static bool PressedActivate(int i)
        {
            return PressedButton(i, Buttons.A);
        }

        public static bool PressedStart(int i)
        {
            return PressedButton(i, Buttons.Start);
        }

        public static bool PressedBackButton(int i)
        {
            return PressedButton(i, Buttons.Back);
        }

        public static bool PressedButton(int i, Buttons b)
        {
            // Every bit of b must be down now and not all of them last frame. With A|B, this fires
            // on the frame the second button goes down.
            return IsValid(i) && b != 0 && (m_buttons[i] & b) == b && (m_lastButtons[i] & b) != b;
        }

        public static bool HoldingButton(int i, Buttons b)
        {
            // For a combined mask, all of its bits must be held.
            return IsValid(i) && b != 0 && (m_buttons[i] & b) == b;
        }

        /// <summary>DPad up or left stick up, newly this frame.</summary>
        public static bool PressedUp(int i)
        {
            // Any one of the bits is enough, so either the DPad or the stick moves menus.
            return PressedDirection(i, Buttons.DPadUp | Buttons.LeftThumbstickUp);
        }

        public static bool PressedDown(int i)
        {
            return PressedDirection(i, Buttons.DPadDown | Buttons.LeftThumbstickDown);
        }

        public static bool PressedLeft(int i)
        {
            return PressedDirection(i, Buttons.DPadLeft | Buttons.LeftThumbstickLeft);
        }

        public static bool PressedRight(int i)
        {
            return PressedDirection(i, Buttons.DPadRight | Buttons.LeftThumbstickRight);
        }

        /// <summary>The left stick, Y up.</summary>
        public static Vector2 LeftStick(int i)
        {
            // An invalid index, including -1, gives zero.
            return IsValid(i) ? m_leftSticks[i] : Vector2.Zero;
        }

        /// <summary>The right stick, Y up.</summary>
        public static Vector2 RightStick(int i)
        {
            return IsValid(i) ? m_rightSticks[i] : Vector2.Zero;
        }

        public static bool KeyPressed(Keys key)
        {
            // Reads the keyboard directly, whatever pad is active.
            return m_keys.IsKeyDown(key) && m_lastKeys.IsKeyUp(key);
        }

        public static bool KeyHeld(Keys key)
        {
            return m_keys.IsKeyDown(key);
        }

        /// <summary>The mouse position in screen pixels.</summary>
        public static Vector2 CursorPosition()
        {
            // Raw window coordinates, untouched by the camera's position or zoom.
            return new Vector2(m_mouse.X, m_mouse.Y);
        }

        public static bool PressedLeftClick()
        {
            return m_mouse.LeftButton == ButtonState.Pressed && m_lastMouse.LeftButton == ButtonState.Released;
        }

        public static bool HoldingLeftClick()
        {
            return m_mouse.LeftButton == ButtonState.Pressed;
        }

        public static bool HoldingRightClick()
        {
            return m_mouse.RightButton == ButtonState.Pressed;
        }

        static bool IsValid(int i)
        {
            return i >= 0 && i < PadCount;
        }

        static bool PressedDirection(int i, Buttons any)
        {
            // Fires only when none of the bits was down last frame. Sliding from DPad up to stick
            // up while holding does not fire again.
            return IsValid(i) && (m_buttons[i] & any) != 0 && (m_lastButtons[i] & any) == 0;
        }

        static Buttons KeyButton(Keys key, Buttons button)
        {
            return m_keys.IsKeyDown(key) ? button : 0;
        }

        static Vector2 KeyStick(Keys up, Keys down, Keys left, Keys right)
        {
            // Opposite keys cancel: W and S together give a Y of 0. A diagonal gives (1, 1), which
            // is not normalised.
            Vector2 v = Vector2.Zero;
            if (m_keys.IsKeyDown(up))
            {
                v.Y += 1;
            }
            if (m_keys.IsKeyDown(down))
            {
                v.Y -= 1;
            }
            if (m_keys.IsKeyDown(left))
            {
                v.X -= 1;
            }
            if (m_keys.IsKeyDown(right))
            {
                v.X += 1;
            }
            return v;
        }

        static Buttons StickButtons(Vector2 stick, Buttons up, Buttons down, Buttons left, Buttons right)
        {
            Buttons buttons = 0;
            // The test is strict, so exactly 0.5 sets nothing. A stick at (0.6, 0.6) sets both up
            // and right.
            if (stick.Y > StickThreshold)
            {
                buttons |= up;
            }
            if (stick.Y < -StickThreshold)
            {
                buttons |= down;
            }
            if (stick.X < -StickThreshold)
            {
                buttons |= left;
            }
            if (stick.X > StickThreshold)
            {
                buttons |= right;
            }
            return buttons;
        }
    }
}
