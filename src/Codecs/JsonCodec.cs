/*
 * Turns models into UTF-8 JSON in pooled buffers and back, labelled application/json. Serialize
 * calls JsonConvert without Settings. Deserialize uses Settings, whose contract resolver and
 * InAppPurchaseProperties converter let constructor-only models and the abstract purchase
 * properties be read.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Platform.Sdk.Models.Commerce;
using Platform.Sdk.Util;

namespace Platform.Sdk.Codecs
{
    public class JsonCodec : ICodec
    {
        private static readonly MediaTypeHeaderValue MediaType = new MediaTypeHeaderValue("application/json");
        // InAppPurchaseProperties is abstract: the models' converter picks its class by provider
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new ModelContractResolver(), Converters = { new InAppPurchasePropertiesConverter() }
        };

        public ReusableBuffer Serialize(object value)
        {
            if (value == null) return null;

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            // The pooled buffer is asked for exactly the encoded size. For example, 42 UTF-8 bytes
            // are written and the segment spans those 42 bytes from the start of the buffer's
            // array.
            var buffer = BufferPool.GetBuffer(bytes.Length);
            buffer.Stream.Write(bytes, 0, bytes.Length);
            buffer.ContentSegment = new ArraySegment<byte>(buffer.Array, 0, bytes.Length);
            return buffer;
        }

        public MediaTypeHeaderValue GetMediaType()
        {
            return MediaType;
        }

        public T Deserialize<T>(ReusableBuffer buffer)
        {
            // a STOMP body ends in a NUL
            var json = Encoding.UTF8.GetString(buffer.Array, buffer.Position, buffer.Length - buffer.Position).TrimEnd('\0');
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    
        /// <summary>
        /// Models without a default constructor and with several others (PingPayload) are made with their fullest one.
        /// </summary>
        private class ModelContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                // Only types for which Json.NET chose no creator of its own reach this branch.
                if (contract.DefaultCreator == null && contract.CreatorParameters.Count == 0)
                {
                    // Ties in parameter count go to whichever constructor GetConstructors lists
                    // first, and that order is not defined. For example, with constructors of 1, 3
                    // and 3 parameters, one of the two 3-parameter ones is used.
                    var constructor = objectType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                    if (constructor != null)
                    {
                        contract.OverrideCreator = args => constructor.Invoke(args);
                        // Each constructor parameter is bound to the property with the matching
                        // name, so the JSON fields feed the constructor's arguments.
                        foreach (var parameter in CreateConstructorParameters(constructor, contract.Properties))
                        {
                            contract.CreatorParameters.Add(parameter);
                        }
                    }
                }
                return contract;
            }
        }
    }
}
