/*
 * Keeps one Unity container in static state and resolves types from it; SetResolver must run
 * before any Resolve call, and IsSet lets callers check that it has.
 */
using Unity;
using Unity.Resolution;
using System;


namespace FENLEVIA.App.Utilities
{
    public static class Resolver
    {
        public static bool IsSet { get; set; } = false;

        private static UnityContainer _container;

        public static object Resolve(Type type)
        {
            return _container.Resolve(type, Array.Empty<ResolverOverride>());
        }

        public static T Resolve<T>()
        {
            return _container.Resolve<T>(Array.Empty<ResolverOverride>());
        }

        public static void SetResolver(UnityContainer container)
        {
            _container = container;
            IsSet = true;
        }
    }
}
