/*
 * Turns SDK request and payload models into finished FlatBuffers messages. Encode(object) looks up
 * the value's exact runtime type in a static dispatch table, takes a buffer from BufferPool, wraps
 * it in a FlatBufferBuilder and runs the matching encoder, then returns the pooled buffer that now
 * holds the bytes. Each per-type Encode overload keeps the order the FlatBuffers builder requires:
 * it creates every string, byte vector, nested table and vector first, then starts the root table,
 * adds its fields, ends it and calls Finish once. A few shared helpers build nested signed tables
 * or null-checked string lists for several overloads, and two parsers map text values onto schema
 * enums.
 */
using System;
using System.Collections.Generic;

using com.daldedor.studio.contracts.client_account;
using com.daldedor.studio.contracts.client_commerce;
using com.daldedor.studio.contracts.client_config;
using com.daldedor.studio.contracts.client_friend;
using com.daldedor.studio.contracts.client_gameserver;
using com.daldedor.studio.contracts.client_inbox;
using com.daldedor.studio.contracts.client_inventory;
using com.daldedor.studio.contracts.client_matchmaker;
using com.daldedor.studio.contracts.client_migration;
using com.daldedor.studio.contracts.client_profile;
using com.daldedor.studio.contracts.client_query;
using com.daldedor.studio.contracts.client_routing;
using com.daldedor.studio.contracts.client_user;
using com.daldedor.studio.contracts.client_websocket;

using Google.FlatBuffers;
using Platform.Sdk.Util;

namespace Platform.Sdk.Flatbuffers
{
    using Platform.Sdk.Models;
    using Platform.Sdk.Models.Account;
    using Platform.Sdk.Models.Commerce;
    using Platform.Sdk.Models.Config;
    using Platform.Sdk.Models.Friend;
    using Platform.Sdk.Models.GameServer;
    using Platform.Sdk.Models.Inbox;
    using Platform.Sdk.Models.Inventory;
    using Platform.Sdk.Models.Matchmaking;
    using Platform.Sdk.Models.Migration;
    using Platform.Sdk.Models.Profile;
    using Platform.Sdk.Models.Query;
    using Platform.Sdk.Models.Routing;
    using Platform.Sdk.Models.User;
    using Platform.Sdk.Models.WebSocket;

    /// <summary>
    /// Static extension class whose overloads are reached through the Map table below, so each
    /// model type needs both an overload or WriteFb method and a Map entry before Encode(object)
    /// can serialize it.
    /// </summary>
    internal static class Encoders
    {
        /// <summary>
        /// Dispatch table keyed by exact runtime type, filled once during static initialization and
        /// only read afterwards. Each lambda casts the boxed value and calls the overload for that
        /// type, so a subclass of a listed type finds no entry and makes Encode(object) throw.
        /// CancelDirectMatch and SessionStart are the only entries that call the model's own
        /// WriteFb method instead of an overload in this class. A model type listed twice would
        /// make the initializer throw on the duplicate key.
        /// </summary>
        static readonly Dictionary<Type, Action<object, FlatBufferBuilder>> Map = new Dictionary<Type, Action<object, FlatBufferBuilder>>()
        {
            { typeof(AuthRequest), (object request, FlatBufferBuilder builder) => Encode((AuthRequest)request, builder) },
            { typeof(RegisterRequest), (object request, FlatBufferBuilder builder) => Encode((RegisterRequest)request, builder) },
            { typeof(LoginRequest), (object request, FlatBufferBuilder builder) => Encode((LoginRequest)request, builder) },
            { typeof(SessionUpdatePayload), (object request, FlatBufferBuilder builder) => Encode((SessionUpdatePayload)request, builder) },
            { typeof(PurchaseShopOfferingsRequest), (object request, FlatBufferBuilder builder) => Encode((PurchaseShopOfferingsRequest)request, builder) },
            { typeof(FulfillAppleInAppPurchaseRequest), (object request, FlatBufferBuilder builder) => Encode((FulfillAppleInAppPurchaseRequest)request, builder) },
            { typeof(FulfillGoogleInAppPurchaseRequest), (object request, FlatBufferBuilder builder) => Encode((FulfillGoogleInAppPurchaseRequest)request, builder) },
            { typeof(FulfillEpicInAppPurchaseRequest), (object request, FlatBufferBuilder builder) => Encode((FulfillEpicInAppPurchaseRequest)request, builder) },
            { typeof(RedeemCouponsRequest), (object request, FlatBufferBuilder builder) => Encode((RedeemCouponsRequest)request, builder) },
            { typeof(VerifyCouponsRequest), (object request, FlatBufferBuilder builder) => Encode((VerifyCouponsRequest)request, builder) },
            { typeof(GetInvoiceRequest), (object request, FlatBufferBuilder builder) => Encode((GetInvoiceRequest)request, builder) },
            { typeof(ConfigDocumentGetMultipleRequest), (object request, FlatBufferBuilder builder) => Encode((ConfigDocumentGetMultipleRequest)request, builder) },
            { typeof(ConfigDocumentGetRequest), (object request, FlatBufferBuilder builder) => Encode((ConfigDocumentGetRequest)request, builder) },
            { typeof(GetAllFriendRequestsRequest), (object request, FlatBufferBuilder builder) => Encode((GetAllFriendRequestsRequest)request, builder) },
            { typeof(GetAllFriendsRequest), (object request, FlatBufferBuilder builder) => Encode((GetAllFriendsRequest)request, builder) },
            { typeof(FriendAction), (object request, FlatBufferBuilder builder) => Encode((FriendAction)request, builder) },
            { typeof(NamedFriendAction), (object request, FlatBufferBuilder builder) => Encode((NamedFriendAction)request, builder) },
            { typeof(SelfAction), (object request, FlatBufferBuilder builder) => Encode((SelfAction)request, builder) },
            { typeof(GameMessage), (object request, FlatBufferBuilder builder) => Encode((GameMessage)request, builder) },
            { typeof(JoinGameRequest), (object request, FlatBufferBuilder builder) => Encode((JoinGameRequest)request, builder) },
            { typeof(GetInboxMessageRequest), (object request, FlatBufferBuilder builder) => Encode((GetInboxMessageRequest)request, builder) },
            { typeof(LatestInboxMessagesRequest), (object request, FlatBufferBuilder builder) => Encode((LatestInboxMessagesRequest)request, builder) },
            { typeof(MarkReceivedRequest), (object request, FlatBufferBuilder builder) => Encode((MarkReceivedRequest)request, builder) },
            { typeof(MarkSeenRequest), (object request, FlatBufferBuilder builder) => Encode((MarkSeenRequest)request, builder) },
            { typeof(CreateCollectionRequest), (object request, FlatBufferBuilder builder) => Encode((CreateCollectionRequest)request, builder) },
            { typeof(DeleteCollectionRequest), (object request, FlatBufferBuilder builder) => Encode((DeleteCollectionRequest)request, builder) },
            { typeof(GetCollectionRequest), (object request, FlatBufferBuilder builder) => Encode((GetCollectionRequest)request, builder) },
            { typeof(UpdateCollectionRequest), (object request, FlatBufferBuilder builder) => Encode((UpdateCollectionRequest)request, builder) },
            { typeof(AcceptDirectMatch), (object request, FlatBufferBuilder builder) => Encode((AcceptDirectMatch)request, builder) },
            { typeof(BeginMatchmaking), (object request, FlatBufferBuilder builder) => Encode((BeginMatchmaking)request, builder) },
            { typeof(CancelDirectMatch), (object request, FlatBufferBuilder builder) => ((CancelDirectMatch)request).WriteFb(builder) },
            { typeof(CancelMatchmaking), (object request, FlatBufferBuilder builder) => Encode((CancelMatchmaking)request, builder) },
            { typeof(ProposeDirectMatch), (object request, FlatBufferBuilder builder) => Encode((ProposeDirectMatch)request, builder) },
            { typeof(TCGOMigrationRequest), (object request, FlatBufferBuilder builder) => Encode((TCGOMigrationRequest)request, builder) },
            { typeof(ProfileDataGetAllRequest), (object request, FlatBufferBuilder builder) => Encode((ProfileDataGetAllRequest)request, builder) },
            { typeof(ProfileDataGetRequest), (object request, FlatBufferBuilder builder) => Encode((ProfileDataGetRequest)request, builder) },
            { typeof(QueryRequest), (object request, FlatBufferBuilder builder) => Encode((QueryRequest)request, builder) },
            { typeof(ClaimQueryRequest), (object request, FlatBufferBuilder builder) => Encode((ClaimQueryRequest)request, builder) },
            { typeof(ProfileQueryRequest), (object request, FlatBufferBuilder builder) => Encode((ProfileQueryRequest)request, builder) },
            { typeof(InfoQueryRequest), (object request, FlatBufferBuilder builder) => Encode((InfoQueryRequest)request, builder) },
            { typeof(QueryRouteRequest), (object request, FlatBufferBuilder builder) => Encode((QueryRouteRequest)request, builder) },
            { typeof(DataStoreGetRequest), (object request, FlatBufferBuilder builder) => Encode((DataStoreGetRequest)request, builder) },
            { typeof(DataStoreOverwriteRequest), (object request, FlatBufferBuilder builder) => Encode((DataStoreOverwriteRequest)request, builder) },
            { typeof(DataStoreSaveRequest), (object request, FlatBufferBuilder builder) => Encode((DataStoreSaveRequest)request, builder) },
            { typeof(HeartbeatPayload), (object request, FlatBufferBuilder builder) => Encode((HeartbeatPayload)request, builder) },
            { typeof(PingPayload), (object request, FlatBufferBuilder builder) => Encode((PingPayload)request, builder) },
            { typeof(SessionStart), (object request, FlatBufferBuilder builder) => ((SessionStart)request).WriteFb(builder) },
        };
            
