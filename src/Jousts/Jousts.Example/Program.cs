/*
 * Runs the example and prints what it sees. A Joust spawned from "jst" reports its template and
 * relationships, then is followed for 32 frames beside a Slugcat. In a second room, one Joust
 * hunts another, and then a Vulture and a Joust drop their masks. Last, it draws the Joust to
 * check its sprites and containers, and lists each patched wing method's Invoke calls and what
 * their delegates give.
 */
using System;
using System.Linq;
using Fisobs.Core;
using Jousts;
using Jousts.Example;
using static CreatureTemplate.Type;

// Reading Game.Plugin runs Game's static initializers here, so the plugin is loaded before any
// creature is spawned.
_ = Game.Plugin;
var room = new Room();
var joust = (Joust)Game.Spawn(room, "jst", 0f);
var template = joust.Template;
Console.WriteLine($"Loaded Jousts; Fisobs received {Content.Critobs[0]}; \"jst\" spawned {joust} with {joust.AI}, template {template.name}; \"JOUST\" reads as {WorldLoader.CreatureTypeFromString("JOUST").value}");
Console.WriteLine($"Slugcat: {template.CreatureRelationship(Slugcat)}, RedLizard: {template.CreatureRelationship(RedLizard)}, GreenLizard to it: {CreatureTemplate.Of(GreenLizard).CreatureRelationship(template.type)}");

Game.Spawn(room, "Slugcat", 150f);
for (int frame = 1; frame <= 32; frame++) {
    // Sounds are counted before the update so that Skip(heard) prints only those added this frame.
    int heard = room.sounds.Count;
    room.Update();
    var held = joust.grasps[0]?.grabbedChunk;
    var doing = held != null ? $"holds a Slugcat {(held.pos - joust.Head().pos).magnitude:0} from its head" : joust.Snapping ? "lunges" : joust.ChargingSnap ? "charges" : "flies";
    Console.WriteLine($"frame {frame}: {doing}, {room.objects.Count(o => o is WaterDrip)} drips; {string.Join(", ", room.sounds.Skip(heard))}");
}

var room2 = new Room();
var hunter = (Joust)Game.Spawn(room2, "jst", 0f);
Game.Spawn(room2, "jst", 150f);
for (int frame = 0; frame < 45; frame++) room2.Update();
Console.WriteLine($"Hunting a Joust: {room2.sounds.Count(s => s.id == SoundID.Slugcat_Flip_Jump)} snaps, {room2.objects.Count(o => o is WaterDrip)} drips");
var vulture = (Vulture)Game.Spawn(room2, "Vulture", 0f);
Game.Spawn(room2, "Slugcat", 300f);
room2.Update();
foreach (var v in new[] { vulture, hunter }) {
    v.DropMask(default);
    Console.WriteLine($"{v}: jet frames {v.thrusters[0].frames}, mask kept {((Vulture.VultureState)v.abstractCreature.state).mask}");
}

var (graphics, camera, leaser) = Game.Draw(joust);
var tip = ((TriangleMesh)leaser.sprites[graphics.Needle]).vertices[0];
var feather = leaser.sprites[graphics.BackFeatherSprite(0)];
Console.Write($"{graphics.TotalSprites} + {leaser.sprites.Length - graphics.TotalSprites} sprites; needle tip {tip.x:0},{tip.y:0} from the eyes; back feathers in Midground {feather.container == camera.ReturnFContainer("Midground")}");
// The back feather is checked again after this call, now against Background instead of Midground.
camera.AddSpritesToContainers(leaser);
var parts = new[] { graphics.MaskSprite, graphics.HeadSprite, graphics.TuskSprite(0), graphics.BackShieldSprite(0), graphics.AppendageSprite(0), graphics.FeatherSprite(0, 3), graphics.FeatherSprite(0, 4) };
Console.WriteLine($", then Background {feather.container == camera.ReturnFContainer("Background")}; mask, head, tusk, shield, appendage, feathers 3 and 4 shown: {string.Join(" ", parts.Select(i => leaser.sprites[i].isVisible))}");

foreach (var (method, il) in IL.VultureTentacle.Patched) {
    // Each match prints the Invoke call together with the two instructions before it.
    foreach (var call in il.Instrs.Where(i => i.Operand is Mono.Cecil.MethodReference { Name: "Invoke" }))
        Console.WriteLine($"{method}: {call.Previous.Previous} | {call.Previous} | {call}");
    foreach (var d in il.Delegates)
        Console.WriteLine($"  gives {Game.Give(d, joust.tentacles[0])} for a Joust's wing, {Game.Give(d, vulture.tentacles[0])} for a Vulture's");
}
