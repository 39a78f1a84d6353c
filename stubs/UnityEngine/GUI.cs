// Stand-in for UnityEngine.GUI (immediate-mode GUI, called from OnGUI once a frame by the player
// loop): nothing is drawn; a Button answers true in the frame of a left mouse click inside its
// rectangle. GUI rectangles are in pixels with y down from the top of the screen, while
// Input.mousePosition has y up from the bottom.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return false;
            }
            Vector3 mouse = Input.mousePosition;
            return position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }
    }
}
