// Replaces the outside library BizKit (not served by any package registry): the model factory.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace BizKit.Data.Model
{
    // Models of interfaces: a change of a property, or inside the collection or model it holds, raises PropertyChanged.
    public class ModelFactory : IFactory
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() },
        });

        public T Create<T>()
        {
            return (T)Create(typeof(T));
        }

        public string SerializeToJson(object model)
        {
            return ToJson(model).ToString(Formatting.Indented);
        }

        public T DeserializeFromJson<T>(string json)
        {
            return (T)FromJson(typeof(T), JObject.Parse(json));
        }

        private static object Create(Type type)
        {
            var interceptor = new ModelInterceptor(type);
            var additional = typeof(INotifyPropertyChanged).IsAssignableFrom(type) ? Type.EmptyTypes : new[] { typeof(INotifyPropertyChanged) };
            interceptor.Proxy = Generator.CreateInterfaceProxyWithoutTarget(type, additional, interceptor);
            return interceptor.Proxy;
        }

        private static Type ItemType(Type type)
        {
            if (!type.IsGenericType)
                return null;
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(ICollection<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>)
                ? type.GetGenericArguments()[0]
                : null;
        }

        private static IList NewCollection(Type itemType)
        {
            return (IList)Activator.CreateInstance(typeof(ObservableCollection<>).MakeGenericType(itemType));
        }

        private static ModelInterceptor InterceptorOf(object value)
        {
            return (value as IProxyTargetAccessor)?.GetInterceptors().OfType<ModelInterceptor>().FirstOrDefault();
        }

        private static JToken ToJson(object value)
        {
            var model = InterceptorOf(value);
            if (model != null)
                return new JObject(model.Properties.Select(property => new JProperty(property.Name, ToJson(model.Get(property.Name)))));
            if (value is IEnumerable items && !(value is string))
                return new JArray(items.Cast<object>().Select(ToJson));
            return value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
        }

        private static object FromJson(Type type, JToken token)
        {
            if (token.Type == JTokenType.Null)
                return null;
            var itemType = ItemType(type);
            if (itemType != null)
            {
                var items = NewCollection(itemType);
                foreach (var item in token)
                    items.Add(FromJson(itemType, item));
                return items;
            }
            if (!type.IsInterface)
                return token.ToObject(type, Serializer);
            var model = Create(type);
            var interceptor = InterceptorOf(model);
            foreach (var property in interceptor.Properties.Where(property => token[property.Name] != null))
                interceptor.Set(property.Name, FromJson(property.PropertyType, token[property.Name]));
            return model;
        }

        private sealed class ModelInterceptor : IInterceptor
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            private readonly Dictionary<string, Action> _unhooks = new Dictionary<string, Action>();
            private PropertyChangedEventHandler _propertyChanged;

            public ModelInterceptor(Type type)
            {
                Properties = new[] { type }.Concat(type.GetInterfaces()).SelectMany(item => item.GetProperties()).ToArray();
                foreach (var property in Properties)
                {
                    var propertyType = property.PropertyType;
                    var itemType = ItemType(propertyType);
                    Store(property.Name, itemType != null
                        ? NewCollection(itemType)
                        : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
                }
            }

            public PropertyInfo[] Properties { get; }

            public object Proxy { get; set; }

            public object Get(string name)
            {
                return _values[name];
            }

            public void Set(string name, object value)
            {
                if (Equals(_values[name], value))
                    return;
                Store(name, value);
                Raise(name);
            }

            public void Intercept(IInvocation invocation)
            {
                var name = invocation.Method.Name;
                if (name == "add_PropertyChanged")
                    _propertyChanged += (PropertyChangedEventHandler)invocation.Arguments[0];
                else if (name == "remove_PropertyChanged")
                    _propertyChanged -= (PropertyChangedEventHandler)invocation.Arguments[0];
                else if (name.StartsWith("get_", StringComparison.Ordinal))
                    invocation.ReturnValue = Get(name.Substring(4));
                else if (name.StartsWith("set_", StringComparison.Ordinal))
                    Set(name.Substring(4), invocation.Arguments[0]);
            }

            private void Store(string name, object value)
            {
                if (_unhooks.TryGetValue(name, out var unhook))
                    unhook?.Invoke();
                _values[name] = value;
                _unhooks[name] = Hook(value, () => Raise(name));
            }

            private void Raise(string name)
            {
                _propertyChanged?.Invoke(Proxy, new PropertyChangedEventArgs(name));
            }

            private static Action Hook(object value, Action changed)
            {
                PropertyChangedEventHandler onItemChanged = (sender, e) => changed();
                if (value is INotifyCollectionChanged collection)
                {
                    var items = new List<INotifyPropertyChanged>();
                    void Unhook()
                    {
                        items.ForEach(item => item.PropertyChanged -= onItemChanged);
                    }
                    void HookItems()
                    {
                        items = ((IEnumerable)value).OfType<INotifyPropertyChanged>().ToList();
                        items.ForEach(item => item.PropertyChanged += onItemChanged);
                    }
                    NotifyCollectionChangedEventHandler onCollectionChanged = (sender, e) =>
                    {
                        Unhook();
                        HookItems();
                        changed();
                    };
                    HookItems();
                    collection.CollectionChanged += onCollectionChanged;
                    return () =>
                    {
                        collection.CollectionChanged -= onCollectionChanged;
                        Unhook();
                    };
                }
                if (value is INotifyPropertyChanged model)
                {
                    model.PropertyChanged += onItemChanged;
                    return () => model.PropertyChanged -= onItemChanged;
                }
                return null;
            }
        }
    }
}
