using Magic.Visual;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The visual helpers that rooms and prefabs hold beside their elements: a zip line's cable, the
    /// player's tether to its hand, a
    /// blinking lamp, a tuft of grass whose blades come one a frame and each vary, a flash that
    /// fades out, a label kept at its height, a notice's cut-out mask, a moving object's trail.
    /// </summary>
    public static class WorldVisuals
    {
        public const string HandBone = "Hand";

        /// <summary>A line drawn from the object to the end, kept on them as they move.</summary>
        public static AdaptLineRenderer Cable(GameObject from, Transform to)
        {
            GameObject line = WorldMore.Child("Cable", from);
            AdaptLineRenderer cable = line.AddComponent<AdaptLineRenderer>();
            cable.lineRenderer = line.AddComponent<LineRenderer>();
            cable.start = from.transform;
            cable.end = to;
            return cable;
        }

        /// <summary>A line from the object to a bone of the skeleton's current renderer (the bone made there), following its moves.</summary>
        public static AdaptLineRendererToBone Tether(GameObject from, ControllerAnimation skeleton, string bone)
        {
            GameObject hand = WorldMore.Child(bone, skeleton.GetCurrentRendererObject());
            hand.transform.localPosition = new Vector3(0.4f, 1f, 0f);
            GameObject line = WorldMore.Child("Tether", from);
            AdaptLineRendererToBone tether = line.AddComponent<AdaptLineRendererToBone>();
            tether.lineRenderer = line.AddComponent<LineRenderer>();
            tether.start = from.transform;
            tether.skeletonToFollow = skeleton;
            tether.boneName = bone;
            return tether;
        }

        /// <summary>A lamp that may flicker: every rate seconds its light and its dark part may swap.</summary>
        public static BlinkLight Lamp(Vector3 position, float rate)
        {
            GameObject root = new GameObject("Lamp");
            root.transform.position = position;
            BlinkLight lamp = root.AddComponent<BlinkLight>();
            lamp.ONs = new[] { WorldMore.Child("Light", root) };
            lamp.OFFs = new[] { WorldMore.Child("Dark", root) };
            lamp.rate = rate;
            return lamp;
        }

        /// <summary>A tuft of blades, each flipped, sized and shaded at random, that come out one a frame.</summary>
        public static RandomizeSpriteRenderer Grass(Vector3 position, int blades)
        {
            GameObject root = new GameObject("Grass");
            root.transform.position = position;
            root.AddComponent<EnableEachChild>();
            RandomizeSpriteRenderer grass = root.AddComponent<RandomizeSpriteRenderer>();
            grass.spriteRenderers = new SpriteRenderer[blades];
            for (int i = 0; i < blades; i++)
            {
                GameObject blade = WorldMore.Child("Blade" + i, root);
                blade.transform.localPosition = new Vector3(0.3f * i, 0f, 0f);
                blade.SetActive(false);
                grass.spriteRenderers[i] = blade.AddComponent<SpriteRenderer>();
            }
            return grass;
        }

        /// <summary>A flash on the object that runs through its colours for duration seconds, then goes off.</summary>
        public static LightEmitterFx Flash(GameObject holder, float duration)
        {
            GameObject flash = WorldMore.Child("Flash", holder);
            LightEmitterFx fx = flash.AddComponent<LightEmitterFx>();
            fx.renderer = flash.AddComponent<SpriteRenderer>();
            fx.duration = duration;
            fx.colorAnimation = new Gradient();
            return fx;
        }

        /// <summary>Keeps the object at a height whatever moves its parent.</summary>
        public static FixWorldPositionBehaviour KeptAtHeight(GameObject holder, float y)
        {
            FixWorldPositionBehaviour fix = holder.AddComponent<FixWorldPositionBehaviour>();
            fix.fixYPosition = true;
            fix.yPos = y;
            return fix;
        }

        /// <summary>An image under parent that cuts its shape out of what it masks.</summary>
        public static CutoutMaskUI CutoutMask(Transform parent)
        {
            return FirstScene.UI("CutoutMask", parent).AddComponent<CutoutMaskUI>();
        }

        /// <summary>
        /// A moving object's trail while it is seen: ghosts of its sprite along its way, as many as its
        /// speed asks, turned the way it goes.
        /// </summary>
        public static MotionEffects Trail(GameObject moving, int ghosts)
        {
            MotionEffects motion = moving.AddComponent<MotionEffects>();
            motion.rendererVisible = moving.AddComponent<SpriteRenderer>();
            MotionBlurObject blur = moving.AddComponent<MotionBlurObject>();
            blur.minPositionDelta = 10f;
            blur.spriteColor = Color.white;
            blur.ghosts = new SpriteRenderer[ghosts];
            MotionOrientation orientation = moving.AddComponent<MotionOrientation>();
            orientation.ghosts = new Transform[ghosts];
            orientation.renderers = new Renderer[ghosts];
            for (int i = 0; i < ghosts; i++)
            {
                blur.ghosts[i] = WorldMore.Child("Ghost" + i, moving).AddComponent<SpriteRenderer>();
                orientation.ghosts[i] = blur.ghosts[i].transform;
                orientation.renderers[i] = blur.ghosts[i];
            }
            motion.motionEffectComponents = new MotionEffects.MotionEffectComponent[] { blur, orientation };
            return motion;
        }
    }
}
