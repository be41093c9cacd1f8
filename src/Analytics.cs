/*
 * Creates one Google Analytics tracker from a Resources prefab on the first Init call, keeps it
 * across scene loads and starts its session. Later calls return early. The session stops when this
 * component is destroyed.
 */
using System;
using UnityEngine;
 
[RequireComponent(typeof(GoogleAnalyticsV3))]
public class Analytics : MonoBehaviour
{
    public static GoogleAnalyticsV3 GA { get; private set; }
 
    void OnDestroy()
    {
        if (GA != null)
            GA.StopSession();
    }
 
    public static void Init()
    {
        if (GA != null)
            return;
 
        // The prefab is loaded by this class's name, and the clone is renamed to match.
        GA =
            Instantiate(Resources.Load<GoogleAnalyticsV3>(typeof(Analytics).Name));
 
        DontDestroyOnLoad(GA.gameObject);
        GA.name = typeof(Analytics).Name;
 
        GA.StartSession();
    }
}
 
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
 
    }
}
