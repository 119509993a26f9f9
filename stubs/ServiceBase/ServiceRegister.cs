// Stand-in for the maker's ServiceRegister module registry: a module is an assembly whose
// [SingletonService] classes are registered as singletons under the interfaces they implement.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace ServiceRegister;

public interface IModule;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class SingletonServiceAttribute : Attribute
{
    /// <param name="registerAsSelf">Whether the class is also registered as itself, one instance then serving every interface.</param>
    public SingletonServiceAttribute(bool registerAsSelf)
    {
        RegisterAsSelf = registerAsSelf;
    }

    public bool RegisterAsSelf { get; }
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddModule<TModule>(this IServiceCollection services) where TModule : IModule
    {
        foreach (var type in typeof(TModule).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
        {
            var attribute = type.GetCustomAttribute<SingletonServiceAttribute>();
            if (attribute == null) continue;

            if (attribute.RegisterAsSelf) services.AddSingleton(type);
            foreach (var serviceType in type.GetInterfaces())
            {
                if (attribute.RegisterAsSelf) services.AddSingleton(serviceType, provider => provider.GetRequiredService(type));
                else services.AddSingleton(serviceType, type);
            }
        }

        return services;
    }
}
