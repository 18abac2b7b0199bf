using System.Collections;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Extension methods for <see cref="IIocContainerAbstraction"/>.
   /// </summary>
   public static class IocContainerAbstractionExtensionMethods
   {
      /// <summary>
      /// Resolves this instance.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="container">The container.</param>
      /// <returns></returns>
      public static T Resolve<T>(this IIocContainerAbstraction container)
      {
         // The cast throws InvalidCastException if the container returns an object not assignable
         // to T, and returns null for reference types when it returns null.
         return (T)container.Resolve (typeof (T), null, null);
      }

      /// <summary>
      /// Resolves the specified parameters.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="container">The container.</param>
      /// <param name="parameters">The parameters.</param>
      /// <returns></returns>
      public static T Resolve<T>(this IIocContainerAbstraction container, IDictionary parameters)
      {
         // No key is given, so the container resolves by service type alone, with parameters
         // passed through unchanged.
         return (T)container.Resolve (typeof (T), null, parameters);
      }

      /// <summary>
      /// Resolves the specified key.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="container">The container.</param>
      /// <param name="key">The key.</param>
      /// <returns></returns>
      public static T Resolve<T>(this IIocContainerAbstraction container, string key)
      {
         // Parameters are null here, so only the key narrows the lookup.
         return (T)container.Resolve (typeof (T), key, null);
      }

      /// <summary>
      /// Resolves the specified key.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="container">The container.</param>
      /// <param name="key">The key.</param>
      /// <param name="parameters">The parameters.</param>
      /// <returns></returns>
      public static T Resolve<T>(this IIocContainerAbstraction container, string key, IDictionary parameters)
      {
         return (T)container.Resolve (typeof (T), key, parameters);
      }
   }
}