        /// <summary>
        /// Entry point: picks the encoder by the value's runtime type and returns the pooled buffer
        /// that the encoder finished into. A null value fails at GetType with a
        /// NullReferenceException before any buffer is taken.
        /// </summary>
        public static ReusableBuffer Encode(object value)
        {
            // Lookup comes before BufferPool.GetBuffer, so an unsupported type throws
            // InvalidOperationException without taking a buffer from the pool.
            if (!Map.TryGetValue(value.GetType(), out var encoder))
                throw new InvalidOperationException("No flatbuffer encoder is defined for type " + value.GetType());
			
			// The buffer comes from a shared pool, and the same object is handed back to the
			// caller rather than the builder.
			var reusableBuffer = BufferPool.GetBuffer();
			// The builder writes into the ByteBuffer that the reusable buffer supplies, so the
			// bytes written by Finish end up in that pooled buffer.
			var builder = new FlatBufferBuilder(reusableBuffer.CreateByteBuffer());
            // Any exception from an encoder, such as a null list or an unknown auth type,
            // propagates from here, and the buffer taken above is not returned.
            encoder(value, builder);
			return reusableBuffer;
        }
		
		/// <summary>
		/// Ping has one string and one scalar, so only the string must be created ahead of
		/// StartPingPayload; scalars can be added while the table is open.
		/// </summary>
		internal static void Encode(this PingPayload request, FlatBufferBuilder builder)
		{
			// The offset must exist before StartPingPayload, because the FlatBuffers builder does
			// not allow creating a string while a table is being built.
			var messageOffset = builder.CreateStringOrNull(request.message);
			com.daldedor.studio.contracts.client_websocket.PingPayload.StartPingPayload(builder);
			com.daldedor.studio.contracts.client_websocket.PingPayload.AddMessage(builder, messageOffset);
			com.daldedor.studio.contracts.client_websocket.PingPayload.AddTimeSent(builder, request.timeSent);
			var offset = com.daldedor.studio.contracts.client_websocket.PingPayload.EndPingPayload(builder);
			
			// Finish records this table as the root of the message; each overload calls it exactly
			// once, for the outermost table only.
			builder.Finish(offset.Value);
		}
 
		
		/// <summary>
		/// Heartbeat carries only the send time, which is a scalar, so the table can be started
		/// right away with nothing created beforehand.
		/// </summary>
		internal static void Encode(this HeartbeatPayload request, FlatBufferBuilder builder)
		{
			com.daldedor.studio.contracts.client_websocket.HeartbeatPayload.StartHeartbeatPayload(builder);
			com.daldedor.studio.contracts.client_websocket.HeartbeatPayload.AddTimeSent(builder, request.timeSent);
			var offset = com.daldedor.studio.contracts.client_websocket.HeartbeatPayload.EndHeartbeatPayload(builder);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Maps the model's auth type string onto the schema enum by exact, case-sensitive match.
		/// Any other value, null included since it matches no constant, throws ArgumentException,
		/// which aborts AuthRequest and LoginRequest encoding.
		/// </summary>
		static AuthType ParseAuthType(string authType) => authType switch
		{
			"PCAS3" => AuthType.PCAS3,
			"PJWT" => AuthType.PJWT,
			"PTOK" => AuthType.PTOK,
			_ => throw new ArgumentException("Invalid auth type: " + authType)
		};

		/// <summary>
		/// Maps device type text onto the schema enum; unlike ParseAuthType it never throws, and
		/// any unmatched value falls back to UNKNOWN. For example "ios" in lower case, or null,
		/// both encode as DeviceType.UNKNOWN.
		/// </summary>
		static DeviceType ParseDeviceType(string deviceType) => deviceType switch
		{
			"UNKNOWN" => DeviceType.UNKNOWN,
			"IOS" => DeviceType.IOS,
			"ANDROID" => DeviceType.ANDROID,
			"CHROMECAST" => DeviceType.CHROMECAST,
			"FIRE_OS" => DeviceType.FIRE_OS,
			"WEB" => DeviceType.WEB,
			"ROKU_OS" => DeviceType.ROKU_OS,
			"WINDOWS" => DeviceType.WINDOWS,
			"MAC_OS" => DeviceType.MAC_OS,
			"TV_OS" => DeviceType.TV_OS,
			"ANDROID_TV" => DeviceType.ANDROID_TV,
			_ => DeviceType.UNKNOWN
		};
		
		/// <summary>
		/// The token is created with plain CreateString, not the OrNull variant used for optional
		/// fields elsewhere, and the auth type is parsed while the table is open because an enum is
		/// a scalar. An unknown auth type throws after the token string is already in the builder,
		/// but before the table is started.
		/// </summary>
		internal static void Encode(this AuthRequest request, FlatBufferBuilder builder)
		{
			// Must come before StartAuthRequest, since strings cannot be created inside an open
			// table.
			var authTokenOffset = builder.CreateString(request.AuthToken);
			
			com.daldedor.studio.contracts.client_account.AuthRequest.StartAuthRequest(builder);
			com.daldedor.studio.contracts.client_account.AuthRequest.AddAuthToken(builder, authTokenOffset);
			com.daldedor.studio.contracts.client_account.AuthRequest.AddAuthType(builder, ParseAuthType(request.AuthType));
			var offset = com.daldedor.studio.contracts.client_account.AuthRequest.EndAuthRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// All five strings are created up front through CreateStringOrNull, then added in schema
		/// order together with the parsed device type enum.
		/// </summary>
		internal static void Encode(this RegisterRequest request, FlatBufferBuilder builder)
		{
			var clientIDOffset = builder.CreateStringOrNull(request.ClientID);
			var clientTypeAccessKeyOffset = builder.CreateStringOrNull(request.ClientTypeAccessKey);
			var deviceModelOffset = builder.CreateStringOrNull(request.DeviceModel);
			var deviceIDOffset = builder.CreateStringOrNull(request.DeviceID);
			var clientVersionOffset = builder.CreateStringOrNull(request.ClientVersion);
			
			com.daldedor.studio.contracts.client_account.RegisterRequest.StartRegisterRequest(builder);
			
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddClientID(builder, clientIDOffset);
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddClientTypeAccessKey(builder, clientTypeAccessKeyOffset);
			// Registration sends the device type as an enum from ParseDeviceType, so unrecognized
			// text is encoded as UNKNOWN rather than rejected.
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddDeviceType(builder, ParseDeviceType(request.DeviceType));
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddDeviceModel(builder, deviceModelOffset);
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddDeviceID(builder, deviceIDOffset);
			com.daldedor.studio.contracts.client_account.RegisterRequest.AddClientVersion(builder, clientVersionOffset);
			var offset = com.daldedor.studio.contracts.client_account.RegisterRequest.EndRegisterRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Same sequence as AuthRequest plus optional device and client fields. Here the device
		/// type goes out as a string and not through ParseDeviceType, because this table's
		/// AddDeviceType takes a string offset.
		/// </summary>
		internal static void Encode(this LoginRequest request, FlatBufferBuilder builder)
		{
			var authTokenOffset = builder.CreateString(request.AuthToken);
			var clientTypeAccessKeyOffset = builder.CreateStringOrNull(request.ClientTypeAccessKey);
			// Device type is stored as a string offset here, unlike RegisterRequest, so it must be
			// created before StartLoginRequest along with the other strings.
			var deviceTypeOffset = builder.CreateStringOrNull(request.DeviceType);
			var deviceModelOffset = builder.CreateStringOrNull(request.DeviceModel);
			var deviceIDOffset = builder.CreateStringOrNull(request.DeviceID);
			var clientVersionOffset = builder.CreateStringOrNull(request.ClientVersion);
			
			com.daldedor.studio.contracts.client_account.LoginRequest.StartLoginRequest(builder);
			com.daldedor.studio.contracts.client_account.LoginRequest.AddAuthToken(builder, authTokenOffset);
			com.daldedor.studio.contracts.client_account.LoginRequest.AddAuthType(builder, ParseAuthType(request.AuthType));
			com.daldedor.studio.contracts.client_account.LoginRequest.AddClientTypeAccessKey(builder, clientTypeAccessKeyOffset);
			// Receives the string offset created above; the raw text is passed through with no
			// mapping or fallback.
			com.daldedor.studio.contracts.client_account.LoginRequest.AddDeviceType(builder, deviceTypeOffset);
			com.daldedor.studio.contracts.client_account.LoginRequest.AddDeviceModel(builder, deviceModelOffset);
			com.daldedor.studio.contracts.client_account.LoginRequest.AddDeviceID(builder, deviceIDOffset);
			com.daldedor.studio.contracts.client_account.LoginRequest.AddClientVersion(builder, clientVersionOffset);
			var offset = com.daldedor.studio.contracts.client_account.LoginRequest.EndLoginRequest(builder);
			builder.Finish(offset.Value);
		}
 
		
		/// <summary>
		/// Encodes only the session token; CreateString is used, so this overload has no OrNull
		/// handling for a missing token.
		/// </summary>
		internal static void Encode(this SessionUpdatePayload payload, FlatBufferBuilder builder)
		{
			var tokenOffset = builder.CreateString(payload.Token);
			
			com.daldedor.studio.contracts.client_websocket.SessionUpdatePayload.StartSessionUpdatePayload(builder);
			com.daldedor.studio.contracts.client_websocket.SessionUpdatePayload.AddToken(builder, tokenOffset);
			var offset = com.daldedor.studio.contracts.client_websocket.SessionUpdatePayload.EndSessionUpdatePayload(builder);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Builds the purchase request in strict nesting order: key string, each offering id string
		/// plus its datum table, the vector of datums, the game context bytes, and only then the
		/// root table.
		/// </summary>
		internal static void Encode(this PurchaseShopOfferingsRequest request, FlatBufferBuilder builder)
		{
			
			// Rejects both null and empty keys before anything is written to the builder, so a
			// failed check leaves the pooled buffer untouched.
			if (string.IsNullOrEmpty(request.idempotencyKey))
			{
                throw new ArgumentException("Idempotency key cannot be null");
            }
			
			var idempotencyKeyOffset = builder.CreateString(request.idempotencyKey);
			
			
			// The array is sized from the list's Count, so a null list fails here with a
			// NullReferenceException; an empty list produces an empty vector.
			var purchaseDetailOffsets = new Offset<com.daldedor.studio.contracts.client_commerce.PurchaseRequestDatum>[request.purchaseRequestDetails.Count];
			for (var i = 0; i < request.purchaseRequestDetails.Count; i++)
			{
				var purchaseDetail = request.purchaseRequestDetails[i];
				var shopOfferingIdOffset = builder.CreateString(purchaseDetail.shopOfferingId);
				purchaseDetailOffsets[i] = com.daldedor.studio.contracts.client_commerce.PurchaseRequestDatum.CreatePurchaseRequestDatum(builder, shopOfferingIdOffset, purchaseDetail.quantity);
			}

			// Each datum table in the loop is fully ended before the next one begins, which lets
			// the vector refer to all of them in list order.
			var purchaseDetailsOffset = com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.CreatePurchaseRequestDetailsVector(builder, purchaseDetailOffsets);

			// The byte vector is created after the details vector but still before
			// StartPurchaseShopOfferingsRequest, which is all the builder needs; the relative
			// order of child objects does not matter.
			var gameContextOffset = builder.CreateByteArrayOrNull(request.gameContext);
			com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.StartPurchaseShopOfferingsRequest(builder);

			com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.AddPurchaseRequestDetails(builder, purchaseDetailsOffset);
			com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.AddIdempotencyKey(builder, idempotencyKeyOffset);
			com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.AddGameContext(builder, gameContextOffset);

			var offset = com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsRequest.EndPurchaseShopOfferingsRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Uses the generated Create helper, which starts, fills and ends the table in one call, so
		/// both child offsets must be ready first.
		/// </summary>
		internal static void Encode(this FulfillAppleInAppPurchaseRequest request, FlatBufferBuilder builder)
		{
			var receiptDataOffset = builder.CreateString(request.receiptData);
			var gameContextOffset = builder.CreateByteArrayOrNull(request.gameContext);
			// Receipt string first, game context second, matching the helper's parameter order.
			var offset = com.daldedor.studio.contracts.client_commerce.FulfillAppleInAppPurchaseRequest.CreateFulfillAppleInAppPurchaseRequest(builder, receiptDataOffset, gameContextOffset);
			
			builder.Finish(offset.Value);
		}
 
		
		/// <summary>
		/// Same pattern as the Apple request with three required strings passed to CreateString and
		/// an optional game context byte vector.
		/// </summary>
		internal static void Encode(this FulfillGoogleInAppPurchaseRequest request, FlatBufferBuilder builder)
		{
			var packageNameOffset = builder.CreateString(request.packageName);
			var productIdOffset = builder.CreateString(request.productId);
			var purchaseTokenOffset = builder.CreateString(request.purchaseToken);
			var gameContextOffset = builder.CreateByteArrayOrNull(request.gameContext);
			var offset = com.daldedor.studio.contracts.client_commerce.FulfillGoogleInAppPurchaseRequest.CreateFulfillGoogleInAppPurchaseRequest(builder, packageNameOffset, productIdOffset, purchaseTokenOffset, gameContextOffset);
			
			builder.Finish(offset.Value);
		}
 
		
		/// <summary>
		/// Same pattern as the Apple request, with the entitlement token as the only string.
		/// </summary>
		internal static void Encode(this FulfillEpicInAppPurchaseRequest request, FlatBufferBuilder builder)
		{
			var entitlementTokenOffset = builder.CreateString(request.entitlementToken);
			var gameContextOffset = builder.CreateByteArrayOrNull(request.gameContext);
			
			var offset = com.daldedor.studio.contracts.client_commerce.FulfillEpicInAppPurchaseRequest.CreateFulfillEpicInAppPurchaseRequest(builder, entitlementTokenOffset, gameContextOffset);
			builder.Finish(offset.Value);
		}
 
		
		/// <summary>
		/// Creates one string per coupon code, then the codes vector, then the locale, and only
		/// then opens the root table.
		/// </summary>
		internal static void Encode(this RedeemCouponsRequest request, FlatBufferBuilder builder)
		{

			var couponCodeOffsets = new StringOffset[request.couponCodes.Count];
			for (var i = 0; i < request.couponCodes.Count; i++)
			{
				// A null code throws partway through the loop; earlier codes have already been
				// written to the builder, but Finish is never reached.
				if (request.couponCodes[i] == null)
				{
                    throw new ArgumentException("Coupon code cannot be null");
                }
				couponCodeOffsets[i] = builder.CreateString(request.couponCodes[i]);
			}
			// The vector keeps list order, so index 0 of couponCodes is element 0 on the wire.
			var couponCodesOffset = com.daldedor.studio.contracts.client_commerce.RedeemCouponsRequest.CreateCouponCodesVector(builder, couponCodeOffsets);
			var localeOffset = builder.CreateStringOrNull(request.locale);
			
			com.daldedor.studio.contracts.client_commerce.RedeemCouponsRequest.StartRedeemCouponsRequest(builder);
			com.daldedor.studio.contracts.client_commerce.RedeemCouponsRequest.AddCouponCodes(builder, couponCodesOffset);
			com.daldedor.studio.contracts.client_commerce.RedeemCouponsRequest.AddLocale(builder, localeOffset);
			var offset = com.daldedor.studio.contracts.client_commerce.RedeemCouponsRequest.EndRedeemCouponsRequest(builder);
			builder.Finish(offset.Value);
		}

		
		/// <summary>
		/// Same layout as RedeemCouponsRequest, the same null-code check included, differing only
		/// in the schema table it writes.
		/// </summary>
		internal static void Encode(this VerifyCouponsRequest request, FlatBufferBuilder builder)
		{
			
			var couponCodeOffsets = new StringOffset[request.couponCodes.Count];
			for (var i = 0; i < request.couponCodes.Count; i++)
			{
				if (request.couponCodes[i] == null)
				{
                    throw new ArgumentException("Coupon code cannot be null");
                }
				couponCodeOffsets[i] = builder.CreateString(request.couponCodes[i]);
			}
			var couponCodesOffset = com.daldedor.studio.contracts.client_commerce.VerifyCouponsRequest.CreateCouponCodesVector(builder, couponCodeOffsets);
			var localeOffset = builder.CreateStringOrNull(request.locale);
			
			com.daldedor.studio.contracts.client_commerce.VerifyCouponsRequest.StartVerifyCouponsRequest(builder);
			com.daldedor.studio.contracts.client_commerce.VerifyCouponsRequest.AddCouponCodes(builder, couponCodesOffset);
			com.daldedor.studio.contracts.client_commerce.VerifyCouponsRequest.AddLocale(builder, localeOffset);
			var offset = com.daldedor.studio.contracts.client_commerce.VerifyCouponsRequest.EndVerifyCouponsRequest(builder);
			builder.Finish(offset.Value);
		}
		
		
		/// <summary>
		/// Single required string field, created before the table is started.
		/// </summary>
		internal static void Encode(this GetInvoiceRequest request, FlatBufferBuilder builder)
		{
			var invoiceIdOffset = builder.CreateString(request.invoiceId);
			
			com.daldedor.studio.contracts.client_commerce.GetInvoiceRequest.StartGetInvoiceRequest(builder);
			com.daldedor.studio.contracts.client_commerce.GetInvoiceRequest.AddInvoiceId(builder, invoiceIdOffset);
			var offset = com.daldedor.studio.contracts.client_commerce.GetInvoiceRequest.EndGetInvoiceRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Strings first, then one CountedItem table per item, then the items vector, and finally
		/// the root through its Create helper, which opens no table until every child exists.
		/// </summary>
		internal static void Encode(this CreateCollectionRequest request, FlatBufferBuilder builder)
		{
			var nameOffset = builder.CreateStringOrNull(request.name);
			var metadataOffset = builder.CreateStringOrNull(request.metadata);
			
			// The array is sized from items.Count, so items must be non-null; an empty list yields
			// an empty vector.
			var itemOffsets = new Offset<com.daldedor.studio.contracts.client_inventory.CountedItem>[request.items.Count];
			for (var i = 0; i < request.items.Count; i++)
			{
				var item = request.items[i];
				itemOffsets[i] = com.daldedor.studio.contracts.client_inventory.CountedItem.CreateCountedItem(builder, item.hi, item.lo, item.count);
			}
			
			var itemsOffset = com.daldedor.studio.contracts.client_inventory.CreateCollectionRequest.CreateItemsVector(builder, itemOffsets);
			// Parameter order is name, items, metadata, following the helper's signature rather
			// than the order the offsets were created.
			var createOffset = com.daldedor.studio.contracts.client_inventory.CreateCollectionRequest.CreateCreateCollectionRequest(builder, nameOffset, itemsOffset, metadataOffset);
			builder.Finish(createOffset.Value);
		}
		
		
		/// <summary>
		/// Same as CreateCollectionRequest plus a collection id, which goes through CreateString
		/// rather than the OrNull variant.
		/// </summary>
		internal static void Encode(this UpdateCollectionRequest request, FlatBufferBuilder builder)
		{
			// The collection id is the only string here that uses plain CreateString; name and
			// metadata use CreateStringOrNull.
			var collectionIdOffset = builder.CreateString(request.collectionId);
			var nameOffset = builder.CreateStringOrNull(request.name);
			var metadataOffset = builder.CreateStringOrNull(request.metadata);
			
			var itemOffsets = new Offset<com.daldedor.studio.contracts.client_inventory.CountedItem>[request.items.Count];
			for (var i = 0; i < request.items.Count; i++)
			{
				var item = request.items[i];
				itemOffsets[i] = com.daldedor.studio.contracts.client_inventory.CountedItem.CreateCountedItem(builder, item.hi, item.lo, item.count);
			}
			
			var itemsOffset = com.daldedor.studio.contracts.client_inventory.UpdateCollectionRequest.CreateItemsVector(builder, itemOffsets);
			var updateOffset = com.daldedor.studio.contracts.client_inventory.UpdateCollectionRequest.CreateUpdateCollectionRequest(builder, collectionIdOffset, nameOffset, itemsOffset, metadataOffset);
			builder.Finish(updateOffset.Value);
		}
		
		/// <summary>
		/// Creates the owner string, then each key string, then the keys vector, and builds the
		/// root with its Create helper.
		/// </summary>
		internal static void Encode(this ProfileDataGetRequest request, FlatBufferBuilder builder)
		{
			var ownerOffset = builder.CreateString(request.owner);

			// Each key is checked one at a time, so a null at index 2 throws after keys 0 and 1
			// have already been written to the builder.
			var keyOffsets = new StringOffset[request.keys.Count];
			for (var i = 0; i < request.keys.Count; i++)
			{
				var str = request.keys[i];
				if (str == null)
				{
                    throw new ArgumentException("Profile key cannot be null");
                }
				
				keyOffsets[i] = builder.CreateString(str);
			}
			var keysOffset = com.daldedor.studio.contracts.client_profile.ProfileDataGetRequest.CreateKeysVector(builder, keyOffsets);
			var offset = com.daldedor.studio.contracts.client_profile.ProfileDataGetRequest.CreateProfileDataGetRequest(builder, ownerOffset, keysOffset);
			builder.Finish(offset.Value);
		}

		
		/// <summary>
		/// Only the owner string is written, through CreateStringOrNull, then passed to the Create
		/// helper.
		/// </summary>
		internal static void Encode(this ProfileDataGetAllRequest request, FlatBufferBuilder builder)
		{
			var ownerOffset = builder.CreateStringOrNull(request.owner);
			var offset = com.daldedor.studio.contracts.client_profile.ProfileDataGetAllRequest.CreateProfileDataGetAllRequest(builder, ownerOffset);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The DataStoreGetRequest model is written as the schema's UserDataGetRequest table, so
		/// the SDK and wire names differ.
		/// </summary>
		internal static void Encode(this DataStoreGetRequest request, FlatBufferBuilder builder)
		{
			var keyOffset = builder.CreateStringOrNull(request.key);
			
			com.daldedor.studio.contracts.client_user.UserDataGetRequest.StartUserDataGetRequest(builder);
			com.daldedor.studio.contracts.client_user.UserDataGetRequest.AddKey(builder, keyOffset);
			var offset = com.daldedor.studio.contracts.client_user.UserDataGetRequest.EndUserDataGetRequest(builder);
			builder.Finish(offset.Value);
		}
		
		
		/// <summary>
		/// Writes the key, the data bytes and the expected version into the schema's
		/// UserDataSaveRequest table.
		/// </summary>
		internal static void Encode(this DataStoreSaveRequest request, FlatBufferBuilder builder)
		{
			var keyOffset = builder.CreateStringOrNull(request.key);
			// Data goes through CreateByteArray, not the OrNull variant used for optional bytes
			// elsewhere, so this request has no optional handling for its payload.
			var dataOffset = builder.CreateByteArray(request.data);
			
			com.daldedor.studio.contracts.client_user.UserDataSaveRequest.StartUserDataSaveRequest(builder);
			com.daldedor.studio.contracts.client_user.UserDataSaveRequest.AddKey(builder, keyOffset);
			com.daldedor.studio.contracts.client_user.UserDataSaveRequest.AddData(builder, dataOffset);
			// The expected version is a scalar, added while the table is open; it is the field
			// that sets this overload apart from the overwrite request.
			com.daldedor.studio.contracts.client_user.UserDataSaveRequest.AddExpectedVersion(builder, request.expectedVersion);
			var offset = com.daldedor.studio.contracts.client_user.UserDataSaveRequest.EndUserDataSaveRequest(builder);
			builder.Finish(offset.Value);
		}
		
		
		/// <summary>
		/// Same as the save request except that no expected version is written, so the
		/// UserDataOverwriteRequest table carries only key and data.
		/// </summary>
		internal static void Encode(this DataStoreOverwriteRequest request, FlatBufferBuilder builder)
		{
			var keyOffset = builder.CreateStringOrNull(request.key);
			var dataOffset = builder.CreateByteArray(request.data);
			
			com.daldedor.studio.contracts.client_user.UserDataOverwriteRequest.StartUserDataOverwriteRequest(builder);
			com.daldedor.studio.contracts.client_user.UserDataOverwriteRequest.AddKey(builder, keyOffset);
			com.daldedor.studio.contracts.client_user.UserDataOverwriteRequest.AddData(builder, dataOffset);
			var offset = com.daldedor.studio.contracts.client_user.UserDataOverwriteRequest.EndUserDataOverwriteRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// A one-field request: the collection id string, possibly handled by the OrNull variant,
		/// passed to the Create helper.
		/// </summary>
		internal static void Encode(this GetCollectionRequest request, FlatBufferBuilder builder)
		{
			var collectionIdOffset = builder.CreateStringOrNull(request.collectionId);
			var offset = com.daldedor.studio.contracts.client_inventory.GetCollectionRequest.CreateGetCollectionRequest(builder, collectionIdOffset);
			builder.Finish(offset.Value);
		}
		
		internal static void Encode(this DeleteCollectionRequest request, FlatBufferBuilder builder)
		{
			var collectionIdOffset = builder.CreateStringOrNull(request.collectionId);
			var offset = com.daldedor.studio.contracts.client_inventory.DeleteCollectionRequest.CreateDeleteCollectionRequest(builder, collectionIdOffset);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Creates the ticket string and the nested signed match context before the root table,
		/// since a nested table cannot be built while the root is open.
		/// </summary>
		internal static void Encode(this JoinGameRequest request, FlatBufferBuilder builder)
		{
			var ticketOffset = builder.CreateString(request.ticket);
			// When matchContext is null this returns a default offset of zero, and the generated
			// Add method then leaves the field out of the table.
			var matchContextOffset = EncodeSignedMatchContext(builder, request.matchContext);
			
			com.daldedor.studio.contracts.client_gameserver.JoinGameRequest.StartJoinGameRequest(builder);
			com.daldedor.studio.contracts.client_gameserver.JoinGameRequest.AddTicket(builder, ticketOffset);
			com.daldedor.studio.contracts.client_gameserver.JoinGameRequest.AddMatchContext(builder, matchContextOffset);
			var offset = com.daldedor.studio.contracts.client_gameserver.JoinGameRequest.EndJoinGameRequest(builder);
			builder.Finish(offset.Value);
		}

		/// <summary>
		/// Builds the nested SignedMatchContext table without finishing it, so the caller can embed
		/// the returned offset in its own root; it is public and can be called from any code that
		/// builds a table holding a match context.
		/// </summary>
		public static Offset<com.daldedor.studio.contracts.client_signeddata.SignedMatchContext> EncodeSignedMatchContext(FlatBufferBuilder builder, SignedMatchContext signedMatchContext)
		{
			// A null context writes nothing and returns the zero offset, which callers pass on as
			// an absent field.
			if (signedMatchContext == null) return default;
			
			var mmTokenOffset = builder.CreateString(signedMatchContext.mmToken);
			var matchContextOffset = builder.CreateByteArrayOrNull(signedMatchContext.matchContext);
			var signatureOffset = builder.CreateByteArrayOrNull(signedMatchContext.signature);
			
			return com.daldedor.studio.contracts.client_signeddata.SignedMatchContext.CreateSignedMatchContext(builder, mmTokenOffset, signedMatchContext.issuedAt, matchContextOffset, signatureOffset);
		}
		
		/// <summary>
		/// Optional game id string and optional message bytes, both created before
		/// StartGameMessage.
		/// </summary>
		internal static void Encode(this GameMessage request, FlatBufferBuilder builder)
		{
			var gameIdOffset = builder.CreateStringOrNull(request.gameId);
			var messageOffset = builder.CreateByteArrayOrNull(request.message);
			
			com.daldedor.studio.contracts.client_gameserver.GameMessage.StartGameMessage(builder);
			com.daldedor.studio.contracts.client_gameserver.GameMessage.AddGameId(builder, gameIdOffset);
			com.daldedor.studio.contracts.client_gameserver.GameMessage.AddMessage(builder, messageOffset);
			var offset = com.daldedor.studio.contracts.client_gameserver.GameMessage.EndGameMessage(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The byte vector is created before the query id string, which the builder accepts because
		/// both still come before the Create helper opens the table.
		/// </summary>
		internal static void Encode(this QueryRequest request, FlatBufferBuilder builder)
		{
			// Unlike most byte fields in this class, gameContext uses CreateByteArray rather than
			// CreateByteArrayOrNull.
			var gameContextOffset = builder.CreateByteArray(request.gameContext);
			var queryIdOffset = builder.CreateString(request.queryId);
			var offset = com.daldedor.studio.contracts.client_gameserver.QueryRequest.CreateQueryRequest(builder, queryIdOffset, gameContextOffset);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Checks the whole list for null entries before writing any string, so an invalid list
		/// leaves the builder untouched, unlike the per-item loops elsewhere that throw midway. The
		/// list itself must not be null; each caller tests that first. The label becomes the start
		/// of the exception message, for example "Config document id cannot be null".
		/// </summary>
		static StringOffset[] CreateCheckedStrings(FlatBufferBuilder builder, List<string> strings, string what)
		{
			// Contains scans the full list, so this check costs one extra pass before the strings
			// are created.
			if (strings.Contains(null))
			{
				throw new ArgumentException(what + " cannot be null");
			}
			
			return builder.CreateStrings(strings);
		}
		
		/// <summary>
		/// Two optional string lists, an optional context and two flags. A null list is encoded as
		/// an absent field, while an empty list becomes a present but empty vector, so the two
		/// cases reach the server differently.
		/// </summary>
		internal static void Encode(this ClaimQueryRequest request, FlatBufferBuilder builder)
		{
			// Null keys give a default VectorOffset that the Add call below skips; otherwise the
			// strings are validated and wrapped in a vector before the table opens.
			var keysOffset = request.keys == null ? default(VectorOffset)
				: com.daldedor.studio.contracts.client_query.ClaimQueryRequest.CreateKeysVector(builder, CreateCheckedStrings(builder, request.keys, "Profile key"));
			var configDocIdsOffset = request.configDocIds == null ? default(VectorOffset)
				: com.daldedor.studio.contracts.client_query.ClaimQueryRequest.CreateConfigDocIdsVector(builder, CreateCheckedStrings(builder, request.configDocIds, "Config document id"));
			// The context bytes are the last child object; nothing may be created after
			// StartClaimQueryRequest below.
			var contextOffset = builder.CreateByteArrayOrNull(request.context);
			
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.StartClaimQueryRequest(builder);
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.AddKeys(builder, keysOffset);
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.AddConfigDocIds(builder, configDocIdsOffset);
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.AddInventoryNeeded(builder, request.inventoryNeeded);
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.AddWalletNeeded(builder, request.walletNeeded);
			com.daldedor.studio.contracts.client_query.ClaimQueryRequest.AddContext(builder, contextOffset);
			var offset = com.daldedor.studio.contracts.client_query.ClaimQueryRequest.EndClaimQueryRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Builds a list of key and value entries: each entry's key string and value vector are
		/// created, then the entry table, and the outer vector only after all entries exist.
		/// </summary>
		internal static void Encode(this ProfileQueryRequest request, FlatBufferBuilder builder)
		{
			var targetKeyOffset = builder.CreateStringOrNull(request.targetKey);
			
			// Stays at the zero default when additionalKeys is null, so AddAdditionalKeys omits
			// the field.
			var additionalKeysOffset = default(VectorOffset);
			if (request.additionalKeys != null)
			{
				// Sized from Count and filled by a running index, so entries appear on the wire in
				// the order the collection enumerates them.
				var entryOffsets = new Offset<com.daldedor.studio.contracts.client_query.AdditionalKeysEntry>[request.additionalKeys.Count];
				var index = 0;
				foreach (var entry in request.additionalKeys)
				{
					var keyOffset = builder.CreateString(entry.Key);
					// A null value list becomes an absent value vector in that entry, while null
					// items inside a list throw through CreateCheckedStrings.
					var valueOffset = entry.Value == null ? default(VectorOffset)
						: com.daldedor.studio.contracts.client_query.AdditionalKeysEntry.CreateValueVector(builder, CreateCheckedStrings(builder, entry.Value, "Profile key"));
					entryOffsets[index++] = com.daldedor.studio.contracts.client_query.AdditionalKeysEntry.CreateAdditionalKeysEntry(builder, keyOffset, valueOffset);
				}
				// All entry tables are ended by this point, which the vector needs because it
				// stores offsets to finished tables.
				additionalKeysOffset = com.daldedor.studio.contracts.client_query.ProfileQueryRequest.CreateAdditionalKeysVector(builder, entryOffsets);
			}
			
			var contextOffset = builder.CreateByteArrayOrNull(request.context);
			
			com.daldedor.studio.contracts.client_query.ProfileQueryRequest.StartProfileQueryRequest(builder);
			com.daldedor.studio.contracts.client_query.ProfileQueryRequest.AddTargetKey(builder, targetKeyOffset);
			com.daldedor.studio.contracts.client_query.ProfileQueryRequest.AddAdditionalKeys(builder, additionalKeysOffset);
			com.daldedor.studio.contracts.client_query.ProfileQueryRequest.AddContext(builder, contextOffset);
			var offset = com.daldedor.studio.contracts.client_query.ProfileQueryRequest.EndProfileQueryRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Only the optional context bytes, passed straight to the Create helper.
		/// </summary>
		internal static void Encode(this InfoQueryRequest request, FlatBufferBuilder builder)
		{
			var contextOffset = builder.CreateByteArrayOrNull(request.context);
			var offset = com.daldedor.studio.contracts.client_query.InfoQueryRequest.CreateInfoQueryRequest(builder, contextOffset);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The ConfigDocumentGetRequest model is written as the schema's GetConfigDocumentRequest
		/// table; the id is required via CreateString and ifNewerThan is optional.
		/// </summary>
		internal static void Encode(this ConfigDocumentGetRequest request, FlatBufferBuilder builder)
		{
			var idOffset = builder.CreateString(request.id);
			var ifNewerThanOffset = builder.CreateStringOrNull(request.ifNewerThan);
			
			GetConfigDocumentRequest.StartGetConfigDocumentRequest(builder);
			GetConfigDocumentRequest.AddId(builder, idOffset);
			GetConfigDocumentRequest.AddIfNewerThan(builder, ifNewerThanOffset);
			var offset = GetConfigDocumentRequest.EndGetConfigDocumentRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Writes a GetConfigDocumentsRequest whose requests vector holds one
		/// GetConfigDocumentRequest table per list element, in list order.
		/// </summary>
		internal static void Encode(this ConfigDocumentGetMultipleRequest request, FlatBufferBuilder builder)
		{
			var configDocumentOffsets = new Offset<GetConfigDocumentRequest>[request.requests.Count];
			for (var i = 0; i < request.requests.Count; i++)
			{
				var configDocument = request.requests[i];
				var idOffset = builder.CreateString(configDocument.id);
				var ifNewerThanOffset = builder.CreateStringOrNull(configDocument.ifNewerThan);
				// Every per-document table is built with its Create helper before the next
				// iteration creates more strings, so no table is ever open while a string is being
				// written.
				configDocumentOffsets[i] = GetConfigDocumentRequest.CreateGetConfigDocumentRequest(builder, idOffset, ifNewerThanOffset);
			}
			
			// The vector must be created after every element table and before the outer table is
			// created.
			var documentsOffset = GetConfigDocumentsRequest.CreateRequestsVector(builder, configDocumentOffsets);
			var offset = GetConfigDocumentsRequest.CreateGetConfigDocumentsRequest(builder, documentsOffset);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The transaction id is a scalar added inside the table; only the context bytes must be
		/// created beforehand.
		/// </summary>
		internal static void Encode(this BeginMatchmaking request, FlatBufferBuilder builder)
		{
			var contextOffset = builder.CreateByteArrayOrNull(request.context);
			
			com.daldedor.studio.contracts.client_matchmaker.BeginMatchmaking.StartBeginMatchmaking(builder);
			com.daldedor.studio.contracts.client_matchmaker.BeginMatchmaking.AddTxid(builder, request.txid);
			com.daldedor.studio.contracts.client_matchmaker.BeginMatchmaking.AddContext(builder, contextOffset);
			var offset = com.daldedor.studio.contracts.client_matchmaker.BeginMatchmaking.EndBeginMatchmaking(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Carries only the transaction id, so no child objects are needed and the table starts
		/// right away.
		/// </summary>
		internal static void Encode(this CancelMatchmaking request, FlatBufferBuilder builder)
		{
			com.daldedor.studio.contracts.client_matchmaker.CancelMatchmaking.StartCancelMatchmaking(builder);
			com.daldedor.studio.contracts.client_matchmaker.CancelMatchmaking.AddTxid(builder, request.txid);
			var offset = com.daldedor.studio.contracts.client_matchmaker.CancelMatchmaking.EndCancelMatchmaking(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The signed target account id is a nested table, so it and the context bytes are built
		/// before StartProposeDirectMatch.
		/// </summary>
		internal static void Encode(this ProposeDirectMatch request, FlatBufferBuilder builder)
		{
			// EncodeSignedAccountId has no null check, so a null targetAccountId throws
			// NullReferenceException here.
			var targetAccountIdOffset = EncodeSignedAccountId(builder, request.targetAccountId);
			var contextOffset = builder.CreateByteArrayOrNull(request.context);
			
			com.daldedor.studio.contracts.client_matchmaker.ProposeDirectMatch.StartProposeDirectMatch(builder);
			com.daldedor.studio.contracts.client_matchmaker.ProposeDirectMatch.AddTxid(builder, request.txid);
			com.daldedor.studio.contracts.client_matchmaker.ProposeDirectMatch.AddTargetAccountId(builder, targetAccountIdOffset);
			com.daldedor.studio.contracts.client_matchmaker.ProposeDirectMatch.AddContext(builder, contextOffset);
			var offset = com.daldedor.studio.contracts.client_matchmaker.ProposeDirectMatch.EndProposeDirectMatch(builder);
			builder.Finish(offset.Value);
		}

		/// <summary>
		/// Builds the nested SignedAccountId table from the account id string, issue time and
		/// optional signature, without finishing it, and returns its offset for the caller to add
		/// to its own table.
		/// </summary>
		public static Offset<com.daldedor.studio.contracts.client_signeddata.SignedAccountId> EncodeSignedAccountId(FlatBufferBuilder builder, SignedAccountId signedAccountId)
		{
			var accountIdOffset = builder.CreateString(signedAccountId.accountId);
			var signatureOffset = builder.CreateByteArrayOrNull(signedAccountId.signature);
			return com.daldedor.studio.contracts.client_signeddata.SignedAccountId.CreateSignedAccountId(builder, accountIdOffset, signedAccountId.issuedAt, signatureOffset);
		}

		/// <summary>
		/// Builds the nested invitation table for AcceptDirectMatch: two required strings, optional
		/// shared context bytes and signature bytes, with the issue time passed as a scalar.
		/// </summary>
		static Offset<com.daldedor.studio.contracts.client_matchmaker.DirectMatchInvitation> EncodeDirectMatchInvitation(DirectMatchInvitation invitation, FlatBufferBuilder builder)
		{
			var sourceAccountIdOffset = builder.CreateString(invitation.sourceAccountId);
			var mmTokenOffset = builder.CreateString(invitation.mmToken);
			var sharedContextOffset = builder.CreateByteArrayOrNull(invitation.sharedContext);
			// The signature uses CreateByteArray, while the shared context above uses the OrNull
			// variant.
			var signatureOffset = builder.CreateByteArray(invitation.signature);
			return com.daldedor.studio.contracts.client_matchmaker.DirectMatchInvitation.CreateDirectMatchInvitation(builder, sourceAccountIdOffset, mmTokenOffset, invitation.issuedAt, sharedContextOffset, signatureOffset);
		}
		
		/// <summary>
		/// The invitation table and the context bytes are both created before the Create helper
		/// assembles the root.
		/// </summary>
		internal static void Encode(this AcceptDirectMatch request, FlatBufferBuilder builder)
		{
			var invitationOffset = EncodeDirectMatchInvitation(request.invitation, builder);
			var contextOffset = builder.CreateByteArrayOrNull(request.context);

			// Arguments follow the helper's order: transaction id, invitation offset, then
			// context.
			var offset = com.daldedor.studio.contracts.client_matchmaker.AcceptDirectMatch.CreateAcceptDirectMatch(builder, request.txid, invitationOffset, contextOffset);
			builder.Finish(offset.Value);
		}

		 
		
		/// <summary>
		/// The migration request holds only the dry-run flag, a scalar, so the table is opened with
		/// no child objects created first.
		/// </summary>
		internal static void Encode(this TCGOMigrationRequest request, FlatBufferBuilder builder)
		{
			MigrateTCGODataRequest.StartMigrateTCGODataRequest(builder);
			MigrateTCGODataRequest.AddDryRun(builder, request.dryRun);
			var offset = MigrateTCGODataRequest.EndMigrateTCGODataRequest(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// A single optional continuation key string; passing the previous response's key
		/// presumably selects the next page.
		/// </summary>
		internal static void Encode(this LatestInboxMessagesRequest request, FlatBufferBuilder builder)
		{
			var paginationContinueKeyOffset = builder.CreateStringOrNull(request.paginationContinueKey);
			var offset = com.daldedor.studio.contracts.client_inbox.LatestInboxMessagesRequest.CreateLatestInboxMessagesRequest(builder, paginationContinueKeyOffset);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// A single optional message id passed to the Create helper; MarkReceivedRequest and
		/// MarkSeenRequest below use the same shape.
		/// </summary>
		internal static void Encode(this GetInboxMessageRequest request, FlatBufferBuilder builder)
		{
			var messageIdOffset = builder.CreateStringOrNull(request.messageId);
			var offset = com.daldedor.studio.contracts.client_inbox.GetInboxMessageRequest.CreateGetInboxMessageRequest(builder, messageIdOffset);
			builder.Finish(offset.Value);
		}
		
		internal static void Encode(this MarkReceivedRequest request, FlatBufferBuilder builder)
		{
			var messageIdOffset = builder.CreateStringOrNull(request.messageId);
			var offset = com.daldedor.studio.contracts.client_inbox.MarkReceivedRequest.CreateMarkReceivedRequest(builder, messageIdOffset);
			builder.Finish(offset.Value);
		}
		
		internal static void Encode(this MarkSeenRequest request, FlatBufferBuilder builder)
		{
			var messageIdOffset = builder.CreateStringOrNull(request.messageId);
			var offset = com.daldedor.studio.contracts.client_inbox.MarkSeenRequest.CreateMarkSeenRequest(builder, messageIdOffset);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// The client type access key is required here through CreateString, unlike in
		/// RegisterRequest and LoginRequest, where it is optional.
		/// </summary>
		internal static void Encode(this QueryRouteRequest request, FlatBufferBuilder builder)
		{
			var clientTypeAccessKeyOffset = builder.CreateString(request.clientTypeAccessKey);
			var offset = com.daldedor.studio.contracts.client_routing.QueryRouteRequest.CreateQueryRouteRequest(builder, clientTypeAccessKeyOffset);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Writes only the optional external token into a SelfAction table.
		/// </summary>
		internal static void Encode(this SelfAction request, FlatBufferBuilder builder)
		{
			var externalTokenOffset = builder.CreateStringOrNull(request.externalToken);
			
			com.daldedor.studio.contracts.client_friend.SelfAction.StartSelfAction(builder);
			com.daldedor.studio.contracts.client_friend.SelfAction.AddExternalToken(builder, externalTokenOffset);
			var offset = com.daldedor.studio.contracts.client_friend.SelfAction.EndSelfAction(builder);
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Two optional strings, the external token and the account guid, both created before
		/// StartFriendAction.
		/// </summary>
		internal static void Encode(this FriendAction request, FlatBufferBuilder builder)
		{
			var externalTokenOffset = builder.CreateStringOrNull(request.externalToken);
			var ptcsAccountGuidOffset = builder.CreateStringOrNull(request.ptcsAccountGuid);
			
			com.daldedor.studio.contracts.client_friend.FriendAction.StartFriendAction(builder);
			com.daldedor.studio.contracts.client_friend.FriendAction.AddExternalToken(builder, externalTokenOffset);
			com.daldedor.studio.contracts.client_friend.FriendAction.AddPtcsAccountGuid(builder, ptcsAccountGuidOffset);
			var offset = com.daldedor.studio.contracts.client_friend.FriendAction.EndFriendAction(builder);
			builder.Finish(offset.Value);
		}
		
		internal static void Encode(this NamedFriendAction request, FlatBufferBuilder builder)
		{
			var externalTokenOffset = builder.CreateStringOrNull(request.externalToken);
			var ptcsAccountGuidOffset = builder.CreateStringOrNull(request.ptcsAccountGuid);
			var ptcsScreenNameOffset = builder.CreateStringOrNull(request.ptcsScreenName);
			
			com.daldedor.studio.contracts.client_friend.NamedFriendAction.StartNamedFriendAction(builder);
			com.daldedor.studio.contracts.client_friend.NamedFriendAction.AddExternalToken(builder, externalTokenOffset);
			com.daldedor.studio.contracts.client_friend.NamedFriendAction.AddPtcsAccountGuid(builder, ptcsAccountGuidOffset);
			com.daldedor.studio.contracts.client_friend.NamedFriendAction.AddPtcsScreenName(builder, ptcsScreenNameOffset);
			var offset = com.daldedor.studio.contracts.client_friend.NamedFriendAction.EndNamedFriendAction(builder);
			builder.Finish(offset.Value);
		}
		
		
		/// <summary>
		/// Profile keys are checked and created one by one, then put in a vector. The external
		/// token string comes after the vector but still before the table opens, which the builder
		/// allows.
		/// </summary>
		internal static void Encode(this GetAllFriendsRequest request, FlatBufferBuilder builder)
		{
			var profileKeyOffsets = new StringOffset[request.profileKeys.Count];
			for (var i = 0; i < request.profileKeys.Count; i++)
			{
				var str = request.profileKeys[i];
				if (str == null)
				{
                    throw new ArgumentException("Profile key cannot be null");
                }
				
				profileKeyOffsets[i] = builder.CreateString(str);
			}
			var profileKeysOffset = com.daldedor.studio.contracts.client_friend.GetAllFriendsRequest.CreateProfileKeysVector(builder, profileKeyOffsets);
			// Created after the profile keys vector; the order among child objects is free as long
			// as all of them come before StartGetAllFriendsRequest.
			var externalTokenOffset = builder.CreateStringOrNull(request.externalToken);

			com.daldedor.studio.contracts.client_friend.GetAllFriendsRequest.StartGetAllFriendsRequest(builder);
			com.daldedor.studio.contracts.client_friend.GetAllFriendsRequest.AddExternalToken(builder, externalTokenOffset);
			com.daldedor.studio.contracts.client_friend.GetAllFriendsRequest.AddProfileKeys(builder, profileKeysOffset);
			var offset = com.daldedor.studio.contracts.client_friend.GetAllFriendsRequest.EndGetAllFriendsRequest(builder);
			
			builder.Finish(offset.Value);
		}
		
		/// <summary>
		/// Same layout as GetAllFriendsRequest, including the per-key null check, but written to
		/// the GetAllFriendRequestsRequest table.
		/// </summary>
		internal static void Encode(this GetAllFriendRequestsRequest request, FlatBufferBuilder builder)
		{
			var profileKeyOffsets = new StringOffset[request.profileKeys.Count];
			for (var i = 0; i < request.profileKeys.Count; i++)
			{
				var str = request.profileKeys[i];
				if (str == null)
				{
                    throw new ArgumentException("Profile key cannot be null");
                }
				
				profileKeyOffsets[i] = builder.CreateString(str);
			}
			var profileKeysOffset = com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsRequest.CreateProfileKeysVector(builder, profileKeyOffsets);
			var externalTokenOffset = builder.CreateStringOrNull(request.externalToken);

			com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsRequest.StartGetAllFriendRequestsRequest(builder);
			com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsRequest.AddExternalToken(builder, externalTokenOffset);
			com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsRequest.AddProfileKeys(builder, profileKeysOffset);
			var offset = com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsRequest.EndGetAllFriendRequestsRequest(builder);
			
			builder.Finish(offset.Value);
		}
    }
}
