// Rain World stand-in, with RWCustom and Futile: the game's types the mod uses, doing plain work.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class ExtEnum<T> where T : ExtEnum<T> {
    public static readonly Dictionary<string, T> values = new();
    public readonly string value;

    public ExtEnum(string value, bool register) {
        this.value = value;
        if (register) values[value] = (T)this;
    }
}

public class CreatureTemplate {
    public static readonly Dictionary<Type, CreatureTemplate> all = new();
    public static CreatureTemplate Of(Type type) => all.TryGetValue(type, out var template) ? template : all[type] = new() { type = type, name = type.value };

    public Type type;
    public string name;
    public CreatureTemplate ancestor;
    public bool AI;
    public Type preBakedPathingAncestor;
    public Relationship defaultRelationship;
    public readonly Dictionary<Type, Relationship> relationships = new();
    public Relationship CreatureRelationship(Type other) => relationships.GetValueOrDefault(other, defaultRelationship);

    public class Type(string value, bool register) : ExtEnum<Type>(value, register) {
        public static readonly Type Slugcat = new("Slugcat", true), Vulture = new("Vulture", true), KingVulture = new("KingVulture", true),
            BlueLizard = new("BlueLizard", true), PinkLizard = new("PinkLizard", true), YellowLizard = new("YellowLizard", true),
            WhiteLizard = new("WhiteLizard", true), RedLizard = new("RedLizard", true), GreenLizard = new("GreenLizard", true),
            Spider = new("Spider", true), Centipede = new("Centipede", true), Centiwing = new("Centiwing", true);
    }

    public record struct Relationship(Relationship.Type type, float intensity) {
        public enum Type { Ignores, Eats, Afraid, Attacks, Rivals }
    }
}

public static class MultiplayerUnlocks {
    public class SandboxUnlockID(string value, bool register) : ExtEnum<SandboxUnlockID>(value, register) {
        public static readonly SandboxUnlockID Vulture = new("Vulture", true);
    }
}

public static class WorldLoader {
    public static CreatureTemplate.Type CreatureTypeFromString(string name) =>
        On.Hook.Wrap(On.WorldLoader.CreatureTypeFromString, n => CreatureTemplate.Type.values.GetValueOrDefault(n))(name);
}

public class World { }
public class CreatureState { }
public class AbstractCreatureAI { }
public class ArtificialIntelligence { }

public class VultureAbstractAI : AbstractCreatureAI {
    public VultureAbstractAI(World world, AbstractCreature parent) { }
}

public class AbstractCreature(World world, CreatureTemplate.Type type) {
    public World world = world;
    public CreatureTemplate creatureTemplate = CreatureTemplate.Of(type);
    public CreatureState state;
    public AbstractCreatureAI abstractAI;
    public Creature realizedCreature;

    public void Realize() => On.Hook.Wrap(On.AbstractCreature.Realize, self => {
        if (self.creatureTemplate.type != CreatureTemplate.Type.Vulture) {
            self.realizedCreature = new Creature(self, self.world);
            return;
        }
        self.state = new Vulture.VultureState(self);
        self.realizedCreature = new Vulture(self, self.world);
        self.realizedCreature.AI = new VultureAI(self, self.world);
    })(this);
}

public enum SoundID { Drop_Bug_Grab_Creature, Slugcat_Flip_Jump, Vulture_Jet_Start, MENU_Scroll_Tick }
public class SoundLoop { public float volume; }

public class Room {
    public readonly List<PhysicalObject> objects = new();
    public readonly List<(SoundID id, float pitch)> sounds = new();

    public void AddObject(PhysicalObject obj) {
        objects.Add(obj);
        obj.room = this;
    }

    public void Update() {
        foreach (var obj in objects.ToArray()) obj.Update(false);
    }

    /// <summary>
    /// Only the id and pitch are recorded, with pitch 1 for the short overload; nothing is played,
    /// unlike the game's PlaySound.
    /// </summary>
    public void PlaySound(SoundID id, BodyChunk chunk) => sounds.Add((id, 1f));
    public void PlaySound(SoundID id, BodyChunk chunk, bool loop, float vol, float pitch) => sounds.Add((id, pitch));
    /// <summary>
    /// Always true in this stub; the game checks the tiles between the two points.
    /// </summary>
    public bool VisualContact(Vector2 a, Vector2 b) => true;
}

public class WaterDrip : PhysicalObject {
    public WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) => bodyChunks = new BodyChunk[0];
}

public class BodyChunk(PhysicalObject owner, int index, float rad) {
    public PhysicalObject owner = owner;
    public int index = index;
    public Vector2 pos, lastPos, vel;
    public float rad = rad;
    public bool collideWithTerrain = true;
}

