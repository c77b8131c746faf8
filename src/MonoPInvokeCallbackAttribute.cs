/*
 * Marker attribute whose constructor takes a type but discards it, storing nothing.
 */
using System;
using UnityEngine;
// reference: https://github.com/mono/mono/blob/master/mcs/class/corlib/ObjCRuntime/MonoPInvokeCallbackAttribute.cs
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
