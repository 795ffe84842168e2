/*
 * Turns a vulture into a needle-nosed flier that skewers what it touches. Each Update derives a
 * needle angle from the first chunk to the head and sweeps the needle through the room with two
 * projectile traces. Any chunk hit goes to CheckNeedleCollision, which filters it and calls Stab
 * to grab the owner. hasStabbedThisFrame is cleared at the start of Update, so Stab grabs at most
 * once per tick.
 */
using RWCustom;
using UnityEngine;
using static SharedPhysics;

namespace Jousts;

public class Joust : Vulture, IProjectileTracer {
    public Joust(AbstractCreature acrit, World world) : base(acrit, world) {
        // Chunk 4 gets radius 1 and every other chunk gets radius 5.
        foreach (var chunk in bodyChunks) {
            if (chunk.index == 4)
                chunk.rad = 1f;
            else
                chunk.rad = 5f;
        }
    }


    /// <summary>
    /// Accepts every chunk the traces test, so hits on other Jousts are dropped later, in
    /// CheckNeedleCollision.
    /// </summary>
    public bool HitThisChunk(BodyChunk chunk) {
        return true;
    }

    public bool HitThisObject(PhysicalObject obj) {
        return true;
    }
    public override void InitiateGraphicsModule() {
        if (graphicsModule == null) {
            graphicsModule = new JoustGraphics(this);
        }
    }
    public const float needleLength = 40f;
    public float needleDir;
    public bool hasStabbedThisFrame = false;
    public override void Update(bool eu) {
        base.Update(eu);
        if (grasps[0] != null && grasps[0].grabbed is Joust) {
            ReleaseGrasp(0);
        }
        if (jetSound != null)
            jetSound.volume = Mathf.Lerp(jetSound.volume, 0f, 0.01f);
        hasStabbedThisFrame = false;
        // Outside a snap the needle points straight from the first chunk to the head. During a
        // snap it moves halfway toward that angle each tick, so the aim lags behind.
        if (!Snapping) {
            needleDir = Custom.VecToDeg(Head().pos - firstChunk.pos);
        } else {
            needleDir = Mathf.Lerp(needleDir, Custom.VecToDeg(Head().pos - firstChunk.pos), 0.5f);
        }
        // The tip sits 40 units past the head along needleDir, once for last tick's head position
        // and once for this tick's.
        Vector2 lastNeedleTipPos = Head().lastPos + Custom.DegToVec(needleDir) * needleLength;

        Vector2 needleTipPos = Head().pos + Custom.DegToVec(needleDir) * needleLength;

        Vector2 needleLastHit = Head().lastPos + Custom.DegToVec(needleDir) * 20f;

        Vector2 needleBaseHit = Head().pos + Custom.DegToVec(needleDir) * needleLength;

        // The first sweep moves the tip from its last position to its current one with radius 1.
        // The second runs from 20 units out on the last head position to the current tip with
        // radius 5, so it covers more of the shaft.
        CheckNeedleCollision(TraceProjectileAgainstBodyChunks(this, room, lastNeedleTipPos, ref needleTipPos, 1f, 1, this, false), needleDir, needleTipPos, lastNeedleTipPos);
        CheckNeedleCollision(TraceProjectileAgainstBodyChunks(this, room, needleLastHit, ref needleBaseHit, 5f, 1, this, false), needleDir, needleTipPos, lastNeedleTipPos);

        // Pins the neck's first two segments to the first chunk and the wing roots to chunks 2 and
        // 3 every tick.
        for (int i = 0; i < 2; i++) {
            neck.tChunks[i].pos = firstChunk.pos;
        }
        tentacles[0].tChunks[0].pos = bodyChunks[2].pos;
        tentacles[1].tChunks[0].pos = bodyChunks[3].pos;

        tentacles[0].tChunks[1].pos = bodyChunks[2].pos;
        tentacles[1].tChunks[1].pos = bodyChunks[3].pos;

        for (int i = 0; i < tentacles.Length; i++) {
            tentacles[i].mode = VultureTentacle.Mode.Fly;
        }

        // Runs after the loop above has forced Fly mode, so while conscious the main chunk loses
        // 10% of its vertical speed each tick.
        if (CheckTentacleModeAnd(VultureTentacle.Mode.Fly) && Consious) {
            mainBodyChunk.vel.y *= 0.9f;
        }
    }

    public void CheckNeedleCollision(SharedPhysics.CollisionResult collisionResult, float headAngle, Vector2 needleTipPos, Vector2 lastNeedleTipPos) {
        if (collisionResult.chunk != null && Consious) {
            if (collisionResult.chunk.owner is Joust) {
                return;
            } else this.Stab(collisionResult.chunk, needleTipPos, headAngle);
        }
    }
    public void Stab(BodyChunk chunk, Vector2 needleTipPos, float headAngle) {
        // Skips a second stab in the same tick, and skips a creature already held in grasp 0.
        if (hasStabbedThisFrame || grasps[0]?.grabbed == chunk.owner) return;
        hasStabbedThisFrame = true;
        // Ten drips spray at -90 to 89 degrees from the needle angle, because Unity's integer
        // Random.Range excludes its maximum, at speeds from 1 to 20.
        for (int i = 0; i < 10; i++) {
            room.AddObject(new WaterDrip(needleTipPos, Custom.DegToVec(headAngle + Random.Range(-90, 90)) * Random.Range(1f, 20f), false));
        }
        this.Grab(chunk.owner, 0, chunk.index, Grasp.Shareability.NonExclusive, 10f, true, true);
        room.PlaySound(SoundID.Drop_Bug_Grab_Creature, chunk);
    }
}
