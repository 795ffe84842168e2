using System.Linq;
using Fisobs.Core;
using Jousts.Example;
using RWCustom;
using Xunit;
using static CreatureTemplate.Type;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jousts.Tests;

public class JoustTests {
    readonly Room room = new();
    readonly Joust joust;

    public JoustTests() => joust = (Joust)Game.Spawn(room, "jst", 0f);

    bool Heard(SoundID id) => room.sounds.Any(s => s.id == id);

    [Fact]
    public void LoadingRegistersTheCritobAndAttachesItsHooks() {
        Assert.IsType<JoustCritob>(Assert.Single(Content.Critobs));
        // Expects all ten hook fields in the visible On types to be set: eight on the vulture,
        // thruster, AI and graphics classes, plus the name-lookup and realize hooks that Register
        // adds; several subscribers on one field still count once.
        var hooks = typeof(On.VultureAI).Assembly.GetTypes().Where(t => t.Namespace == "On" && t.IsVisible).SelectMany(t => t.GetFields());
        Assert.Equal(8 + 2, hooks.Count(f => f.GetValue(null) != null));
    }

    [Fact]
    public void AJoustIsRealizedFromItsWorldFileNamesWithItsRelationships() {
        Assert.True(WorldLoader.CreatureTypeFromString("JOUST") == JoustCritob.Joust && joust.AI is VultureAI && joust.abstractCreature.state is Vulture.VultureState);
        var type = joust.Template.type;
        var pairs = new[] { (type, Slugcat), (type, KingVulture), (type, RedLizard), (GreenLizard, type), (Centipede, type), (Centiwing, type) };
        // Each pair reads the first type's template toward the second, so (GreenLizard, type) is
        // how a green lizard regards a joust; a missing entry would give the default relationship.
        Assert.Equal("Eats 0.5 Eats 2 Afraid 0.75 Afraid 0.75 Rivals 0.75 Attacks 0.75", string.Join(" ", pairs.Select(p => CreatureTemplate.Of(p.Item1).CreatureRelationship(p.Item2)).Select(r => $"{r.type} {r.intensity}")));
    }

    [Fact]
    public void AJoustFliesDampedAndLetsGoOfAnotherJoust() {
        joust.Grab(Game.Spawn(new Room(), "jst", 0f), 0, 4, Creature.Grasp.Shareability.NonExclusive, 1f, true, true);
        joust.mainBodyChunk.vel.y = 10f;
        room.Update();
        // The stub gives every chunk radius 10 and never slows a chunk, so radii 5 and 1 and the
        // drop in vertical speed from 10 to 9 come from the joust's own code.
        Assert.Equal((5f, 1f, 9f), (joust.firstChunk.rad, joust.Head().rad, joust.mainBodyChunk.vel.y));
        Assert.True(joust.grasps[0] == null && joust.CheckTentacleModeAnd(VultureTentacle.Mode.Fly) && joust.tentacles[1].tChunks[1].pos.Equals(joust.bodyChunks[3].pos));
    }

    [Fact]
    public void AJoustChargesLungesStabsOnceAFrameAndCarriesItsPreyOnTheNeedle() {
        var prey = Game.Spawn(room, "Slugcat", 150f).firstChunk;
        room.Update();
        Assert.True(joust.ChargingSnap && joust.mainBodyChunk.vel.x < 0f && Heard(SoundID.Slugcat_Flip_Jump) && Heard(SoundID.MENU_Scroll_Tick));
        // The loops stop after 25 frames, so a missed phase fails the next assert instead of
        // hanging; Snapping means snapFrames above 25.
        for (int i = 0; i < 25 && !joust.Snapping; i++) room.Update();
        Assert.True(joust.Head().vel.x > 0f && Heard(SoundID.Vulture_Jet_Start));
        for (int i = 0; i < 25 && joust.grasps[0] == null; i++) room.Update();
        Assert.True(joust.grasps[0]?.grabbedChunk == prey && room.objects.Count(o => o is WaterDrip) == 10 && Heard(SoundID.Drop_Bug_Grab_Creature));
        room.Update();
        // After one more frame the prey stays 28 from the head with terrain collision off, and the
        // drip count stays at 10, so the stab is not repeated.
        Assert.Equal((28f, false, 10), ((prey.pos - joust.Head().pos).magnitude, prey.collideWithTerrain, room.objects.Count(o => o is WaterDrip)));
        Game.Spawn(room, "Slugcat", 0f).Grab(prey.owner, 0, 0, Creature.Grasp.Shareability.NonExclusive, 1f, true, true);
        joust.Carry();
        Assert.True(joust.grasps[0] == null && prey.collideWithTerrain);
    }

