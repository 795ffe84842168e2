// The game's HookGen hooks (stand-in): On.* hooks wrap its methods; IL.* manipulators run at once on its IL.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using MonoMod.Cil;
using UnityEngine;

namespace On {
    // Wraps a method's own body in each hook, the last added outermost, each handed the rest as orig.
    static class Hook {
        public static T Wrap<T, A>(Action<T, A> hooks, T body) where T : Delegate => Fold(hooks, body, (h, orig) => (Action<A>)(a => h(orig, a)));
        public static T Wrap<T, A, B>(Action<T, A, B> hooks, T body) where T : Delegate => Fold(hooks, body, (h, orig) => (Action<A, B>)((a, b) => h(orig, a, b)));
        public static T Wrap<T, A, B, C, D>(Action<T, A, B, C, D> hooks, T body) where T : Delegate => Fold(hooks, body, (h, orig) => (Action<A, B, C, D>)((a, b, c, d) => h(orig, a, b, c, d)));
        public static T Wrap<T, A, R>(Func<T, A, R> hooks, T body) where T : Delegate => Fold(hooks, body, (h, orig) => (Func<A, R>)(a => h(orig, a)));

        static T Fold<H, T>(H hooks, T body, Func<H, T, Delegate> wrap) where H : Delegate where T : Delegate {
            foreach (H hook in hooks?.GetInvocationList() ?? []) {
                var next = wrap(hook, body);
                body = (T)Delegate.CreateDelegate(typeof(T), next.Target, next.Method);
            }
            return body;
        }
    }

    public static class Vulture {
        public delegate void orig_DropMask(global::Vulture self, Vector2 violenceDir);
        /// <summary>
        /// Hooks are plain public Action fields here that code can read or assign directly; HookGen
        /// declares them as events of its own hook delegate types.
        /// </summary>
        public static Action<orig_DropMask, global::Vulture, Vector2> DropMask;

        public delegate void orig_Act(global::Vulture self, bool eu);
        public static Action<orig_Act, global::Vulture, bool> Act;

        public delegate void orig_Carry(global::Vulture self);
        public static Action<orig_Carry, global::Vulture> Carry;

        public static class VultureThruster {
            public delegate void orig_Activate(global::Vulture.VultureThruster self, int frames);
            public static Action<orig_Activate, global::Vulture.VultureThruster, int> Activate;

            public delegate void orig_StartSmoke(global::Vulture.VultureThruster self);
            public static Action<orig_StartSmoke, global::Vulture.VultureThruster> StartSmoke;

            public delegate void orig_Update(global::Vulture.VultureThruster self, bool eu);
            public static Action<orig_Update, global::Vulture.VultureThruster, bool> Update;
        }
    }

    public static class VultureAI {
        public delegate void orig_Update(global::VultureAI self);
        public static Action<orig_Update, global::VultureAI> Update;
    }

    public static class VultureGraphics {
        public delegate void orig_AddToContainer(global::VultureGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
        public static Action<orig_AddToContainer, global::VultureGraphics, RoomCamera.SpriteLeaser, RoomCamera, FContainer> AddToContainer;
    }

    public static class WorldLoader {
        public static Func<Func<string, CreatureTemplate.Type>, string, CreatureTemplate.Type> CreatureTypeFromString;
    }

    public static class AbstractCreature {
        public static Action<Action<global::AbstractCreature>, global::AbstractCreature> Realize;
    }
}

namespace IL {
    public static class VultureTentacle {
        public static readonly Dictionary<string, ILContext> Patched = new();
        /// <summary>
        /// Adding a manipulator only runs it on IL read from the assembly file and stores the
        /// result; the running method never changes and removal does nothing, unlike MonoMod, which
        /// patches the method and undoes the patch.
        /// </summary>
        public static event ILContext.Manipulator ctor { add => Manipulate(".ctor", value); remove { } }
        public static event ILContext.Manipulator Update { add => Manipulate("Update", value); remove { } }

        static void Manipulate(string method, ILContext.Manipulator manipulator) {
            var type = ModuleDefinition.ReadModule(typeof(global::VultureTentacle).Assembly.Location).GetType(nameof(VultureTentacle));
            var il = new ILContext(type.Methods.First(m => m.Name == method));
            manipulator(il);
            Patched[method] = il;
        }
    }
}
