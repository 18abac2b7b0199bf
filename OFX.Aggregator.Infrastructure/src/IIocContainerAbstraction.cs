using System;
using System.Collections;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Represents an IoC container.
   /// Because of the nature of generics, the static methods that expose the type-safe Resolve{T} methods are in <see cref="IocContainerAbstractionExtensionMethods"/>
   /// </summary>
   public interface IIocContainerAbstraction
   {
      /// <summary>
      /// Adds an instance of a component to the container.
      /// </summary>
      /// <typeparam name="T">The type of class to instantiate.</typeparam>
      /// <param name="serviceType"></param>
      /// <param name="instance"></param>
      /// <remarks>The object instance will be automatically disposed when the container is disposed.</remarks>
      void AddComponentInstance<T>(Type serviceType, Object instance);

      /// <summary>
      /// Removes the component instance from the container and disposes of it.
      /// </summary>
      /// <param name="instance">The instance.</param>
      void ReleaseComponent(Object instance);

      /// <summary>
      /// The primary resolve call. This is preferably an internal method, so that the user can expose it by establishing style and control.
      /// </summary>
      /// <param name="service">The service.</param>
      /// <param name="key">The key.</param>
      /// <param name="parameters">The parameters.</param>
      /// <returns></returns>
      Object Resolve(Type service, String key, IDictionary parameters);
   }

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
