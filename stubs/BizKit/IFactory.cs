// Replaces the outside library BizKit (not served by any package registry): the model factory interface.

namespace BizKit.Data.Model
{
    /// <summary>
    /// Creates instances of model interfaces: every property stores its value, changes raise
    /// PropertyChanged, and collection properties start empty and observable.
    /// </summary>
    public interface IFactory
    {
        T Create<T>();

        string SerializeToJson(object model);

        T DeserializeFromJson<T>(string json);
    }
}
