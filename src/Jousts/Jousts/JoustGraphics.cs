/*
 * Restyles vulture drawing for the Joust. It appends a triangle needle and two layers of back
 * feathers after the base sprites. It also hides the mask, head, tusks, shields, appendages and
 * the first four feathers of each wing, and it shrinks the body. InitiateSprites extends the
 * sprite array and creates the extra sprites. DrawSprites draws the base vulture, then lays the
 * needle along the Joust's needleDir and fans the back feathers around the body sprite. lerpedVelX
 * carries smoothed horizontal speed from frame to frame to tilt those feathers.
 */
using System;
using UnityEngine;
using RWCustom;
namespace Jousts;


public class JoustGraphics : VultureGraphics {
    /// <summary>
    /// Recasts the base owner so needleDir and mainBodyChunk can be read. The cast yields null for
    /// any owner that isn't a Joust.
    /// </summary>
    public Joust vulture { get { return base.vulture as Joust; } }
    /// <summary>
    /// Taking T as base.TotalSprites, the needle is at T, the back feathers are at T+1 to T+8 and
    /// their colour layers at T+9 to T+16. That makes 17 added sprites with the default 8 feathers.
    /// </summary>
    public int Needle { get { return base.TotalSprites; } }
    public int TotalAddedSprites { get { return 1 + (totalBackFeathers + totalBackFeathers); } }
    public int totalBackFeathers = 8;
    private float lerpedVelX = 0f;

    public JoustGraphics(Joust owner) : base(owner) {
        // Shifts the inherited main hue by 0.5.
        ColorA.hue += 0.5f;
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) {
        base.InitiateSprites(sLeaser, rCam);
        // TotalSprites is still the base count at this point, so the resize appends exactly
        // TotalAddedSprites slots.
        Array.Resize(ref sLeaser.sprites, TotalSprites + TotalAddedSprites);

        // A one-segment long mesh with per-vertex colours, reshaped each frame by DrawNeedle.
        sLeaser.sprites[Needle] = TriangleMesh.MakeLongMesh(1, false, true);
        sLeaser.sprites[Needle].color = Color.white;

        for (int i = 0; i < totalBackFeathers; i++) {
            sLeaser.sprites[BackFeatherSprite(i)] = new FSprite("KrakenFeather", true);
            sLeaser.sprites[BackFeatherColorSprite(i)] = new FSprite("KrakenFeatherColor", true);

            sLeaser.sprites[BackFeatherSprite(i)].color = palette.blackColor;
            sLeaser.sprites[BackFeatherColorSprite(i)].color = ColorA.rgb;

            sLeaser.sprites[BackFeatherSprite(i)].scale = 0.5f;
            sLeaser.sprites[BackFeatherColorSprite(i)].scale = 0.5f;

            // Each pair of feathers shares an odd index: i 0 and 1 use 1, and i 6 and 7 use 7.
            // This keeps the two sides of each pair matched.
            int feather = i % 2 == 0 ? i + 1 : i;
            // A negative scaleY flips the feather. Feather 1 gets -0.5 + 0.5*1/8 = -0.4375 and
            // feather 7 gets -0.0625, so the pairs set at smaller angles are the longest.
            sLeaser.sprites[BackFeatherSprite(i)].scaleY = Mathf.Lerp(-0.5f, 0f, feather / (float)totalBackFeathers);
            sLeaser.sprites[BackFeatherColorSprite(i)].scaleY = Mathf.Lerp(-0.5f, 0f, feather / (float)totalBackFeathers);
            
            // Anchored at the top edge, so each feather hangs from the point DrawBackFeathers
            // gives it.
            sLeaser.sprites[BackFeatherSprite(i)].anchorY = 1f;
            sLeaser.sprites[BackFeatherColorSprite(i)].anchorY = 1f;

            sLeaser.sprites[BackFeatherSprite(i)].RemoveFromContainer();
            sLeaser.sprites[BackFeatherColorSprite(i)].RemoveFromContainer();

            // These sprites start in Midground. The AddToContainer hook moves them to Background
            // only when it is called with the full-length array.
            rCam.ReturnFContainer("Midground").AddChild(sLeaser.sprites[BackFeatherSprite(i)]);
            rCam.ReturnFContainer("Midground").AddChild(sLeaser.sprites[BackFeatherColorSprite(i)]);
        }
    }

    public int BackFeatherSprite(int i) {
        if (i > totalBackFeathers) throw new IndexOutOfRangeException();
        return Needle + (i + 1);
    }
    public int BackFeatherColorSprite(int i) {
        if (i > totalBackFeathers) throw new IndexOutOfRangeException();
        return Needle + totalBackFeathers + (i + 1);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);

        DrawNeedle(sLeaser, rCam, timeStacker, camPos);
        DrawBackFeathers(sLeaser, rCam, timeStacker, camPos);

        // This line runs after DrawBackFeathers, so the feathers tilt by last frame's value. It
        // moves 5% toward the main chunk's x velocity per frame.
        lerpedVelX = Mathf.Lerp(lerpedVelX, vulture.mainBodyChunk.vel.x, 0.05f);

        sLeaser.sprites[MaskSprite].isVisible = false;