public class PhysicalObject {
    public Room room;
    public BodyChunk[] bodyChunks;
    public BodyChunk firstChunk => bodyChunks[0];
    public readonly List<Creature.Grasp> grabbedBy = new();
    public object graphicsModule;
    public virtual void InitiateGraphicsModule() { }

    /// <summary>
    /// This stub only adds velocity to position; the game's chunk update also applies gravity and
    /// terrain collision.
    /// </summary>
    public virtual void Update(bool eu) {
        foreach (var chunk in bodyChunks) {
            chunk.lastPos = chunk.pos;
            chunk.pos += chunk.vel;
        }
    }
}

public class Creature : PhysicalObject {
    public AbstractCreature abstractCreature;
    public CreatureTemplate Template;
    public ArtificialIntelligence AI;
    public bool dead, safariControlled;
    public Grasp[] grasps = new Grasp[1];
    public bool Consious => !dead;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public Creature(AbstractCreature acrit, World world, int chunks = 1) {
        abstractCreature = acrit;
        Template = acrit.creatureTemplate;
        bodyChunks = new BodyChunk[chunks];
        for (int i = 0; i < chunks; i++) bodyChunks[i] = new(this, i, 10f);
    }

    /// <summary>
    /// Shareability, dominance and both flags are ignored here, and the grab always succeeds; the
    /// game weighs them against existing grasps and can refuse.
    /// </summary>
    public void Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying) {
        ReleaseGrasp(graspUsed);
        grasps[graspUsed] = new() { grabbed = obj, grabbedChunk = obj.bodyChunks[chunkGrabbed] };
        obj.grabbedBy.Add(grasps[graspUsed]);
    }

    public void ReleaseGrasp(int grasp) {
        grasps[grasp]?.grabbed.grabbedBy.Remove(grasps[grasp]);
        grasps[grasp] = null;
    }

    public void LoseAllGrasps() {
        for (int i = 0; i < grasps.Length; i++) ReleaseGrasp(i);
    }

    public class Grasp {
        public PhysicalObject grabbed;
        public BodyChunk grabbedChunk;
        public enum Shareability { NonExclusive }
    }
}

public class Vulture : Creature {
    public Tentacle neck;
    public VultureTentacle[] tentacles;
    public VultureThruster[] thrusters;
    public SoundLoop jetSound;
    public BodyChunk snapAt;
    public int snapFrames;
    public float tuskCharge = 1f;
    public bool ChargingSnap => snapFrames is > 0 and <= 25;
    public bool Snapping => snapFrames > 25;
    public bool IsKing => Template.type == CreatureTemplate.Type.KingVulture;

    // Chunk 0 is the body, 2 and 3 the wing roots, 4 the head.
    public Vulture(AbstractCreature acrit, World world) : base(acrit, world, 5) {
        bodyChunks[2].pos = new(0f, 20f);
        bodyChunks[3].pos = new(0f, -20f);
        bodyChunks[4].pos = new(30f, 0f);
        neck = new(this) { tChunks = new Tentacle.Chunk[4] };
        tentacles = new[] { new VultureTentacle(this), new VultureTentacle(this) };
        thrusters = new[] { new VultureThruster(this), new VultureThruster(this) };
    }

    public BodyChunk Head() => bodyChunks[4];
    public bool isLaserActive() => false;
    public bool CheckTentacleModeAnd(VultureTentacle.Mode mode) => Array.TrueForAll(tentacles, t => t.mode == mode);

    public void Snap(BodyChunk chunk) {
        snapAt = chunk;
        snapFrames = 1;
        tuskCharge = 0f;
    }

    public override void Update(bool eu) {
        base.Update(eu);
        if (snapFrames > 0 && ++snapFrames > 50) snapFrames = 0;
        tuskCharge = Math.Min(1f, tuskCharge + 0.02f);
        Act(eu);
        if (grasps[0] != null) Carry();
        foreach (var thruster in thrusters) thruster.Update(eu);
        foreach (var tentacle in tentacles) tentacle.Update();
    }

    public void Act(bool eu) => On.Hook.Wrap(On.Vulture.Act, (self, _) => {
        var ai = (VultureAI)self.AI;
        ai.Update();
        if (ai.behavior == VultureAI.Behavior.Hunt) {
            foreach (var thruster in self.thrusters) thruster.Activate(10);
        }
    })(this, eu);

    /// <summary>
    /// The body is empty, so only hooks act here; the game's Carry moves the held object along with
    /// the vulture.
    /// </summary>
    public void Carry() => On.Hook.Wrap(On.Vulture.Carry, self => { })(this);
    public void DropMask(Vector2 violenceDir) => On.Hook.Wrap(On.Vulture.DropMask, (self, _) => ((VultureState)self.abstractCreature.state).mask = false)(this, violenceDir);

