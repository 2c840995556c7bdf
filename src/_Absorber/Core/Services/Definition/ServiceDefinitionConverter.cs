/*
 * Json.NET converter for the service definition hierarchy. ReadJson loads the whole object, then
 * either reuses a supplied instance or has Create pick one. It drops "$type" and populates the
 * instance from what remains. Create tries, in order, the "Type" value, then "$type", then the
 * requested type itself when it is concrete.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceProvider;

namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// Reads a service definition as the concrete class its "Type" names (ServiceType, by name or
    /// number, through ServiceDefinitionExtensions.GetDefinition); an entry without "Type" may name
    /// its class with "$type" instead, which must be a concrete ServiceDefinition of this assembly.
    /// The object's properties are then filled in as usual. Writing uses the default serializer.
    /// </summary>
    public class ServiceDefinitionConverter : JsonConverter
    {
        private const string TypePropertyName = nameof(ServiceDefinition.Type);
        private const string TypeNamePropertyName = "$type";

        /// <summary>
        /// With CanWrite false, Json.NET writes definitions itself and never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(ServiceDefinition).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // The whole object is buffered because "Type" may come after the properties it decides
            // the class for.
            JObject json = JObject.Load(reader);
            // A supplied instance is reused as is, so "Type" and "$type" then do not choose the
            // class.
            ServiceDefinition definition = existingValue as ServiceDefinition ?? Create(json, objectType);

            // $type has done its job; it must not reach Populate as a property.
            json.Remove(TypeNamePropertyName);
            using (JsonReader propertiesReader = json.CreateReader())
            {
                // "Type" is left in place and is populated like any other property.
                serializer.Populate(propertiesReader, definition);
            }

            return definition;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException($"{nameof(ServiceDefinitionConverter)} only reads; definitions are written by the default serializer.");
        }

        private static ServiceDefinition Create(JObject json, Type objectType)
        {
            JToken typeToken = GetProperty(json, TypePropertyName);
            if (typeToken != null && typeToken.Type != JTokenType.Null)
            {
                ServiceType serviceType = ReadServiceType(typeToken);
                // The instance GetDefinition returns is the one populated and returned.
                if (serviceType.GetDefinition() is not ServiceDefinition byServiceType)
                    throw new JsonSerializationException($"Service type {serviceType} has no service definition class");
                // Asking for one definition class while "Type" names a service served by another
                // throws rather than returning the mismatch.
                if (!objectType.IsInstanceOfType(byServiceType))
                    throw new JsonSerializationException($"Service type {serviceType} gives {byServiceType.GetType().Name}, which is not a {objectType.Name}");
                return byServiceType;
            }

            // Unlike "Type", "$type" is matched with exact case.
            JToken typeNameToken = json[TypeNamePropertyName];
            if (typeNameToken is { Type: JTokenType.String })
            {
                // With throwOnError false an unknown name gives null, which the check below
                // rejects.
                Type named = System.Type.GetType((string)typeNameToken, false);
                if (named is null || named.IsAbstract || named.IsGenericType || named.Assembly != typeof(ServiceDefinition).Assembly
                    || !objectType.IsAssignableFrom(named))
                    throw new JsonSerializationException($"\"{typeNameToken}\" is not a service definition class");
                return (ServiceDefinition)Activator.CreateInstance(named);
            }

            // Without either property a concrete requested type is simply instantiated; an
            // abstract one cannot be, and the method throws.
            if (!objectType.IsAbstract)
                return (ServiceDefinition)Activator.CreateInstance(objectType);

            throw new JsonSerializationException($"A service definition needs a \"{TypePropertyName}\" to pick its class");
        }

        private static ServiceType ReadServiceType(JToken token)
        {
            if (token.Type == JTokenType.Integer)
            {
                // Numbers must be defined members, so an integer with no matching ServiceType
                // throws below.
                int number = token.Value<int>();
                if (Enum.IsDefined(typeof(ServiceType), number))
                    return (ServiceType)number;
            }
            else if (token.Type == JTokenType.String
                     && Enum.TryParse((string)token, true, out ServiceType parsed)
                     && Enum.IsDefined(typeof(ServiceType), parsed))
            {
                // Enum.TryParse also accepts numeric strings such as "999", so IsDefined guards
                // the string path too.
                return parsed;
            }

            throw new JsonSerializationException($"Unknown service type {token}");
        }

        /// <summary>
        /// Property names are matched without regard to case, as Populate does.
        /// </summary>
        private static JToken GetProperty(JObject json, string name)
        {
            // So "type" or "TYPE" in the JSON still chooses the class.
            return json.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