        sLeaser.sprites[BodySprite].scale = 0.75f;
        if (!shadowMode) {
            for (int i = 0; i < totalBackFeathers; i++) {
                int feather = i % 2 == 0 ? i + 1 : i;
                sLeaser.sprites[BackFeatherSprite(i)].color = palette.blackColor;
                // Colour runs from near white on the first pair toward ColorA as the shared index
                // grows relative to feathersPerWing.
                sLeaser.sprites[BackFeatherColorSprite(i)].color = Color.Lerp(Color.white, ColorA.rgb, (float)feather / feathersPerWing);
            }
        }

        for (int side = 0; side < vulture.tentacles.Length; side++) {
            for (int f = 0; f < feathersPerWing; f++) {
                // Wing feathers grow from scaleY 0 at the root toward 0.5 at the tip.
                float scaleY = Mathf.Lerp(0f, 0.5f, (float)f / feathersPerWing);
                sLeaser.sprites[FeatherSprite(side, f)].scaleY = scaleY;
                sLeaser.sprites[FeatherColorSprite(side, f)].scaleY = scaleY;

                if (!shadowMode) {
                    sLeaser.sprites[FeatherColorSprite(side, f)].color = Color.Lerp(Color.white, ColorA.rgb, (float)f / feathersPerWing);
                }
            }
        }
        for (int i = 0; i < 2; i++) {
            sLeaser.sprites[BackShieldSprite(i)].isVisible = false;
            sLeaser.sprites[FrontShieldSprite(i)].isVisible = false;
            sLeaser.sprites[AppendageSprite(i)].isVisible = false;
        }

        if (!shadowMode) {
            sLeaser.sprites[EyesSprite].color = palette.blackColor;
        }
        ((FFacetElementNode)sLeaser.sprites[EyesSprite]).element = Futile.atlasManager.GetElementWithName("Circle20");
        sLeaser.sprites[EyesSprite].scale = 0.8f;

        for (int i = 0; i < tusks.Length; i++) {
            sLeaser.sprites[TuskSprite(i)].isVisible = false;
        }

        sLeaser.sprites[HeadSprite].isVisible = false;

        // Hides the first four feathers on each wing, which are the ones given the smallest scaleY
        // above.
        for (int i = 0; i < 4; i++) {
            sLeaser.sprites[FeatherSprite(0, i)].isVisible = false;
            sLeaser.sprites[FeatherSprite(1, i)].isVisible = false;
            sLeaser.sprites[FeatherColorSprite(0, i)].isVisible = false;
            sLeaser.sprites[FeatherColorSprite(1, i)].isVisible = false;
        }
    }

    public void DrawNeedle(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
        // In shadow mode the needle is hidden and its vertices are left unmoved.
        if (shadowMode) {
            sLeaser.sprites[Needle].isVisible = false;
            return;
        }
        // The needle is based at the eye sprite because the head sprite is hidden.
        sLeaser.sprites[Needle].SetPosition(sLeaser.sprites[EyesSprite].GetPosition());
        HSLColor color = ColorA;
        // Only vertex 0 gets this lighter version of ColorA. Vertex 0 is the tip, placed 40 units
        // along needleDir to match the physics trace. Vertices 1 and 2 sit 2 units to either side
        // at right angles, so the base is 4 units wide.
        color.lightness = 0.9f;
        (sLeaser.sprites[Needle] as TriangleMesh).verticeColors[0] = color.rgb;
        (sLeaser.sprites[Needle] as TriangleMesh).MoveVertice(0, Custom.DegToVec(vulture.needleDir) * Joust.needleLength);
        (sLeaser.sprites[Needle] as TriangleMesh).MoveVertice(1, Custom.DegToVec(vulture.needleDir - 90f) * 2f);
        (sLeaser.sprites[Needle] as TriangleMesh).MoveVertice(2, Custom.DegToVec(vulture.needleDir + 90f) * 2f);
    }

    public void DrawBackFeathers(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
        for (int i = 0; i < totalBackFeathers; i++) {
            int feather = i % 2 == 0 ? i + 1 : i;
            // Even i go to one side and odd i to the other, spread 15 to 75 degrees from the body
            // rotation. For example, i 0 and 1 sit at -22.5 and +22.5, and i 6 and 7 at -67.5 and
            // +67.5, all 15 units from the body sprite.
            Vector2 feathersDir = Custom.DegToVec(sLeaser.sprites[BodySprite].rotation + Mathf.Lerp(15f, 75f, feather / (float)totalBackFeathers) * (i % 2 == 0 ? -1 : 1));
            Vector2 pos = feathersDir * 15f;
            pos += sLeaser.sprites[BodySprite].GetPosition();
            sLeaser.sprites[BackFeatherSprite(i)].SetPosition(pos);
            sLeaser.sprites[BackFeatherColorSprite(i)].SetPosition(pos);

            // Rotation is half the body rotation, plus up to 25 degrees outward per side (21.875
            // for feather 7), minus 10 degrees per unit of smoothed horizontal speed.
            float featherRot = sLeaser.sprites[BodySprite].rotation / 2f;
            featherRot += Mathf.Lerp(0f, 25f, feather / (float)totalBackFeathers) * (i % 2 == 0 ? -1 : 1);
            featherRot -= lerpedVelX * 10f;
            sLeaser.sprites[BackFeatherSprite(i)].rotation = featherRot;
            sLeaser.sprites[BackFeatherColorSprite(i)].rotation = featherRot;
        }
    }
}
