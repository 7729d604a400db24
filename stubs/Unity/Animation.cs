// Stand-in for Unity's Animator (UnityEngine): only what the game calls. No clips run; it keeps its parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>Set until the state machine would consume it; here nothing does, so it stays set.</summary>
        public void SetTrigger(string name) => parameters[name] = true;
        /// <summary>Back to the default state: parameters return to their defaults.</summary>
        public void Rebind() => parameters.Clear();
    }
}
