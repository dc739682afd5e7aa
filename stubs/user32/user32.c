/* Stand-in for user32.dll's GetKeyState, which Keyboard.cs calls and Mono doesn't have: reads the
 * X server's key state for the Windows virtual-key codes that the add-in asks (left and right Ctrl).
 * Built as libuser32.so, which Mono loads for "user32.dll". */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static KeySym keysym_of(int virtual_key)
{
    switch (virtual_key) {
    case 0xA2: return XK_Control_L;
    case 0xA3: return XK_Control_R;
    default: return NoSymbol;
    }
}

short GetKeyState(int virtual_key)
{
    static Display *display;
    char keys[32];
    KeySym symbol = keysym_of(virtual_key);
    KeyCode code;

    if (symbol == NoSymbol || (!display && !(display = XOpenDisplay(NULL))))
        return 0;
    code = XKeysymToKeycode(display, symbol);
    XQueryKeymap(display, keys);
    return (keys[code / 8] & (1 << (code % 8))) ? (short)0x8000 : 0;
}
