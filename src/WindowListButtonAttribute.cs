/*
 * Field attribute, repeatable on one field, that records a function name, a display name and extra
 * arguments for code that reads it from the field.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class WindowListButtonAttribute : PropertyAttribute
{
    public WindowListButtonAttribute(string function, string name, params object[] parameters)
    {
        Function   = function;
        Name       = name;
        Parameters = parameters;
    }

    public string   Function   { get; private set; }
    public string   Name       { get; private set; }
    public object[] Parameters { get; private set; }
}