    [Fact]
    public void NoStabOfAnotherJoustNorWhileNotConscious() {
        Game.Spawn(room, "jst", 150f);
        var dead = (Joust)Game.Spawn(new Room(), "jst", 0f);
        dead.dead = true;
        Game.Spawn(dead.room, "Slugcat", 60f);
        dead.room.Update();
        for (int i = 0; i < 50; i++) room.Update();
        Assert.True(joust.grasps[0] == null && dead.grasps[0] == null && room.objects.Concat(dead.room.objects).All(o => o is not WaterDrip));
    }

    [Fact]
    public void AVultureStillHuntsDropsItsMaskAndFiresItsJets() {
        var vulture = (Vulture)Game.Spawn(room, "Vulture", 0f);
        Game.Spawn(room, "Slugcat", 150f);
        room.Update();
        vulture.DropMask(default);
        joust.DropMask(default);
        string Jets(Vulture v) => $"{v.thrusters[0].frames} {v.thrusters[0].smoke} {((Vulture.VultureState)v.abstractCreature.state).mask}";
        // Traced through the stub for the plain vulture: its AI hunts the slugcat, Act fires each
        // thruster for 10 frames, the same update runs them down to 9 with smoke, and DropMask
        // clears the mask.
        Assert.Equal((VultureAI.Behavior.Hunt, 0, "9 True False", "0 False True"), (((VultureAI)vulture.AI).behavior, vulture.snapFrames, Jets(vulture), Jets(joust)));
    }

    [Fact]
    public void AJoustIsDrawnWithANeedleAndBackFeathers() {
        var (graphics, camera, leaser) = Game.Draw(joust);
        var needle = (TriangleMesh)leaser.sprites[graphics.Needle];
        var feather = leaser.sprites[graphics.BackFeatherColorSprite(7)];
        // The stub's graphics count 12 + 4 × 6 = 36 sprites; the joust's leaser holds 17 more, 26
        // of all sprites are hidden, and the mask is one of them.
        Assert.Equal((graphics.TotalSprites + 17, 26, false), (leaser.sprites.Length, leaser.sprites.Count(sprite => !sprite.isVisible), leaser.sprites[graphics.MaskSprite].isVisible));
        Assert.Equal(Custom.DegToVec(joust.needleDir) * 40f, needle.vertices[0]);
        Assert.Same(camera.ReturnFContainer("Midground"), feather.container);
        camera.AddSpritesToContainers(leaser);
        Assert.True(feather.container == camera.ReturnFContainer("Background") && needle.container == feather.container);
    }

    [Fact]
    public void TheWingHooksShortenOnlyAJoustsWings() {
        var wing = ((Vulture)Game.Spawn(room, "Vulture", 0f)).tentacles[0];
        // Each delegate gives a joust wing value and a vulture wing value; every joust value is
        // half the vulture's.
        var given = IL.VultureTentacle.Patched.Values.SelectMany(il => il.Delegates).Select(d => $"{Game.Give(d, joust.tentacles[0])}/{Game.Give(d, wing)}");
        Assert.Equal("4/8 10/20 10/20", string.Join(" ", given));
    }
}
