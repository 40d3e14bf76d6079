/*
 * Cast is an as cast: it returns null for null or non-T input and never throws.
 */
using System;

using UnityEngine;


public static class ObjectExtenison{

    public static T Cast<T>(this System.Object o) where T : class
    {
        return o as T;
    }

}
