/*
 * Gives static access to the application host's services; Host must be set before any other member
 * is used, since Provider reads Host.Services.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;

namespace Velribex.DevOps.Logic
{
    public static class ServiceHost
    {
        public static IHost Host { get; set; }
        public static IServiceProvider Provider
        {
            get
            {
                return Host.Services;
            }
        }
        public static IServiceScope Scope
        {
            get
            {
                // Every read of Scope creates a new scope.
                return Provider.CreateScope();
            }
        }

        public static T GetRequiredService<T>(IServiceScope scope)
        {
            return scope.ServiceProvider.GetRequiredService<T>();
        }

        public static T GetRequiredService<T>()
        {
            // Each call opens its own scope, so scoped services resolved by separate calls are
            // separate instances.
            return Provider.CreateScope().ServiceProvider.GetRequiredService<T>();
        }
    }
}
