// Stand-in for the Spine runtime (Spine and Spine.Unity): there is no skeleton data and nothing is drawn.
// The skeleton records the skin that was set and each slot's colour; a slot is made on its first FindSlot.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Slot
    {
        public Color color = Color.white;

        public void SetColor(Color color)
        {
            this.color = color;
        }
    }

    public class Skeleton
    {
        public string skinName = "default";
        Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        public Slot FindSlot(string slotName)
        {
            if (!slots.ContainsKey(slotName))
                slots[slotName] = new Slot();
            return slots[slotName];
        }

        public void SetSkin(string skinName)
        {
            this.skinName = skinName;
        }

        public void SetToSetupPose()
        {
            foreach (Slot slot in slots.Values)
                slot.color = Color.white;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public Skeleton Skeleton = new Skeleton();
    }
}
