// Stand-in for the CnControls plug-in: the on-screen joystick. The host holds the stick by setting the axes.
using UnityEngine;

namespace CnControls
{
    public class VirtualAxis
    {
        public float Value;
    }

    public class SimpleJoystick : MonoBehaviour
    {
        public VirtualAxis HorizintalAxis = new VirtualAxis();
        public VirtualAxis VerticalAxis = new VirtualAxis();

        // Puts the stick back on its base.
        public void resetBase()
        {
            HorizintalAxis.Value = 0;
            VerticalAxis.Value = 0;
        }
    }
}
