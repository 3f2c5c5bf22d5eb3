// Stand-in for the host's part: the view button of the room (VR or first person) and the
// renderer's outline and reflection parts in the scene.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Scene
    {
        static void AreaView()
        {
            Screens.Add(("UIVRButtonImageController", Show.Always, null, null));
            // The renderer's parts: they run on the stand-in's holders and draw nothing.
            Screens.Add(("GlowComposite", Show.Always, null, null));
            Screens.Add(("ReflectionsRendering", Show.Always, null, null));
            // The probe follows the room's camera.
            Wire<ReflectionsRendering>((s, r) =>
            {
                UnityEngine.Object.DestroyImmediate(r.reflectionPoint);
                r.reflectionPoint = s.Get<DORRATEC.RoomManager>().mainCamera.gameObject;
            });
            Wire<UIVRButtonImageController>((s, b) =>
            {
                b.gameObject.AddComponent<Image>();
                b.vrButtonSprite = Blank("VR");
                b.fpvButtonSprite = Blank("FirstPerson");
                b.vrTooltipText = "VR view";
                b.fpvTooltipText = "First person view";
            });
        }

        /// <summary>A blank placeholder sprite (the art is not in the sources).</summary>
        static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
