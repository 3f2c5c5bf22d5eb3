/*
 * Checks two scene behaviours after Start. The room's view button switches its sprite and tooltip
 * once a headset connects. An object's outline moves only that object onto the OverUI layer and
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The room's view button and the outline of a picked object, in the player's scene.</summary>
    public class ViewTests : SceneTest
    {
        [Fact]
        public void TheViewButtonOffersFirstPersonUntilAHeadsetConnects()
        {
            Start();
            var button = Scene.Find("UIVRButtonImageController").GetComponent<UIVRButtonImageController>();
            // With no headset connected, the button shows the first-person sprite and tooltip.
            Assert.Equal("FirstPerson", button.GetComponent<Image>().sprite.name);
            Assert.Equal("First person view", button.tooltipController.tooltipText);

            // The switch is checked right after the device connects, with no frames passing in
            // between.
            InputDevices.SimulateDeviceConnected("Headset");
            Assert.Equal("VR", button.GetComponent<Image>().sprite.name);
            Assert.Equal("VR view", button.tooltipController.tooltipText);
        }

        [Fact]
        public void TheOutlineMovesOnlyTheObjectOverTheUiAndBack()
        {
            Start();
            // Both objects start on layer 3, so the child can show whether the layer change
            // reaches children.
            var picked = new GameObject("Chair") { layer = 3 };
            var leg = new GameObject("Leg") { layer = 3 };
            leg.transform.SetParent(picked.transform);
            var glow = picked.AddComponent<GlowObjectCmd>();

            glow.SetOutlineColor(true);
            // Turning the outline on moves only the root to OverUI. The child leg stays on layer
            // 3.
            Assert.Equal(LayerMask.NameToLayer("OverUI"), picked.layer);
            Assert.Equal(3, leg.layer);
            // Turning the outline off returns the root to its earlier layer, 3.
            glow.SetOutlineColor(false);
            Assert.Equal(3, picked.layer);
        }
    }
}
