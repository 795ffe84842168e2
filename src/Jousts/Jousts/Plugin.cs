/*
 * BepInEx plugin that, when enabled, registers a JoustCritob with Fisobs content and occasionally
 * writes a flavor message to the plugin log.
 */
using BepInEx;
using System;
using System.Linq;
using System.Security;
using UnityEngine;

// Allows access to private members
#pragma warning disable CS0618
[assembly: System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.RequestMinimum, SkipVerification = true)]
#pragma warning restore CS0618

namespace Jousts;

/// <summary>
/// The BepInDependency makes BepInEx load Fisobs before this plugin, which OnEnable needs before it
/// calls Fisobs registration.
/// </summary>
[BepInPlugin(modID, pluginName, version)]
[BepInDependency("io.github.dual.fisobs")]
public class PluginMain : BaseUnityPlugin {
    public const string modID = "mod.bralavo.jousts";
    public const string pluginName = "Jousts";
    public const string version = "1.0";

    void OnEnable() {
        // Discarding these reads still touches JoustCritob's static members, so its type
        // initialization runs before Register below.
        _ = JoustCritob.Joust;
        _ = JoustCritob.JoustUnlock;

        Fisobs.Core.Content.Register(new JoustCritob());
        // Unity's integer Range excludes its maximum, giving values 1 to 49, so the message logs
        // about once in 49 enables.
        if (UnityEngine.Random.Range(1, 50) == 1) Logger.LogInfo("Today when I walked into my Gray Urban I saw something I dread every time I close my eyes. Someone had brought their new jousting bird to Gray Urban. The forklift he used to bring it was still running idle at the back. I started sweating as I sat down and gazed over at the 700lb beast that was his joust. The entire city power grid goes dark. The sky cube begins to shake as the tiny wings start to flap. In mere seconds my world has gone from vibrant life, to a dark, earth shattering void where my body is getting torn apart by the 150mph stabbing force and the 500 decibel groan of it charging at me. As my body finally surrenders, I weep, as the city goes under. I fucking hate jousting birds.");
    }
}
