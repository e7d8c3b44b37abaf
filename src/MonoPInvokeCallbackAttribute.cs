/*
 * Declares an empty sealed attribute whose constructor accepts a Type and discards it.
 */
using System;

using UnityEngine;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
    public MonoPInvokeCallbackAttribute(Type type) { }
}
