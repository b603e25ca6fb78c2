/*
 * Polls the XNA mouse, keyboard and four gamepads once per Update call and keeps a current and a
 * previous snapshot of each, so that the query methods can report both held buttons and the frames
 * on which a button changed. Gamepad, mouse-button, wheel and key inputs are all addressed through
 * one ControllerButton value and resolved by GetButton against whichever snapshot is asked for.
 * Update must run once per frame before any query, since WasPressed and WasReleased compare the
 * current snapshot with the one from the previous Update. While WindowActive is false, mouse
 * buttons and keys read as released, and the cursor is never moved.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Melveren
{
    /// <summary>
    /// Unifies gamepad, mouse and keyboard inputs under one set of values; None matches no case in
    /// GetButton and so always reads as not down.
    /// </summary>
    public enum ControllerButton
    {
        None, // 0

        A, // 1
        B, // 2
        X, // 3
        Y, // 4

        PadLeft, // 5
        PadRight, // 6
        PadUp, // 7
        PadDown, // 8

        LB, // 9
        RB, // 10
        LT, // 11
        RT, // 12

        Back, // 13
        Start, // 14
        LeftStick, // 15
        RightStick, // 16
        LeftStickLeft, // 17
        LeftStickRight, // 18
        LeftStickUp, // 19
        LeftStickDown, // 20
        RightStickLeft, // 21
        RightStickRight, // 22
        RightStickUp, // 23
        RightStickDown, // 24

        MouseLeft, // 25
        MouseRight, // 26
        MouseWheelUp, // 27
        MouseWheelDown, // 28

        KeyEsc, // 29
        KeySpace, // 30
    }

    public class Controller
    {
        // Current and prior gamepad state (one for each gamepad)
        private GamePadState[] m_last_state = new GamePadState[4];
        private GamePadState[] m_cur_state = new GamePadState[4];

        // Left joystick (largest value coerced from all controllers)
        private Vector2 m_left_stick = Vector2.Zero;
        /// <summary>
        /// Combined across all four pads in Update: pad 0 seeds the value and a later pad replaces
        /// it only if its stick is strictly longer.
        /// </summary>
        public Vector2 LeftStick { get { return m_left_stick; } }

        // Right joystick (largest value coerced from all controllers)
        private Vector2 m_right_stick = Vector2.Zero;
        public Vector2 RightStick { get { return m_right_stick; } }

        // Mouse position, scaled by MousePosScale
        public Vector2 MousePos
        {
            // Example: raw position (640, 360) with MousePosScale (0.5, 0.5) gives (320, 180).
            // During drag mode this stays at the position from before dragging began, because
            // Update stops refreshing m_mouse_pos.
            get { return m_mouse_pos * m_mouse_scale; }
        }

        public Vector2 UnscaledMousePos { get { return m_mouse_pos; } }

        Vector2 m_mouse_pos = Vector2.Zero;

        Vector2 m_mouse_scale = new Vector2( 1, 1 );
        public Vector2 MousePosScale { get { return m_mouse_scale; } set { m_mouse_scale = value; } }

        // Mouse drag mode
        bool m_mouse_drag_mode;
        public bool MouseDragMode
        {
            get { return m_mouse_drag_mode; }
            set
            {
                // Acts only on an actual change, so setting the same value again neither resets
                // the drag amount nor moves the cursor.
                if ( m_mouse_drag_mode != value )
                {
                    m_mouse_drag_mode = value;
                    m_mouse_drag = Vector2.Zero;
                    if ( m_mouse_drag_mode )
                    {
                        if ( WindowActive )
                        {
                            // Parks the cursor at the fixed drag point so the next Update measures
                            // movement from there.
                            Mouse.SetPosition( ( int )DragCursorPosition.X, ( int )DragCursorPosition.Y );
                        }
                    }
                    else
                    {
                        if ( WindowActive )
                        {
                            // Puts the cursor back where it was when dragging began, since
                            // m_mouse_pos was frozen for the whole drag.
                            Mouse.SetPosition( ( int )m_mouse_pos.X, ( int )m_mouse_pos.Y );
                        }
                    }
                }
            }
        }

        // Mouse drag amount
        Vector2 m_mouse_drag = Vector2.Zero;
        public Vector2 MouseDragAmount { get { return m_mouse_drag; } }

        // mouse and key states
        MouseButtonState m_mouse_buttons_last, m_mouse_buttons;
        KeyStates m_keys_last, m_keys;

        // Window state
        bool m_window_active;
        public bool WindowActive { get { return m_window_active; } set { m_window_active = value; } }

        /// <summary>
        /// Initializes the controller class. Input will be retrieved from the system (i.e. when
        /// the player press a button ... etc)
        /// </summary>
        public Controller()
        {
            for ( int i = 0; i < 4; i++ )
            {
                this.m_last_state[ i ] = new GamePadState();
                this.m_cur_state[ i ] = new GamePadState();
            }
        }

        /// <summary>
        /// Updates the previous state and the current state
        /// </summary>
        public void Update()
        {
            // update mouse
            MouseState mouse_state = Mouse.GetState();
            Vector2 new_pos = new Vector2( mouse_state.X, mouse_state.Y );
            if ( MouseDragMode )
            {
                // Movement is measured from the parked point, then the cursor is parked again, so
                // this is a per-frame offset, not a running total. Example: a cursor read at (105,
                // 98) gives a drag of (5, -2). When the window is inactive the cursor is not
                // re-parked, so the offset is taken from wherever the cursor lies.
                m_mouse_drag = new_pos - DragCursorPosition;
                if ( WindowActive )
                    Mouse.SetPosition( ( int )DragCursorPosition.X, ( int )DragCursorPosition.Y );
            }
            else
            {
                m_mouse_pos = new_pos;
                m_mouse_drag = Vector2.Zero;
            }

            // The previous wheel reading must be captured before m_mouse_buttons is overwritten,
            // because up/down are derived by comparing against it.
            int last_wheel_val = m_mouse_buttons.wheel_value;
            m_mouse_buttons_last = m_mouse_buttons;
            if ( WindowActive )
            {
                m_mouse_buttons.left = mouse_state.LeftButton;
                m_mouse_buttons.right = mouse_state.RightButton;
                // The scroll wheel reports a running total, so a scroll is any change since the
                // last Update. Example: 120 then 240 sets wheel_up for that one frame, and an
                // unchanged 240 on the next frame clears both flags.
                m_mouse_buttons.wheel_up = mouse_state.ScrollWheelValue > last_wheel_val;
                m_mouse_buttons.wheel_down = mouse_state.ScrollWheelValue < last_wheel_val;
                m_mouse_buttons.wheel_value = mouse_state.ScrollWheelValue;
            }
            else
            {
                m_mouse_buttons.left = ButtonState.Released;
                m_mouse_buttons.right = ButtonState.Released;
                m_mouse_buttons.wheel_up = false;
                m_mouse_buttons.wheel_down = false;
                // Tracking the total even while inactive keeps scrolling done in another window
                // from showing up as a wheel event once focus returns.
                m_mouse_buttons.wheel_value = mouse_state.ScrollWheelValue; // hold scroll state
            }

            // update keyboard
            KeyboardState keyboard_state = Keyboard.GetState();
            m_keys_last = m_keys;
            {
                // Keys read as up while the window is inactive, so leaving the window with a key
                // held yields a WasReleased on the next frame.
                m_keys.esc = WindowActive ? keyboard_state.IsKeyDown( Keys.Escape ) : false;
                m_keys.space = WindowActive ? keyboard_state.IsKeyDown( Keys.Space ) : false;
            }

            // update pads
            for ( int i = 0; i < 4; i++ )
            {
                // store old states
                m_last_state[ i ] = m_cur_state[ i ];

                // retrieve new ones
                m_cur_state[ i ] = GamePad.GetState( ( PlayerIndex )i );

                // get stick values
                Vector2 left = m_cur_state[ i ].ThumbSticks.Left;
                Vector2 right = m_cur_state[ i ].ThumbSticks.Right;

                // player one sets the starting left stick / right stick
                if ( i == 0 )
                {
                    // Pad 0 always seeds the combined value, even at zero length, so last frame's
                    // stick value never carries over.
                    m_left_stick = left;
                    m_right_stick = right;
                }
                else
                {
                    // out of all the controllers, we care about the maximimum length of a joystick
                    if ( left.LengthSquared() > m_left_stick.LengthSquared() )
                        m_left_stick = left;
                    // Comparing squared lengths ranks magnitudes without a square root. Example:
                    // pad 0 at (0.2, 0) and pad 1 at (0, -0.9) give (0, -0.9); on a tie the
                    // earlier pad is kept.
                    if ( right.LengthSquared() > m_right_stick.LengthSquared() )
                        m_right_stick = right;
                }
            }
        }

        #region public IsDown / IsUp / WasDown / WasUp / WasPressed / WasReleased

        /// <summary>
        /// Returns true if the button (in any way) has been pressed, including controllers, dpads,
        /// joysticks
        /// </summary>
        public bool IsDown( ControllerButton button )
        {
            // since technically could be multiple controllers we'll check'em all!
            for ( int i = 0; i < 4; i++ )
            {
                // Mouse and key states are the same on every pass, so a mouse or key input that is
                // down returns true on the first pass, while a gamepad input needs only one of the
                // four pads.
                if ( GetButton( ref this.m_cur_state[ i ], ref m_mouse_buttons, ref m_keys, button ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsUp( ControllerButton button )
        {
            return !IsDown( button );
        }

        public bool WasDown( ControllerButton button )
        {
            for ( int i = 0; i < 4; i++ )
            {
                // Same search as IsDown, but against the snapshots saved at the start of the last
                // Update.
                if ( GetButton( ref this.m_last_state[ i ], ref m_mouse_buttons_last, ref m_keys_last, button ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool WasUp( ControllerButton button )
        {
            return !WasDown( button );
        }

        public bool WasPressed( ControllerButton button )
        {
            // The button counts as down if any source has it down. If pad 1 is already holding A,
            // pressing A on pad 2 does not register as a new press.
            return IsDown( button ) && WasUp( button );
        }

        public bool WasReleased( ControllerButton button )
        {
            return IsUp( button ) && WasDown( button );
        }

        #endregion

        #region Internal helpers - Get current/past states, convert button enum to actual button, etc

        /// <summary>
        /// Returns true or false if the ControllerButton state is active
        /// </summary>
        private bool GetButton( ref GamePadState state, ref MouseButtonState mb_state, ref KeyStates key_state, ControllerButton button )
        {
            // The state structs are passed by ref, so no copy is made per call. IsDown passes the
            // current snapshots and WasDown the previous ones, which lets one mapping serve both.
            switch ( button )
            {
                case ControllerButton.A:
                    return state.Buttons.A == ButtonState.Pressed;
                case ControllerButton.B:
                    return state.Buttons.B == ButtonState.Pressed;
                case ControllerButton.X:
                    return state.Buttons.X == ButtonState.Pressed;
                case ControllerButton.Y:
                    return state.Buttons.Y == ButtonState.Pressed;
                case ControllerButton.PadLeft:
                    return state.DPad.Left == ButtonState.Pressed;
                case ControllerButton.PadRight:
                    return state.DPad.Right == ButtonState.Pressed;
                case ControllerButton.PadUp:
                    return state.DPad.Up == ButtonState.Pressed;
                case ControllerButton.PadDown:
                    return state.DPad.Down == ButtonState.Pressed;
                case ControllerButton.LB:
                    return state.Buttons.LeftShoulder == ButtonState.Pressed;
                case ControllerButton.RB:
                    return state.Buttons.RightShoulder == ButtonState.Pressed;
                case ControllerButton.LT:
                    // Analog triggers count as pressed from half travel upward.
                    return state.Triggers.Left >= 0.5f;
                case ControllerButton.RT:
                    return state.Triggers.Right >= 0.5f;
                case ControllerButton.Back:
                    return state.Buttons.Back == ButtonState.Pressed;
                case ControllerButton.Start:
                    return state.Buttons.Start == ButtonState.Pressed;
                case ControllerButton.LeftStick:
                    return state.Buttons.LeftStick == ButtonState.Pressed;
                case ControllerButton.RightStick:
                    return state.Buttons.RightStick == ButtonState.Pressed;
                case ControllerButton.LeftStickLeft:
                    // Each stick direction uses the same 0.5 threshold on one axis. Example: a
                    // left stick at (-0.6, 0.55) reads as both LeftStickLeft and LeftStickUp.
                    return state.ThumbSticks.Left.X <= -0.5f;
                case ControllerButton.LeftStickRight:
                    return state.ThumbSticks.Left.X >= 0.5f;
                case ControllerButton.LeftStickUp:
                    return state.ThumbSticks.Left.Y >= 0.5f;
                case ControllerButton.LeftStickDown:
                    return state.ThumbSticks.Left.Y <= -0.5f;
                case ControllerButton.RightStickLeft:
                    return state.ThumbSticks.Right.X <= -0.5f;
                case ControllerButton.RightStickRight:
                    return state.ThumbSticks.Right.X >= 0.5f;
                case ControllerButton.RightStickUp:
                    return state.ThumbSticks.Right.Y >= 0.5f;
                case ControllerButton.RightStickDown:
                    return state.ThumbSticks.Right.Y <= -0.5f;
                case ControllerButton.MouseLeft:
                    return mb_state.left == ButtonState.Pressed;
                case ControllerButton.MouseRight:
                    return mb_state.right == ButtonState.Pressed;
                case ControllerButton.MouseWheelUp:
                    return mb_state.wheel_up == true;
                case ControllerButton.MouseWheelDown:
                    return mb_state.wheel_down == true;
                case ControllerButton.KeyEsc:
                    return key_state.esc == true;
                case ControllerButton.KeySpace:
                    return key_state.space == true;
            }

            return false;
        }

        /// <summary>
        /// Static, so every Controller parks the cursor at the same window point during drag mode.
        /// </summary>
        private static Vector2 DragCursorPosition = new Vector2( 100, 100 );

        #endregion

        #region xbox 360 workaround

        /// <summary>
        /// Prevents 30 *!@$%* warnings issued when building for xbox 360
        /// </summary>
        struct MouseButtonState
        {
            /// <summary>
            /// wheel_up and wheel_down are flags for a single frame, while wheel_value holds the
            /// last raw running wheel total that they are compared against.
            /// </summary>
            public ButtonState left;
            public ButtonState right;
            public bool wheel_up, wheel_down;
            public int wheel_value;

            // prevents 30 warnings per file that uses this struct
            void PreventWarningsOnXbox360Build()
            {
                left = right = ButtonState.Released;
                wheel_up = wheel_down = false;
                wheel_value = 0;
            }
        }

        /// <summary>
        /// Prevents 60 *!@$%* warnings issued when building for xbox 360
        /// </summary>
        struct KeyStates
        {
            /// <summary>
            /// Only Escape and Space are tracked; other keys cannot be queried through
            /// ControllerButton.
            /// </summary>
            public bool esc, space;

            void PreventWarningsOnXbox360Build()
            {
                esc = space = false;
            }
        }
        #endregion
    }
}
