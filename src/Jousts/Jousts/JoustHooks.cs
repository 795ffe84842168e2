/*
 * Patches shared vulture code so Joust-type vultures act differently while other vultures take the
 * original path. Each On hook checks Template.type against JoustCritob.Joust. For the Joust,
 * thrusters and mask dropping are skipped, Carry keeps prey on the needle, Act adds the lunge and
 * wind-up pushes, and the AI starts snaps at hunted creatures. AddToContainer moves the added
 * sprites to Background. Two IL hooks swap constants in VultureTentacle for Joust-specific values.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using UnityEngine;
using RWCustom;

namespace Jousts;

public static class JoustHooks {
    public static void Apply() {
        IL.VultureTentacle.ctor += ILWingLength;
        IL.VultureTentacle.Update += VultureTentacle_Update;
        On.Vulture.DropMask += Vulture_DropMask;
        On.Vulture.Act += JoustAct;
        On.Vulture.Carry += Vulture_Carry;
        On.Vulture.VultureThruster.Activate += VultureThruster_Activate;
        On.Vulture.VultureThruster.StartSmoke += VultureThruster_StartSmoke;
        On.Vulture.VultureThruster.Update += VultureThruster_Update;
        On.VultureAI.Update += VultureAI_Update;
        On.VultureGraphics.AddToContainer += VultureGraphics_AddToContainer;
    }

    /// <summary>
    /// Replaces Carry entirely for the Joust, so the original never runs for it.
    /// </summary>
    private static void Vulture_Carry(On.Vulture.orig_Carry orig, Vulture self) {
        if (self.Template.type != JoustCritob.Joust) {
            orig.Invoke(self); return;
        }
        // If anything else also holds the prey, terrain collision is restored and every grasp is
        // dropped.
        if (self.grasps[0].grabbedChunk.owner.grabbedBy.Count > 1) {
            self.grasps[0].grabbedChunk.collideWithTerrain = true;
            self.LoseAllGrasps();
        } else {
            // The velocity is set to the gap to a point 28 units along the needle from the head,
            // inside the 40-unit needle, which draws the prey onto it. Terrain collision stays off
            // while the prey is held this way.
            self.grasps[0].grabbedChunk.vel = (self.Head().pos + Custom.DegToVec((self as Joust).needleDir) * 28f) - self.grasps[0].grabbedChunk.pos;
            self.grasps[0].grabbedChunk.collideWithTerrain = false;
        }
    }

    private static void VultureGraphics_AddToContainer(On.VultureGraphics.orig_AddToContainer orig, VultureGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) {
        orig.Invoke(self, sLeaser, rCam, newContainer);
        if (self.vulture.Template.type == JoustCritob.Joust) {
            // Returns early on calls made before InitiateSprites has resized the array, when the
            // added indices don't exist yet. The casts rely on InitiateGraphicsModule creating
            // JoustGraphics for every Joust.
            if (sLeaser.sprites.Length != self.TotalSprites + (self as JoustGraphics).TotalAddedSprites) {
                return;
            }
            sLeaser.sprites[(self as JoustGraphics).Needle].RemoveFromContainer();
            // The needle and both feather layers are moved into the Background container.
            rCam.ReturnFContainer("Background").AddChild(sLeaser.sprites[(self as JoustGraphics).Needle]);
            for (int i = 0; i < (self as JoustGraphics).totalBackFeathers; i++) {
                sLeaser.sprites[(self as JoustGraphics).BackFeatherSprite(i)].RemoveFromContainer();
                sLeaser.sprites[(self as JoustGraphics).BackFeatherColorSprite(i)].RemoveFromContainer();

                rCam.ReturnFContainer("Background").AddChild(sLeaser.sprites[(self as JoustGraphics).BackFeatherSprite(i)]);
                rCam.ReturnFContainer("Background").AddChild(sLeaser.sprites[(self as JoustGraphics).BackFeatherColorSprite(i)]);
            }
        }
    }

    private static void VultureAI_Update(On.VultureAI.orig_Update orig, VultureAI self) {
        orig.Invoke(self);

        if (self.vulture.Template.type == JoustCritob.Joust) {
            if (self.behavior == VultureAI.Behavior.Hunt) {
                if (self.focusCreature.VisualContact) {


                    if (self.focusCreature.representedCreature.realizedCreature is Creature targetCreature) {
                        if (targetCreature.bodyChunks.Length > 0) {
                            // Each tick aims at a freshly picked random chunk of the target.
                            BodyChunk targetChunk = targetCreature.bodyChunks[UnityEngine.Random.Range(0, targetCreature.bodyChunks.Length)];

                            // Snaps only when the tusks are fully charged, no snap is running, the
                            // laser is off, safari control is off, and the target is within 500
                            // units and visible from chunk 4.
                            if (self.vulture.tuskCharge == 1f && self.vulture.snapFrames == 0 && !self.vulture.isLaserActive() && !self.vulture.safariControlled && Custom.DistLess(self.vulture.mainBodyChunk.pos, targetChunk.pos, 500f) && self.vulture.room.VisualContact(self.vulture.bodyChunks[4].pos, targetChunk.pos)) {
                                self.vulture.Snap(targetChunk);
                                self.vulture.room.PlaySound(SoundID.Slugcat_Flip_Jump, self.vulture.firstChunk);
                            }
                        }
                    }
                }
            }
        }
    }

    private static void Vulture_DropMask(On.Vulture.orig_DropMask orig, Vulture self, Vector2 violenceDir) {
        // A Joust never drops a mask, and its mask sprite is hidden in JoustGraphics anyway.
        if (self.Template.type != JoustCritob.Joust)
            orig.Invoke(self, violenceDir);
    }

    private static void JoustAct(On.Vulture.orig_Act orig, Vulture self, bool eu) {
        orig.Invoke(self, eu);
        if (self.Template.type != JoustCritob.Joust) return;

        // While snapping, the body and head each gain 5 per tick toward the target, with direction
        // measured from the main chunk. The jet sound starts again on every such tick.
        if (self.Snapping) {
            self.mainBodyChunk.vel += (self.snapAt.pos - self.mainBodyChunk.pos).normalized * 5;
            self.Head().vel += (self.snapAt.pos - self.mainBodyChunk.pos).normalized * 5;

            self.room.PlaySound(SoundID.Vulture_Jet_Start, self.mainBodyChunk);
        }
        if (self.ChargingSnap) {
            // While charging, the body is pushed 2.5 per tick away from the target. The tick sound
            // plays at volume 5 and its pitch falls with snapFrames: 25 gives 0.5, and 50 or more
            // gives 0.
            self.mainBodyChunk.vel -= (self.snapAt.pos - self.mainBodyChunk.pos).normalized * 2.5f;

            self.room.PlaySound(SoundID.MENU_Scroll_Tick, self.mainBodyChunk, false, 5f, Mathf.Lerp(1f, 0f, self.snapFrames / 50f));
        }
    }

    /// <summary>
    /// Together with the StartSmoke and Activate hooks, this skips the thruster code entirely for a
    /// Joust.
    /// </summary>
    private static void VultureThruster_Update(On.Vulture.VultureThruster.orig_Update orig, Vulture.VultureThruster self, bool eu) {
        if (self.vulture.Template.type != JoustCritob.Joust)
            orig.Invoke(self, eu);
    }

    private static void VultureThruster_StartSmoke(On.Vulture.VultureThruster.orig_StartSmoke orig, Vulture.VultureThruster self) {
        if (self.vulture.Template.type != JoustCritob.Joust)
            orig.Invoke(self);
    }

    private static void VultureThruster_Activate(On.Vulture.VultureThruster.orig_Activate orig, Vulture.VultureThruster self, int frames) {
        if (self.vulture.Template.type != JoustCritob.Joust)
            orig.Invoke(self, frames);
    }

    private static void VultureTentacle_Update(ILContext il) {
        var c = new ILCursor(il);
        // Captured by the delegate below and returned for Joust tentacles in place of the 20.
        float wingLength = 10;

        // Looks for two matches of ldc.r4 20 directly followed by loading this tentacle's vulture
        // and reading IsKing. GotoNext throws if either is missing.
        for (int i = 0; i < 2; i++) {
            c.GotoNext(x => x.MatchLdcR4(20),
                x => x.MatchLdarg(0),
                x => x.MatchCall(typeof(VultureTentacle).GetProperty(nameof(VultureTentacle.vulture)).GetGetMethod()),
                x => x.MatchCallvirt(typeof(Vulture).GetProperty(nameof(Vulture.IsKing)).GetGetMethod()));
            // Steps past the 20 so the delegate receives it along with the tentacle. The value
            // left for the following code is 10 for a Joust and 20 otherwise.
            c.Index += 1;
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<float, VultureTentacle, float>>((orig, self) => self.vulture.Template.type == JoustCritob.Joust ? wingLength : orig);
        }
    }

    private static void ILWingLength(ILContext il) {
        var c = new ILCursor(il);
        // Removes the first integer constant 8 in the VultureTentacle constructor. The emitted
        // delegate yields 4 when the owner is a Joust and 8 otherwise.
        c.GotoNext(x => x.MatchLdcI4(8));
        {
            c.Remove();
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<VultureTentacle, int>>(self => self.owner is Vulture vulture && vulture.Template.type == JoustCritob.Joust ? 4 : 8);
        }
    }
}
