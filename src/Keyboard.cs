/*
 * Reads the current state of one key through the Win32 GetKeyState call and reports whether it is
 * held down or toggled on. The raw short is decoded into a small flag set, and each public method
 * tests one flag of it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExGPG
{
    public static class Keyboard
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern short GetKeyState(int keyCode);

        [Flags]
        private enum KeyStates
        {
            None = 0,
            Down = 1,
            Toggled = 2
        }

        private static KeyStates GetKeyState(Keys key)
        {
            KeyStates state = KeyStates.None;

            short retVal = GetKeyState((int)key);

            // The high bit of the returned short marks the key as down. Masking with the int
            // 0x8000 still works because sign extension keeps that bit: a result of -32768 becomes
            // 0xFFFF8000, and masking leaves 0x8000.
            if ((retVal & 0x8000) == 0x8000)
                state |= KeyStates.Down;

            // The low bit holds the toggle state, which for a key such as Caps Lock means it is
            // switched on.
            if ((retVal & 1) == 1)
                state |= KeyStates.Toggled;

            return state;
        }

        /// <summary>
        /// Checks if a key is down/pressed.
        /// </summary>
        /// <param name="key">The <see cref="System.Windows.Forms.Keys">Keys</see> enumeration key/code.</param>
        /// <returns><c>true</c> if the key is down/pressed, otherwise <c>false</c>.</returns>
        public static bool IsKeyDown(Keys key)
        {
            return KeyStates.Down == (GetKeyState(key) & KeyStates.Down);
        }

        public static bool IsKeyToggled(Keys key)
        {
            return KeyStates.Toggled == (GetKeyState(key) & KeyStates.Toggled);
        }
    }
}
