// Stand-in for PlayMaker (plain FSM runtime): FSM variables (FsmBool, FsmInt, ...), FsmVariables
// (found by name; FindFsm* returns null when missing; a host/test adds them with Add), FsmOwnerDefault.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public enum VariableType { Float, Int, Bool, GameObject, String, Vector3, Object, Array, Enum }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    public abstract class NamedVariable
    {
        public string Name { get; set; }
        protected NamedVariable(string name) { Name = name; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public FsmBool(string name = null) : base(name) { }
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
        public FsmInt(string name = null) : base(name) { }
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public FsmFloat(string name = null) : base(name) { }
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; } = "";
        public FsmString(string name = null) : base(name) { }
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value { get; set; }
        public FsmVector3(string name = null) : base(name) { }
        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
        public FsmGameObject(string name = null) : base(name) { }
        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value { get; set; }
        public FsmObject(string name = null) : base(name) { }
        public static implicit operator FsmObject(UnityEngine.Object value) => new FsmObject { Value = value };
    }

    public class FsmArray : NamedVariable
    {
        public object[] Values { get; set; } = new object[0];
        public FsmArray(string name = null) : base(name) { }
    }

    public class FsmEnum : NamedVariable
    {
        public Enum Value { get; set; }
        /// <summary>The boxed enum value (unboxes to the enum type it was set with).</summary>
        public object RawValue { get => Value; set => Value = (Enum)value; }
        public FsmEnum(string name = null) : base(name) { }
    }

    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; }
    }

    public class FsmVariables
    {
        readonly List<NamedVariable> variables = new List<NamedVariable>();

        public IEnumerable<NamedVariable> All => variables;

        /// <summary>Stand-in: adds (or replaces, by name) a variable and returns it.</summary>
        public T Add<T>(T variable) where T : NamedVariable
        {
            variables.RemoveAll(v => v.Name == variable.Name);
            variables.Add(variable);
            return variable;
        }

        T Find<T>(string name) where T : NamedVariable => variables.Find(v => v.Name == name && v is T) as T;

        /// <summary>
        /// Only bool and Vector3 lookups are offered here, while PlayMaker's FsmVariables also has
        /// FindFsm* methods for the other variable types.
        /// </summary>
        public FsmBool FindFsmBool(string name) => Find<FsmBool>(name);
        public FsmVector3 FindFsmVector3(string name) => Find<FsmVector3>(name);
    }
}