    public class VultureState : CreatureState {
        public bool mask = true;
        public VultureState(AbstractCreature acrit) { }
    }

    public class VultureThruster(Vulture vulture) {
        public Vulture vulture = vulture;
        public int frames;
        public bool smoke;

        public void Activate(int frames) => On.Hook.Wrap(On.Vulture.VultureThruster.Activate, (self, f) => self.frames = f)(this, frames);
        public void StartSmoke() => On.Hook.Wrap(On.Vulture.VultureThruster.StartSmoke, self => self.smoke = true)(this);

        public void Update(bool eu) => On.Hook.Wrap(On.Vulture.VultureThruster.Update, (self, _) => {
            if (self.frames <= 0) return;
            self.frames--;
            self.vulture.mainBodyChunk.vel += new Vector2(0f, 1f);
            self.StartSmoke();
        })(this, eu);
    }
}

public class Tentacle(PhysicalObject owner) {
    public PhysicalObject owner = owner;
    public Chunk[] tChunks;
    public struct Chunk { public Vector2 pos; }
}

public class VultureTentacle : Tentacle {
    public enum Mode { Climb, Fly }
    public Mode mode;
    public Vulture vulture => owner as Vulture;

    public VultureTentacle(Vulture vulture) : base(vulture) => tChunks = new Chunk[8];

    public void Update() {
        for (int i = 1; i < tChunks.Length; i++) {
            if (!Custom.DistLess(tChunks[i].pos, tChunks[i - 1].pos, 20f * (vulture.IsKing ? 1.5f : 1f)))
                tChunks[i].pos = tChunks[i - 1].pos + (tChunks[i].pos - tChunks[i - 1].pos).normalized * (20f * (vulture.IsKing ? 1.5f : 1f));
        }
    }
}

public class CreatureRepresentation {
    public AbstractCreature representedCreature;
    public bool VisualContact;
}

public class VultureAI : ArtificialIntelligence {
    public enum Behavior { Idle, Hunt }
    public Vulture vulture;
    public Behavior behavior;
    public CreatureRepresentation focusCreature;

    public VultureAI(AbstractCreature acrit, World world) => vulture = (Vulture)acrit.realizedCreature;
    public void Update() => On.Hook.Wrap(On.VultureAI.Update, self => self.Hunt())(this);

    void Hunt() {
        var prey = vulture.room.objects.OfType<Creature>().Where(c => c != vulture && vulture.Template.CreatureRelationship(c.Template.type).type == CreatureTemplate.Relationship.Type.Eats)
            .MinBy(c => (c.mainBodyChunk.pos - vulture.mainBodyChunk.pos).magnitude);
        behavior = prey == null ? Behavior.Idle : Behavior.Hunt;
        focusCreature = prey == null ? null : new() { representedCreature = prey.abstractCreature, VisualContact = vulture.room.VisualContact(vulture.Head().pos, prey.mainBodyChunk.pos) };
    }
}

public interface IProjectileTracer {
    bool HitThisChunk(BodyChunk chunk);
    bool HitThisObject(PhysicalObject obj);
}

public static class SharedPhysics {
    public struct CollisionResult { public BodyChunk chunk; }

    // The segment from-to against each chunk's circle grown by rad; the hit nearest from moves to onto it.
    public static CollisionResult TraceProjectileAgainstBodyChunks(IProjectileTracer tracer, Room room, Vector2 from, ref Vector2 to, float rad, int layer, PhysicalObject exempt, bool hitAppendages) {
        CollisionResult result = default;
        Vector2 d = to - from;
        float nearest = float.MaxValue;
        // The layer and hitAppendages arguments are ignored and every object in the room is
        // tested; the game filters by collision layer and can also hit appendages.
        foreach (var other in room.objects) {
            if (other == exempt || !tracer.HitThisObject(other)) continue;
            foreach (var chunk in other.bodyChunks) {
                float t = Math.Clamp(((chunk.pos.x - from.x) * d.x + (chunk.pos.y - from.y) * d.y) / Math.Max(d.x * d.x + d.y * d.y, 0.0001f), 0f, 1f);
                if (t >= nearest || !Custom.DistLess(from + d * t, chunk.pos, chunk.rad + rad) || !tracer.HitThisChunk(chunk)) continue;
                nearest = t;
                result.chunk = chunk;
            }
        }
        if (result.chunk != null) to = from + d * nearest;
        return result;
    }
}

public struct HSLColor(float hue, float saturation, float lightness) {
    public float hue = hue, saturation = saturation, lightness = lightness;

    public Color rgb => new(Channel(0f), Channel(8f), Channel(4f));

