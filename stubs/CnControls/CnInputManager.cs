// Stand-in for CnControls' input manager: GetAxisRaw reads what the host's touch joystick set.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxisRaw(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>The host's joystick: sets an axis ("Horizontal", "Vertical") to -1..1.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
    }
}
