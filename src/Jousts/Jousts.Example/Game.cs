/*
 * Sets up the shared plugin and World, and gives Program helpers to spawn a creature at an x
 * offset, draw a Joust once and call a wing hook's delegate. Loading runs the plugin's OnEnable
 * and then sets the Vulture template to eat Slugcats at intensity 1.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Jousts.Example;

// The game's part: loads the plugin once as Unity does, spawns and draws.
public static class Game {
    public static readonly PluginMain Plugin = Load();
    public static readonly World World = new();

    static PluginMain Load() {
        var plugin = new PluginMain();
        // GetMethod gives null if there is no non-public instance OnEnable, and Invoke then
        // throws.
        typeof(PluginMain).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
        CreatureTemplate.Of(CreatureTemplate.Type.Vulture).relationships[CreatureTemplate.Type.Slugcat] = new(CreatureTemplate.Relationship.Type.Eats, 1f);
        return plugin;
    }

    public static Creature Spawn(Room room, string worldFileName, float x) {
        var acrit = new AbstractCreature(World, WorldLoader.CreatureTypeFromString(worldFileName));
        acrit.Realize();
        var creature = acrit.realizedCreature;
        // pos and lastPos get the same shifted value; with x = 150, each chunk moves 150 to the
        // right.
        foreach (var chunk in creature.bodyChunks) chunk.pos = chunk.lastPos = chunk.pos + new Vector2(x, 0f);
        room.AddObject(creature);
        return creature;
    }

    public static (JoustGraphics, RoomCamera, RoomCamera.SpriteLeaser) Draw(Joust joust) {
        joust.InitiateGraphicsModule();
        var graphics = (JoustGraphics)joust.graphicsModule;
        var camera = new RoomCamera();
        var leaser = new RoomCamera.SpriteLeaser(graphics, camera);
        graphics.DrawSprites(leaser, camera, 1f, default);
        return (graphics, camera, leaser);
    }

    // Runs a wing hook's delegate for a wing, and a segment length of 20 where it takes one.
    public static object Give(Delegate inserted, VultureTentacle wing) => inserted.DynamicInvoke(inserted.Method.GetParameters().Length == 1 ? [wing] : [20f, wing]);
}
