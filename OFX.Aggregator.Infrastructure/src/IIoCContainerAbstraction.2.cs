namespace OFX.Aggregator.Infrastructure
{
    using System;
    using System.Collections;

    /// <summary>
    /// Abstractions for the IoC container for IoC And DI.
    /// </summary>
    public interface IIoCContainerAbstraction
    {
        void AddComponentInstance<T>(Type serviceType, object instance);

        void ReleaseComponent(object instance);

        T Resolve<T>();

        T Resolve<T>(string key);

        T Resolve<T>(IDictionary parameters);

        T Resolve<T>(string key, IDictionary parameters);
    }
}
