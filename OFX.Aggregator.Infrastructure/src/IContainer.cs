/*
 * Declares a contract that resolves instances of a type, optionally by string key and with a
 * parameter dictionary.
 */
namespace OFX.Aggregator.Infrastructure
{
	public interface IContainer
	{
		T Resolve<T>();
		T Resolve<T>(System.Collections.IDictionary parameters);
		T Resolve<T>(string key);
		T Resolve<T>(string key, System.Collections.IDictionary parameters);
	}
}
