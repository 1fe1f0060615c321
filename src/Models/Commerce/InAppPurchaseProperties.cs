/*
 * Models the store-specific settings of an in-app purchase as one abstract base with an Apple, a
 * Google and an Epic subclass. Callers read Provider first and then the matching typed accessor:
 * each subclass returns itself from its own accessor and throws InvalidOperationException from the
 * other two. JSON comes in through fromJson, which hands the text to
 * InAppPurchasePropertiesConverter. The converter reads the "provider" field, creates the matching
 * subclass, and fills its tagged properties from the same JSON. Writing through the converter is
 * switched off.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Platform.Sdk.Models.Commerce
{
  public abstract class InAppPurchaseProperties
  {
    /// <summary>
    /// These three strings are both the Provider values the subclasses report and the case labels
    /// the converter compares with the JSON "provider" field, so changing one changes both sides.
    /// </summary>
    public const String PROVIDER_APPLE = "apple", PROVIDER_GOOGLE = "google", PROVIDER_EPIC = "epic";
    public virtual String Provider { get; }
    public virtual AppleIAPProperties AppleProperties { get; }
    public virtual GoogleIAPProperties GoogleProperties { get; }
    public virtual EpicIAPProperties EpicProperties { get; }
    protected InAppPurchaseProperties() { }
    /// <summary>
    /// Null input gives null instead of an exception; any other text must name a known provider, or
    /// the converter throws JsonSerializationException.
    /// </summary>
    internal static InAppPurchaseProperties fromJson(String json) => json != null ? JsonConvert.DeserializeObject<InAppPurchaseProperties>(json, new InAppPurchasePropertiesConverter()) : null;
  }

  public class AppleIAPProperties : InAppPurchaseProperties
  {
    public override String Provider { get => PROVIDER_APPLE; }

    /// <summary>
    /// Returning this gives a caller who has checked Provider the typed object without a cast.
    /// </summary>
    public override AppleIAPProperties AppleProperties { get => this; }

    /// <exception cref="InvalidOperationException"/>
    public override GoogleIAPProperties GoogleProperties { get => throw new InvalidOperationException("Provider is Apple, not Google"); }

    /// <exception cref="InvalidOperationException"/>
    public override EpicIAPProperties EpicProperties { get => throw new InvalidOperationException("Provider is Apple, not Epic"); }

    /// <summary>
    /// The internal setter keeps these values read-only to code outside this assembly, and
    /// JsonProperty still lets the serializer set them.
    /// </summary>
    [JsonProperty("bundleId")]
    public String BundleId { get; internal set; }

    [JsonProperty("productIds")]
    public List<String> ProductIds { get; internal set; }

    public override string ToString()
    {
      return "(InAppPurchaseProperties:" +
          "[Provider:" + Provider + "]" +
          "[BundleId:" + BundleId + "]" +
          "[ProductIds:" + Util.Utils.DumpList(ProductIds) + "])";
    }
  }

  public class GoogleIAPProperties : InAppPurchaseProperties
  {
    public override String Provider { get => PROVIDER_GOOGLE; }

    public override GoogleIAPProperties GoogleProperties { get => this; }

    /// <exception cref="InvalidOperationException"/>
    public override AppleIAPProperties AppleProperties { get => throw new InvalidOperationException("Provider is Google, not Apple"); }

    /// <exception cref="InvalidOperationException"/>
    public override EpicIAPProperties EpicProperties { get => throw new InvalidOperationException("Provider is Google, not Epic"); }

    [JsonProperty("productId")]
    public String ProductId { get; internal set; }

    public override string ToString()
    {
      return "(InAppPurchaseProperties:" +
          "[Provider:" + Provider + "]" +
          "[ProductId:" + ProductId + "])";
    }
  }
  public class EpicIAPProperties : InAppPurchaseProperties
  {
    public override String Provider { get => PROVIDER_EPIC; }

    public override EpicIAPProperties EpicProperties { get => this; }

    /// <exception cref="InvalidOperationException"/>
    public override AppleIAPProperties AppleProperties { get => throw new InvalidOperationException("Provider is Epic, not Apple"); }

    /// <exception cref="InvalidOperationException"/>
    public override GoogleIAPProperties GoogleProperties { get => throw new InvalidOperationException("Provider is Epic, not Google"); }

    [JsonProperty("catalogItemIds")]
    public List<String> CatalogItemIds { get; internal set; }

    [JsonProperty("entitlementIds")]
    public List<String> EntitlementIds { get; internal set; }

    public override string ToString()
    {
      return "(InAppPurchaseProperties:" +
          "[Provider:" + Provider + "]" +
          "[ProductIds:" + Util.Utils.DumpList(CatalogItemIds) + "]" +
          "[EntitlementIds:" + Util.Utils.DumpList(EntitlementIds) + "])";
    }
  }

  internal class InAppPurchasePropertiesConverter : JsonConverter
  {
    /// <summary>
    /// Accepts the base type and every subclass, because IsAssignableFrom holds for each of them.
    /// </summary>
    public override Boolean CanConvert(Type objectType) => typeof(InAppPurchaseProperties).IsAssignableFrom(objectType);

    /// <summary>
    /// Because CanWrite is false, the serializer does not call WriteJson and writes these objects
    /// with its default handling.
    /// </summary>
    public override Boolean CanWrite => false;

    /// <exception cref="InvalidOperationException"/>
    public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer) => throw new InvalidOperationException();

    /// <exception cref="JsonSerializationException"/>
    public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
    {
      // Loading the whole object first lets "provider" be read wherever it appears among the
      // properties.
      var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
      // A missing "provider" gives null here, and null falls through to the default case below.
      var provider = (String)obj["provider"];
      InAppPurchaseProperties iapp;
      switch (provider)
      {
        case InAppPurchaseProperties.PROVIDER_APPLE:
          iapp = new AppleIAPProperties();
          break;
        case InAppPurchaseProperties.PROVIDER_GOOGLE:
          iapp = new GoogleIAPProperties();
          break;
        case InAppPurchaseProperties.PROVIDER_EPIC:
          iapp = new EpicIAPProperties();
          break;
        default:
          throw new JsonSerializationException("Unrecognized IAP Provider name: " + provider);
      }
      // A new reader over the loaded object is needed because the original reader has already been
      // consumed; Populate then fills the instance chosen by the switch.
      serializer.Populate(obj.CreateReader(), iapp);
      return iapp;
    }
  }
}
