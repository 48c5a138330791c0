// Replaces the outside library BizKit (not served by any package registry): the model factory interface.

namespace BizKit.Data.Model
{
    public interface IFactory
    {
        T Create<T>();

        string SerializeToJson(object model);

        T DeserializeFromJson<T>(string json);
    }
}
