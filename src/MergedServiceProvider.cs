/*
 * Keeps one static registry of Provider services keyed by a type argument, plus a boot flag that
 * decides when each service's Start runs. Bind calls Awake at once, and also calls Start if
 * StartServices has already run, so a late binding still gets both calls. StartServices starts
 * everything bound so far, and does so only once. Destroy only clears the boot flag, so entries
 * stay and a later StartServices starts them all again.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;

public static class MergedServiceProvider
{

    private static readonly Dictionary<System.Type, Provider> _serviceDict = new Dictionary<System.Type, Provider>();

    public static bool isBooted { get; private set; }

    public static void Bind<T>(Provider service)
    {
        var type = typeof(T);
        if (_serviceDict.ContainsKey(type))
        {
            throw new Exception("Service already loaded for: " + type);
        }

        _serviceDict.Add(type, service);
        service.Awake();
        if (isBooted) {
            service.Start();
        }
    }

    public static void UnBind<T>()
    {
        var type = typeof(T);
        if (!_serviceDict.ContainsKey(type))
        {
            throw new Exception("Service(" + type + ") not present");
        }

        _serviceDict[type].Destroy();
        _serviceDict.Remove(type);
    }

    public static void StartServices()
    {
        if (isBooted) {
            return;
        }

        foreach (var service in _serviceDict.Values)
        {
            service.Start();
        }

        isBooted = true;
    }

    public static bool HasService<T>()
    {
        var type = typeof(T);

        if (_serviceDict.ContainsKey(type))
        {
            return true;
        }

        return false;
    }

    public static T GetService<T>()
    {
        var type = typeof(T);

        if (_serviceDict.ContainsKey(type))
        {
            // The key is T, not the provider's runtime type. If the stored provider isn't a T,
            // this cast throws; a missing key yields default(T) instead.
            return (T)(object)_serviceDict[type];
        }

        return default(T);
    }

    public static void Destroy() {
        isBooted = false;
    }
}
