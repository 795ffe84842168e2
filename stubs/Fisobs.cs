// Fisobs replacement: registers critobs, their templates and relationships with the game stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using UnityEngine;
using SandboxUnlockID = MultiplayerUnlocks.SandboxUnlockID;
using Kind = CreatureTemplate.Relationship.Type;

namespace Fisobs.Core {
    public static class Content {
        public static readonly List<Critob> Critobs = new();

        public static void Register(params Critob[] critobs) {
            foreach (var critob in critobs) {
                Critobs.Add(critob);
                CreatureTemplate.all[critob.Type] = critob.CreateTemplate();
                critob.EstablishRelationships();
                On.WorldLoader.CreatureTypeFromString += (orig, name) =>
                    critob.WorldFileAliases().Contains(name, StringComparer.OrdinalIgnoreCase) ? critob.Type : orig(name);
                On.AbstractCreature.Realize += (orig, acrit) => {
                    if (acrit.creatureTemplate.type != critob.Type) {
                        orig(acrit);
                        return;
                    }
                    acrit.state = critob.CreateState(acrit);
                    acrit.abstractAI = critob.CreateAbstractAI(acrit);
                    acrit.realizedCreature = critob.CreateRealizedCreature(acrit);
                    acrit.realizedCreature.AI = critob.CreateRealizedAI(acrit);
                };
            }
        }
    }

    public record SimpleIcon(string ElementName, Color Color);
}

namespace Fisobs.Creatures {
    public abstract class Critob {
        public readonly CreatureTemplate.Type Type;
        public Core.SimpleIcon Icon;
        public (float, float) SandboxPerformanceCost;
        public float LoadedPerformanceCost;
        public ShelterDanger ShelterDanger;
        public (KillScore, SandboxUnlockID, SandboxUnlockID) Unlock;

        protected Critob(CreatureTemplate.Type type) => Type = type;
        public void RegisterUnlock(KillScore killScore, SandboxUnlockID unlock, SandboxUnlockID parent) => Unlock = (killScore, unlock, parent);

        public abstract IEnumerable<string> WorldFileAliases();
        public abstract string DevtoolsMapName(AbstractCreature acrit);
        public abstract ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit);
        public abstract Creature CreateRealizedCreature(AbstractCreature acrit);
        public abstract CreatureState CreateState(AbstractCreature acrit);
        public abstract AbstractCreatureAI CreateAbstractAI(AbstractCreature acrit);
        public abstract CreatureTemplate CreateTemplate();
        public abstract void EstablishRelationships();
    }

    public enum ShelterDanger { Safe, Hostile }

    public record PreBakedPathing(CreatureTemplate.Type Ancestor) {
        public static PreBakedPathing Ancestral(CreatureTemplate.Type type) => new(type);
    }

    public class CreatureFormula(CreatureTemplate.Type parent, CreatureTemplate.Type type, string name) {
        public CreatureTemplate.Relationship DefaultRelationship;
        public bool HasAI;
        public PreBakedPathing Pathing;

        public CreatureTemplate IntoTemplate() => new() {
            type = type, name = name, ancestor = CreatureTemplate.Of(parent), AI = HasAI,
            preBakedPathingAncestor = Pathing?.Ancestor, defaultRelationship = DefaultRelationship
        };
    }

    public class Relationships(CreatureTemplate.Type type) {
        public void Eats(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Eats, intensity);
        public void Fears(CreatureTemplate.Type other, float intensity) => Set(type, other, Kind.Afraid, intensity);
        public void Intimidates(CreatureTemplate.Type other, float intensity) => Set(other, type, Kind.Afraid, intensity);
        public void AttackedBy(CreatureTemplate.Type other, float intensity) => Set(other, type, Kind.Attacks, intensity);

        public void Rivals(CreatureTemplate.Type other, float intensity) {
            Set(type, other, Kind.Rivals, intensity);
            Set(other, type, Kind.Rivals, intensity);
        }

        static void Set(CreatureTemplate.Type from, CreatureTemplate.Type to, Kind kind, float intensity) =>
            CreatureTemplate.Of(from).relationships[to] = new(kind, intensity);
    }
}

namespace Fisobs.Sandbox {
    public record KillScore(int Value) {
        public static KillScore Configurable(int value) => new(value);
    }
}
