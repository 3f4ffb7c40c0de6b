// Stand-in for the Unity engine: a plain one, only what FrostConsole calls. The host (the example
// program or the tests) presses keys and fills the clipboard through the statics below.
namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object exists) => exists is not null;
    }

    public class MonoBehaviour : Object
    {
    }

    public enum KeyCode
    {
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9
    }

    public static class Input
    {
        // The key that is down in the current frame, set by the host.
        public static KeyCode? Pressed;

        public static bool GetKeyDown(KeyCode key) => key == Pressed;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
