using System.Collections;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// A singleton container that can be used to register components.
   /// </summary>
   public static class SingletonContainer
   {
      /// <summary>
      /// Setups the specified container implementation.
      /// </summary>
      /// <param name="containerImplementation">The container implementation.</param>
      public static void Setup (IIocContainerAbstraction containerImplementation)
      {
         // The last call wins; every Resolve overload reads this field, so Setup must run before
         // any of them or they throw NullReferenceException.
         SingletonContainer.staticContainerImplementation = containerImplementation;
      }

      /// <summary>
      /// Resolves this instance.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <returns></returns>
      public static T Resolve<T>()
      {
         // Delegates to the extension method, which passes a null key and null parameters to the
         // container.
         return SingletonContainer.staticContainerImplementation.Resolve<T>();
      }

      /// <summary>
      /// Resolves this instance.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="parameters">The parameters.</param>
      /// <returns></returns>
      public static T Resolve<T>(IDictionary parameters)
      {
         return SingletonContainer.staticContainerImplementation.Resolve<T>(parameters);
      }

      /// <summary>
      /// Resolves this instance.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="key">The key.</param>
      /// <returns></returns>
      public static T Resolve<T>(string key)
      {
         return SingletonContainer.staticContainerImplementation.Resolve<T>(key);
      }

      /// <summary>
      /// Resolves the specified key.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="key">The key.</param>
      /// <param name="parameters">The parameters.</param>
      /// <returns></returns>
      public static T Resolve<T>(string key, IDictionary parameters)
      {
         return SingletonContainer.staticContainerImplementation.Resolve<T>(key, parameters);
      }

      /// <summary>
      /// Shared by all threads with no locking, so swapping the container while resolves are
      /// running has no ordering guarantee.
      /// </summary>
      private static IIocContainerAbstraction staticContainerImplementation;
   }
}
