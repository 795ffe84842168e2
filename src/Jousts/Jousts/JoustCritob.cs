/*
 * Registers the Joust creature with Fisobs: a new creature type and sandbox unlock, a template
 * built from the King Vulture formula, and its relationships to other creatures. The realized body
 * is Joust, while the AI, state and abstract AI are the stock vulture classes. The hooks installed
 * by the constructor change their behaviour for this type.
 */
using System.Collections.Generic;
using Fisobs.Creatures;
using Fisobs.Core;
using Fisobs.Sandbox;
using RWCustom;
using UnityEngine;

namespace Jousts;

public class JoustCritob : Critob {
    /// <summary>
    /// JoustHooks.Apply runs here, so the hooks exist only once a JoustCritob has been built, and
    /// each construction adds them again.
    /// </summary>
    public JoustCritob() : base(Joust) {
        Icon = new SimpleIcon("Kill_Vulture", Color.white);
        SandboxPerformanceCost = new(1f, 1.25f);
        LoadedPerformanceCost = 50f;
        ShelterDanger = ShelterDanger.Hostile;
        // Kill score 5, with the vanilla Vulture unlock as parent.
        RegisterUnlock(KillScore.Configurable(5), JoustUnlock, MultiplayerUnlocks.SandboxUnlockID.Vulture);
        JoustHooks.Apply();
    }
    /// <summary>
    /// Both IDs are registered under "Joust". Every hook tests Template.type against this value to
    /// pick Joust behaviour.
    /// </summary>
    public static readonly CreatureTemplate.Type Joust = new("Joust", true);
    public static readonly MultiplayerUnlocks.SandboxUnlockID JoustUnlock = new("Joust", true);

    /// <summary>
    /// Names under which world files can spawn this creature.
    /// </summary>
    public override IEnumerable<string> WorldFileAliases() => new[] { "joust", "jst" };
    public override string DevtoolsMapName(AbstractCreature acrit) => "jst";
    /// <summary>
    /// Plain VultureAI. The snap attack comes from the VultureAI.Update hook.
    /// </summary>
    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) => new VultureAI(acrit, acrit.world);
    public override Creature CreateRealizedCreature(AbstractCreature acrit) => new Joust(acrit, acrit.world); // Code at Joust.cs
    public override CreatureState CreateState(AbstractCreature acrit) => new Vulture.VultureState(acrit);
    public override AbstractCreatureAI CreateAbstractAI(AbstractCreature acrit) => new VultureAbstractAI(acrit.world, acrit);
    public override CreatureTemplate CreateTemplate() {
        // Starts from King Vulture values, eats every creature by default at intensity 2, and
        // reuses Vulture's prebaked paths.
        return new CreatureFormula(CreatureTemplate.Type.KingVulture, Type, "Joust")
        {
            DefaultRelationship = new(CreatureTemplate.Relationship.Type.Eats, 2f),
            HasAI = true,
            Pathing = PreBakedPathing.Ancestral(CreatureTemplate.Type.Vulture)
        }.IntoTemplate();
    }


    public override void EstablishRelationships() {
        Relationships r = new(Joust);
        // Slugcat is weighted 0.5, below the 0.75 used for each other prey.
        r.Eats(CreatureTemplate.Type.Slugcat, 0.5f);
        r.Eats(CreatureTemplate.Type.BlueLizard, 0.75f);
        r.Eats(CreatureTemplate.Type.PinkLizard, 0.75f);
        r.Eats(CreatureTemplate.Type.YellowLizard, 0.75f);
        r.Eats(CreatureTemplate.Type.WhiteLizard, 0.75f);
        r.Eats(CreatureTemplate.Type.Spider, 0.75f);
        r.Fears(CreatureTemplate.Type.RedLizard, 0.75f);
        r.Intimidates(CreatureTemplate.Type.GreenLizard, 0.75f);
        r.Rivals(CreatureTemplate.Type.Centipede, 0.75f);
        r.Rivals(CreatureTemplate.Type.Centiwing, 0.75f);
        r.AttackedBy(CreatureTemplate.Type.Centiwing, 0.75f);
        r.AttackedBy(CreatureTemplate.Type.RedLizard, 0.75f);
        r.AttackedBy(CreatureTemplate.Type.Vulture, 0.75f);
    }
}
