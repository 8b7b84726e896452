// Stand-in for PlayMaker's Fsm variables: a value that, when named, is the Fsm's variable of that name shared by every action using it.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class NamedVariable
    {
        public string Name;
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        public bool Value;
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        public int Value;
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public float Value;
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        public string Value = "";
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value;
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
    }

    [Serializable]
    public class FsmColor : NamedVariable
    {
        public Color Value;
        public FsmColor() { }
        public FsmColor(Color value) { Value = value; }
    }

    [Serializable]
    public class FsmVector2 : NamedVariable
    {
        public Vector2 Value;
    }

    [Serializable]
    public class FsmArray : NamedVariable
    {
        public VariableType ElementType;
        public float[] floatValues = new float[0];
        public string[] stringValues = new string[0];
        /// <summary>
        /// This stub stores only float and string elements, and any other ElementType reports the
        /// string array's length; PlayMaker's FsmArray can hold every variable type.
        /// </summary>
        public int Length { get { return ElementType == VariableType.Float ? floatValues.Length : stringValues.Length; } }
    }

    public static class FsmTime
    {
        public static float RealtimeSinceStartup { get { return Time.realtimeSinceStartup; } }
    }
}
