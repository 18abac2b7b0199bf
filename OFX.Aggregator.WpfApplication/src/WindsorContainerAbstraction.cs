/*
 * Adapts a Castle Windsor container to IIocContainerAbstraction. The public constructor configures
 * the container from the XML file config\IoC.config, and the remaining members forward to the
 * container or its kernel.
 */
using System;
using System.Collections;
using OFX.Aggregator.Infrastructure;
using Castle.Windsor;
using Castle.Windsor.Configuration.Interpreters;

namespace OFX.Aggregator.WpfApplication
{
    public class WindsorContainerAbstraction : IIocContainerAbstraction
    {
        private readonly IWindsorContainer container;

        public WindsorContainerAbstraction()
        {
            container = new WindsorContainer(new XmlInterpreter("config\\IoC.config"));
        }

        private WindsorContainerAbstraction(IWindsorContainer container)
        {
            this.container = container;
        }

        public IWindsorContainer Instance
        {
            get { return container; }
        }

        public void AddComponentInstance<T>(Type serviceType, object instance)
        {
            Instance.Kernel.AddComponentInstance<T>(serviceType, instance);
        }

        public void ReleaseComponent(object instance)
        {
            Instance.Kernel.ReleaseComponent(instance);
        }

        /// <summary>
        /// Chooses the Windsor Resolve overload by which of key and parameters are null, so null
        /// means "not given". For example, a key with no parameters resolves by name and service
        /// type, and parameters with no key resolve by service type alone.
        /// </summary>
        public object Resolve(Type service, string key, IDictionary parameters)
        {
            if (key == null && parameters == null)
            {
                return container.Resolve(service);
            }
            if (parameters == null)
            {
                return container.Resolve(key, service);
            }
            if (key == null)
            {
                return container.Resolve(service, parameters);
            }
            return container.Resolve(key, service, parameters);
        }
    }
}
