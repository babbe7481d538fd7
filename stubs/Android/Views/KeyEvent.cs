// Stand-in for Mono.Android (not available here): Android.Views.KeyEvent. UnicodeChar is what the key types
// on a US layout, shifted when MetaState has ShiftOn (as Android's KeyCharacterMap gives it); 0 for keys
// that type nothing.
using System;

namespace Android.Views
{
    /// <summary>
    /// A key stroke.
    /// </summary>
    public class KeyEvent
    {
        #region Constants
        const string sDigits = "0123456789";
        const string sShiftedDigits = ")!@#$%^&*(";
        #endregion

        #region Constructors
        public KeyEvent(KeyEventActions action, Keycode code)
            : this(0, 0, action, code, 0, MetaKeyStates.None, 0, 0, 0)
        {
        }

        /// <summary>
        /// Only the action, key code, meta state and flags are kept; the times, repeat count,
        /// device id and scan code are dropped, whereas Android's KeyEvent stores them all.
        /// </summary>
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState, int deviceId, int scancode, KeyEventFlags flags)
        {
            Action = action;
            KeyCode = code;
            MetaState = metaState;
            Flags = flags;
        }
        #endregion

        #region Properties
        public KeyEventActions Action { get; private set; }
        public Keycode KeyCode { get; private set; }
        public MetaKeyStates MetaState { get; private set; }
        public KeyEventFlags Flags { get; private set; }

        /// <summary>
        /// The character the key types with the meta state, or 0.
        /// </summary>
        public int UnicodeChar
        {
            // Characters come from a fixed US layout and only ShiftOn is looked at, whereas
            // Android reads them from the device's KeyCharacterMap, where Caps Lock also counts.
            get
            {
                var bShift = MetaState.HasFlag(MetaKeyStates.ShiftOn);
                if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
                    return (bShift ? 'A' : 'a') + (KeyCode - Keycode.A);
                if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
                    return (bShift ? sShiftedDigits : sDigits)[KeyCode - Keycode.Num0];

                switch (KeyCode)
                {
                    case Keycode.Space: return ' ';
                    case Keycode.Enter: return '\n';
                    case Keycode.Tab: return '\t';
                    case Keycode.Star: return '*';
                    case Keycode.Pound: return '#';
                    case Keycode.At: return '@';
                    case Keycode.Plus: return '+';
                    case Keycode.Comma: return bShift ? '<' : ',';
                    case Keycode.Period: return bShift ? '>' : '.';
                    case Keycode.Grave: return bShift ? '~' : '`';
                    case Keycode.Minus: return bShift ? '_' : '-';
                    case Keycode.Equals: return bShift ? '+' : '=';
                    case Keycode.LeftBracket: return bShift ? '{' : '[';
                    case Keycode.RightBracket: return bShift ? '}' : ']';
                    case Keycode.Backslash: return bShift ? '|' : '\\';
                    case Keycode.Semicolon: return bShift ? ':' : ';';
                    case Keycode.Apostrophe: return bShift ? '"' : '\'';
                    case Keycode.Slash: return bShift ? '?' : '/';
                    default: return 0;
                }
            }
        }
        #endregion
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    [Flags]
    public enum KeyEventFlags
    {
        /// <summary>
        /// The key comes from the soft (on-screen) keyboard.
        /// </summary>
        SoftKeyboard = 2
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        ShiftLeftOn = 64
    }
}