    // Hues past 1 wrap around.
    float Channel(float n) {
        float k = (n + hue * 12f) % 12f;
        return lightness - saturation * Math.Min(lightness, 1f - lightness) * Math.Clamp(Math.Min(k - 3f, 9f - k), -1f, 1f);
    }
}

public class RoomPalette { public Color blackColor = new(0f, 0f, 0f); }

public class VultureGraphics(Vulture vulture) {
    public Vulture vulture = vulture;
    public HSLColor ColorA = new(0.6f, 0.6f, 0.5f);
    public RoomPalette palette = new();
    public bool shadowMode;
    public int feathersPerWing = 6;
    public object[] tusks = new object[2];
    public int BodySprite = 0, HeadSprite = 1, EyesSprite = 2, MaskSprite = 3;
    public int BackShieldSprite(int i) => 4 + i;
    public int FrontShieldSprite(int i) => 6 + i;
    public int AppendageSprite(int i) => 8 + i;
    public int TuskSprite(int i) => 10 + i;
    public int FeatherSprite(int side, int i) => 12 + side * 2 * feathersPerWing + i;
    public int FeatherColorSprite(int side, int i) => FeatherSprite(side, i) + feathersPerWing;
    public int TotalSprites => 12 + 4 * feathersPerWing;

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) {
        sLeaser.sprites = new FSprite[TotalSprites];
        for (int i = 0; i < TotalSprites; i++) sLeaser.sprites[i] = new FSprite("pixel", true);
        AddToContainer(sLeaser, rCam, null);
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) {
        sLeaser.sprites[BodySprite].SetPosition(vulture.firstChunk.pos - camPos);
        sLeaser.sprites[EyesSprite].SetPosition(vulture.Head().pos - camPos);
        sLeaser.sprites[BodySprite].rotation = Custom.VecToDeg(vulture.Head().pos - vulture.firstChunk.pos);
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) =>
        On.Hook.Wrap(On.VultureGraphics.AddToContainer, (self, leaser, cam, container) => {
            container ??= cam.ReturnFContainer("Midground");
            foreach (var sprite in leaser.sprites) container.AddChild(sprite);
        })(this, sLeaser, rCam, newContainer);
}

public class RoomCamera {
    readonly Dictionary<string, FContainer> containers = new();
    public FContainer ReturnFContainer(string name) => containers.TryGetValue(name, out var container) ? container : containers[name] = new();

    public void AddSpritesToContainers(SpriteLeaser sLeaser) => sLeaser.drawable.AddToContainer(sLeaser, this, null);

    public class SpriteLeaser {
        public FSprite[] sprites;
        public VultureGraphics drawable;

        public SpriteLeaser(VultureGraphics drawable, RoomCamera rCam) {
            this.drawable = drawable;
            drawable.InitiateSprites(this, rCam);
        }
    }
}

/// <summary>
/// Returns the name unchanged; Futile looks the element up in its loaded atlases and throws when
/// none has that name.
/// </summary>
public class FAtlasManager { public string GetElementWithName(string name) => name; }
public static class Futile { public static FAtlasManager atlasManager = new(); }
/// <summary>
/// Only records the container; Futile's AddChild also removes the node from its old container and
/// adds it to this container's child list.
/// </summary>
public class FContainer { public void AddChild(FFacetElementNode node) => node.container = this; }

public class FFacetElementNode {
    public string element;
    public FContainer container;
    public void RemoveFromContainer() => container = null;
}

public class FSprite : FFacetElementNode {
    public Color color;
    public float scale, scaleY, anchorY, rotation;
    public bool isVisible = true;
    Vector2 position;

    public FSprite(string elementName, bool quadType) => element = Futile.atlasManager.GetElementWithName(elementName);
    public void SetPosition(Vector2 pos) => position = pos;
    public Vector2 GetPosition() => position;
}

public class TriangleMesh : FSprite {
    public Vector2[] vertices;
    public Color[] verticeColors;

    TriangleMesh() : base("Futile_White", false) { }

    public static TriangleMesh MakeLongMesh(int segments, bool pointyTip, bool customColor) {
        int count = (segments + 1) * 2 - (pointyTip ? 1 : 0);
        return new() { vertices = new Vector2[count], verticeColors = customColor ? new Color[count] : null };
    }

    public void MoveVertice(int i, Vector2 pos) => vertices[i] = pos;
}

namespace RWCustom {
    public static class Custom {
        // Degrees clockwise from up, as sprites turn.
        public static float VecToDeg(Vector2 v) => MathF.Atan2(v.x, v.y) * 180f / MathF.PI;
        public static Vector2 DegToVec(float deg) => new(MathF.Sin(deg * MathF.PI / 180f), MathF.Cos(deg * MathF.PI / 180f));
        public static bool DistLess(Vector2 a, Vector2 b, float dist) => (a - b).magnitude < dist;
    }
}
