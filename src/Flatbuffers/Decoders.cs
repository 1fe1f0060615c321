/*
 * Turns FlatBuffers-encoded messages into the SDK's model objects, chosen by the model type the
 * caller asks for. Decode<T> looks up the requested type in a static table that is built once,
 * when the class is first used, and calls the matching decoder. Most decoders root the generated
 * table at the buffer with its GetRootAs method and copy each field into a new model. Nested
 * vectors are read in one of two ways: the shared ConvertList helper expects every element to be
 * present, while hand-written loops skip absent elements. The using aliases bind CollectionInfo,
 * PlayerItem and CountedItem to the generated contract types, and bind CollectionResponse and
 * GetCollectionResponse to the model types, because both namespaces define those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Google.FlatBuffers;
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
using Newtonsoft.Json;
using CollectionInfo = com.daldedor.studio.contracts.client_inventory.CollectionInfo;
using CollectionResponse = Platform.Sdk.Models.Inventory.CollectionResponse;
using PlayerItem = com.daldedor.studio.contracts.client_commerce.PlayerItem;
using CountedItem = com.daldedor.studio.contracts.client_inventory.CountedItem;
using GetCollectionResponse = Platform.Sdk.Models.Inventory.GetCollectionResponse;

namespace Platform.Sdk.Flatbuffers
{
    internal static class Decoders
    {
        /// <summary>
        /// Every entry in Map must fit this signature. A method group whose return type is a
        /// reference type converts to it through return-type covariance, so each decoder keeps its
        /// precise model return type.
        /// </summary>
        private delegate object Decoder(ByteBuffer bytes);
        
        /// <summary>
        /// Keyed by model type, with one decoder per type; a type missing here cannot be decoded
        /// and makes Decode&lt;T&gt; throw. The collection initializer calls Add, so listing a type
        /// twice would throw during type initialization and leave the whole class unusable. Two
        /// entries point at ReadFb methods on the model types rather than at decoders in this
        /// class.
        /// </summary>
        private static readonly Dictionary<Type, Decoder> Map = new Dictionary<Type, Decoder>
        {
            { typeof(ErrorMessage), DecodeErrorMessage },
            { typeof(ErrorResponse), DecodeErrorResponse },
            { typeof(TokenResponse), DecodeTokenResponse },
            { typeof(GetActiveShopOfferingsResponse), DecodeGetActiveShopOfferingsResponse },
            { typeof(GetWalletResponse), DecodeGetWalletResponse },
            { typeof(GetInvoiceResponse), DecodeGetInvoiceResponse },
            { typeof(PurchaseShopOfferingsResponse), DecodePurchaseShopOfferingsResponse },
            { typeof(FulfillInAppPurchaseResponse), DecodeFulfillInAppPurchaseResponse },
            { typeof(PurchaseUpdateNotification), DecodePurchaseUpdateNotification },
            { typeof(InAppPurchaseValidationNotification), DecodeInAppPurchaseValidationNotification },
            { typeof(RedeemCouponsResponse), DecodeRedeemCouponsResponse },
            { typeof(VerifyCouponsResponse), DecodeVerifyCouponsResponse },
            { typeof(ConfigDocumentGetMultipleResponse), DecodeConfigDocumentGetMultipleResponse },
            { typeof(ConfigDocumentGetResponse), DecodeConfigDocumentGetResponse },
            { typeof(AcceptFriendRequestResponse), DecodeAcceptFriendRequestResponse },
            { typeof(BlockFriendRequestResponse), DecodeBlockFriendRequestResponse },
            { typeof(GetAllBlockedResponse), DecodeGetAllBlockedResponse },
            { typeof(GetAllFriendRequestsResponse), DecodeGetAllFriendRequestsResponse },
            { typeof(GetAllFriendsResponse), DecodeGetAllFriendsResponse },
            { typeof(GetFriendOnlineStatusResponse), DecodeGetFriendOnlineStatusResponse },
            { typeof(RejectFriendRequestResponse), DecodeRejectFriendRequestResponse },
            { typeof(RemoveFriendResponse), DecodeRemoveFriendResponse },
            { typeof(SendFriendRequestResponse), DecodeSendFriendRequestResponse },
            { typeof(UnblockUserResponse), DecodeUnblockUserResponse },
            { typeof(JoinGameResponse), DecodeJoinGameResponse },
            { typeof(PlayerMessage), DecodePlayerMessage },
            { typeof(ServiceInfoResponse), DecodeServiceInfoResponse },
            { typeof(GetInboxMessageResponse), DecodeGetInboxMessageResponse },
            { typeof(LatestInboxMessagesResponse), DecodeLatestInboxMessagesResponse },
            { typeof(MarkReceivedResponse), DecodeMarkReceivedResponse },
            { typeof(MarkSeenResponse), DecodeMarkSeenResponse },
            { typeof(UpdatedInboxNotification), UpdatedInboxNotification.ReadFb },
            { typeof(CollectionResponse), DecodeCollectionResponse },
            { typeof(GetCollectionResponse), DecodeGetCollectionResponse },
            { typeof(GetInventoryResponse), DecodeGetInventoryResponse },
            { typeof(ListCollectionsResponse), DecodeListCollectionsResponse },
            { typeof(CollectionDetailsResponse), DecodeCollectionDetailsResponse },
            { typeof(CancellationToken), CancellationToken.ReadFb },
            { typeof(DirectMatchInvitation), DecodeDirectMatchInvitation },
            { typeof(JoinGame), DecodeJoinGame },
            { typeof(MatchmakingCancelled), DecodeMatchmakingCancelled },
            { typeof(MatchmakingDenied), DecodeMatchmakingDenied },
            { typeof(SignedMatchContext), DecodeSignedMatchContext },
            { typeof(TCGOMigrationStatusResponse), DecodeTCGOMigrationStatusResponse },
            { typeof(TCGOMigrationResponse), DecodeTCGOMigrationResponse },
            { typeof(ProfileDataGetResponse), DecodeProfileDataGetResponse },
            { typeof(QueryResponse), DecodeQueryResponse },
            { typeof(QueryMessage), DecodeQueryMessage },
            { typeof(ClaimQueryResponse), DecodeClaimQueryResponse },
            { typeof(QueryRouteResponse), DecodeQueryRouteResponse },
            { typeof(DataStoreGetResponse), DecodeDataStoreGetResponse },
            { typeof(DataStorePutResponse), DecodeDataStorePutResponse },
            { typeof(HeartbeatPayload), DecodeHeartbeatPayload },
            { typeof(PingPayload), DecodePingPayload },
            { typeof(GlobalMessage), DecodeGlobalMessage }
        };

        /// <summary>
        /// The single public entry point. Example: Decode&lt;TokenResponse&gt;(buffer) finds
        /// DecodeTokenResponse, which returns a TokenResponse as object, and the cast hands it back
        /// typed. The match is exact, so asking for a base class or interface of a registered model
        /// finds nothing.
        /// </summary>
        public static T Decode<T>(ByteBuffer bytes)
        {
            // typeof(T) is the key, so T has to be the exact registered type.
            if (Map.TryGetValue(typeof(T), out var decoder))
            {
                // For the decoders defined in this class the cast matches, since each one returns
                // the type it is registered under.
                return (T) decoder(bytes);
            }
            
            // An unregistered type throws here instead of yielding default(T), so a missing Map
            // entry shows up on the first decode attempt.
            throw new InvalidOperationException("No flatbuffer decoder is defined for type " + typeof(T));
        }
        
        /// <summary>
        /// Matches the generated vector accessors such as table.Errors: given an index, they return
        /// the element struct, or null when the slot is empty. This lets ConvertList take those
        /// method groups directly.
        /// </summary>
        private delegate Nullable<T> Accessor<T>(int _)
            where T : struct;

        /// <summary>
        /// Builds a list of exactly count elements in index order, reading each through access and
        /// mapping it with transform. Example: count 3 calls access(0), access(1) and access(2) and
        /// returns three transformed values; count 0 returns an empty list, never null.
        /// </summary>
        private static List<TOutput> ConvertList<TInput, TOutput>(int count, Accessor<TInput> access, Func<TInput, TOutput> transform)
            where TInput: struct
        {
            // The capacity is set up front because the final size is known before the loop.
            var output = new List<TOutput>(count);

            for (int i = 0; i < count; ++i)
            {
                // .Value throws InvalidOperationException when an element is absent, so this
                // helper only suits vectors whose slots are all filled. Decoders that must
                // tolerate gaps use their own loops with HasValue checks.
                var value = access(i).Value;
                output.Add(transform(value));
            }

            return output;
        }

        /// <summary>
        /// Returns a standalone copy of a byte slice, or null when there is none. The segment's
        /// Array is the whole backing array, so only Count bytes starting at Offset are taken.
        /// Example: Offset 40 and Count 5 give a 5-byte array holding bytes 40 through 44. The
        /// model then holds its own array and does not refer to the buffer's storage.
        /// </summary>
        private static byte[] CopyByteArray(ArraySegment<byte>? segment)
        {
            // An absent vector maps to null rather than to an empty array, so callers can tell
            // missing data from empty data.
            if (!segment.HasValue)
            {
                return null;
            }

            var arraySegment = segment.Value;
            var array = new byte[arraySegment.Count];
            Array.Copy(arraySegment.Array, arraySegment.Offset, array, 0, arraySegment.Count);

            return array;
        }
        
        #region Base

        /// <summary>
        /// Converts each error entry into a ServiceError carrying its code and message. An empty
        /// errors vector gives an ErrorResponse with an empty list, and an absent entry makes
        /// ConvertList throw.
        /// </summary>
        private static ErrorResponse DecodeErrorResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.base_payload.ErrorResponse.GetRootAsErrorResponse(bytes);

            return new ErrorResponse(ConvertList(table.ErrorsLength, table.Errors, (error) => 
                new ServiceError(error.Code, error.Message)));
        }
        
        /// <summary>
        /// A flat copy of transaction id, error code and message from the base_payload ErrorMessage
        /// table.
        /// </summary>
        private static ErrorMessage DecodeErrorMessage(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.base_payload.ErrorMessage.GetRootAsErrorMessage(bytes);

            return new ErrorMessage(table.Txid, table.ErrorCode, table.Message);
        }
        #endregion Base

        #region websocket

        /// <summary>
        /// Only the TimeSent field is carried into the model.
        /// </summary>
        private static HeartbeatPayload DecodeHeartbeatPayload(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_websocket.HeartbeatPayload.GetRootAsHeartbeatPayload(bytes);

            return new HeartbeatPayload(table.TimeSent);
        }
        
        /// <summary>
        /// Carries over the message text and the send time, in that constructor order.
        /// </summary>
        private static PingPayload DecodePingPayload(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_websocket.PingPayload.GetRootAsPingPayload(bytes);

            return new PingPayload(table.Message, table.TimeSent);
        }
        
        /// <summary>
        /// The payload is passed to the model exactly as the table returns it and is not decoded
        /// further here, even though MessageType travels with it.
        /// </summary>
        private static GlobalMessage DecodeGlobalMessage(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_websocket.GlobalMessage.GetRootAsGlobalMessage(bytes);

            return new GlobalMessage(table.MessageType, table.Payload);
        }
        #endregion websocket

        #region account

        /// <summary>
        /// The access token and account data go to the model constructor as read; nothing is parsed
        /// or checked here.
        /// </summary>
        private static TokenResponse DecodeTokenResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_account.TokenResponse.GetRootAsTokenResponse(bytes);

            return new TokenResponse(table.AccessToken, table.AccountData);
        }

        #endregion account

        #region commerce
        /// <summary>
        /// Builds one ShopOfferingInfo per present entry and skips absent ones, so the result can
        /// be shorter than ShopOfferingInfosLength. The list is created without a preset capacity
        /// for that reason.
        /// </summary>
        private static GetActiveShopOfferingsResponse DecodeGetActiveShopOfferingsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.GetActiveShopOfferingsResponse.GetRootAsGetActiveShopOfferingsResponse(bytes);
            var shopOfferingInfoList = new List<ShopOfferingInfo>();
            for (var i = 0; i < table.ShopOfferingInfosLength; i++)
            {
                // Each element is fetched twice, once to test for presence and once to read it;
                // both calls read the same slot of the buffer.
                if (table.ShopOfferingInfos(i).HasValue)
                {
                    var shopOfferingInfo = table.ShopOfferingInfos(i).Value;
                    var shopOfferingInfoItem = new ShopOfferingInfo
                        {
                            app = shopOfferingInfo.App,
                            shopOfferingId = shopOfferingInfo.ShopOfferingId,
                            creatorId = shopOfferingInfo.CreatorId,
                            createdOn = shopOfferingInfo.CreatedOn,
                            offerStartsOn = shopOfferingInfo.OfferStartsOn,
                            offerEndsOn = shopOfferingInfo.OfferEndsOn,
                            name = shopOfferingInfo.Name,
                            description = shopOfferingInfo.Description,
                            limited = shopOfferingInfo.Limited,
                            limitCount = shopOfferingInfo.LimitCount,
                            soldCount = shopOfferingInfo.SoldCount,
                            priceData = shopOfferingInfo.PriceData,
                            offeringData = shopOfferingInfo.OfferingData,
                            deleted = shopOfferingInfo.Deleted,
                            deletedOn = shopOfferingInfo.DeletedOn
                        };
                    // Only present entries reach the list, and they keep their relative order from
                    // the vector.
                    shopOfferingInfoList.Add(shopOfferingInfoItem);
                }
            }
            return new GetActiveShopOfferingsResponse(shopOfferingInfoList);
        }
        
        /// <summary>
        /// Collects the invalid offering ids as strings in vector order, maps the wire status
        /// through PurchaseStatusConverter.Transform, and passes invoice id, status, message and
        /// the list to the model constructor.
        /// </summary>
        private static PurchaseShopOfferingsResponse DecodePurchaseShopOfferingsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.PurchaseShopOfferingsResponse.GetRootAsPurchaseShopOfferingsResponse(bytes);
            var invalidOfferings = new List<string>();
            for (var i = 0; i < table.InvalidShopOfferingsLength; i++)
            {
                // String elements are added without a null check, so an absent string lands in the
                // list as whatever the accessor returns for it.
                invalidOfferings.Add(table.InvalidShopOfferings(i));
            }

            return new PurchaseShopOfferingsResponse(table.InvoiceId, PurchaseStatusConverter.Transform(table.Status), table.Message, invalidOfferings);
        }
        
        /// <summary>
        /// The payload is not read because the response model carries no fields. Registering this
        /// decoder in Map is still what lets Decode&lt;T&gt; succeed for the type.
        /// </summary>
        private static FulfillInAppPurchaseResponse DecodeFulfillInAppPurchaseResponse(ByteBuffer bytes)
        {
            return new FulfillInAppPurchaseResponse();
        }

        /// <summary>
        /// Copies the notification fields directly, except iapProperties, which is built by
        /// InAppPurchaseProperties.fromJson from the table's IapProperties value.
        /// </summary>
        private static PurchaseUpdateNotification DecodePurchaseUpdateNotification(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.PurchaseUpdateNotification.GetRootAsPurchaseUpdateNotification(bytes);

            return new PurchaseUpdateNotification
            {
                invoiceId = table.InvoiceId,
                completionTime = table.CompletionTime,
                isSuccess = table.IsSuccess,
                message = table.Message,
                engineResponse = table.EngineResponse,
                purchaseStatus = table.PurchaseStatus,
                iapProperties = InAppPurchaseProperties.fromJson(table.IapProperties)
            };
        }

        /// <summary>
        /// status goes through InAppValidationStatusConverter.transform and iapProperties through
        /// InAppPurchaseProperties.fromJson; the remaining fields are copied as read.
        /// </summary>
        private static InAppPurchaseValidationNotification DecodeInAppPurchaseValidationNotification(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.InAppPurchaseValidationNotification.GetRootAsInAppPurchaseValidationNotification(bytes);

            return new InAppPurchaseValidationNotification
            {
                status = InAppValidationStatusConverter.transform(table.Status),
                isSuccess = table.IsSuccess,
                message = table.Message,
                invoiceId = table.InvoiceId,
                iapProperties = InAppPurchaseProperties.fromJson(table.IapProperties)
            };
        }

        /// <summary>
        /// Returns null when the invoice is absent, so GetInvoiceResponse can carry a missing
        /// invoice. Otherwise it copies all ten invoice fields into a new InvoiceInfo.
        /// </summary>
        private static InvoiceInfo DecodeInvoiceInfo(Nullable<com.daldedor.studio.contracts.client_commerce.InvoiceInfo> clientInvoice)
        {
            if(clientInvoice.HasValue)
            {
                var clientInvoiceInfo = clientInvoice.Value;
                return new InvoiceInfo
                {
                    app = clientInvoiceInfo.App,
                    invoiceId = clientInvoiceInfo.InvoiceId,
                    createdOn = clientInvoiceInfo.CreatedOn,
                    startedOn = clientInvoiceInfo.StartedOn,
                    finishedOn = clientInvoiceInfo.FinishedOn,
                    currentStatus = clientInvoiceInfo.CurrentStatus,
                    finalStatus = clientInvoiceInfo.FinalStatus,
                    failureReason = clientInvoiceInfo.FailureReason,
                    invoiceDetails = clientInvoiceInfo.InvoiceDetails,
                    meta = clientInvoiceInfo.Meta
                };
            }

            return null;
        }

        /// <summary>
        /// Copies the same ten fields as DecodeInvoiceInfo, but into the ItemGrantInvoiceInfo
        /// model. It takes a non-nullable struct, so the caller must check presence first. A field
        /// added to the invoice schema has to be mapped in both helpers to reach both models.
        /// </summary>
        private static ItemGrantInvoiceInfo DecodeItemGrantInvoiceInfo(com.daldedor.studio.contracts.client_commerce.InvoiceInfo clientInvoiceInfo)
        {
            return new ItemGrantInvoiceInfo
            {
                app = clientInvoiceInfo.App,
                invoiceId = clientInvoiceInfo.InvoiceId,
                createdOn = clientInvoiceInfo.CreatedOn,
                startedOn = clientInvoiceInfo.StartedOn,
                finishedOn = clientInvoiceInfo.FinishedOn,
                currentStatus = clientInvoiceInfo.CurrentStatus,
                finalStatus = clientInvoiceInfo.FinalStatus,
                failureReason = clientInvoiceInfo.FailureReason,
                invoiceDetails = clientInvoiceInfo.InvoiceDetails,
                meta = clientInvoiceInfo.Meta
            };
        }

        /// <summary>
        /// Builds one CurrencyStackInfo per stack from id, name, version and quantity, then pairs
        /// the list with the wallet-level version.
        /// </summary>
        private static GetWalletResponse DecodeGetWalletResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.GetWalletResponse.GetRootAsGetWalletResponse(bytes);
            var currencyStack = new List<CurrencyStackInfo>();
            for (var i = 0; i < table.CurrencyStacksLength; i++)
            {
                // Read with .Value and no presence check, so this loop expects every stack slot to
                // be filled.
                var _currencyStack = table.CurrencyStacks(i).Value;
                var newCurrencyStack = new CurrencyStackInfo(_currencyStack.CurrencyId, _currencyStack.Name, _currencyStack.Version, _currencyStack.Quantity);
                currencyStack.Add(newCurrencyStack);
            }

            return new GetWalletResponse(currencyStack, table.Version);
        }

        /// <summary>
        /// The result holds a null invoice when the table carries none, as DecodeInvoiceInfo
        /// decides.
        /// </summary>
        private static GetInvoiceResponse DecodeGetInvoiceResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.GetInvoiceResponse.GetRootAsGetInvoiceResponse(bytes);
            return new GetInvoiceResponse(DecodeInvoiceInfo(table.InvoiceInfo));
        }

        /// <summary>
        /// Copies locale and localized error, and turns each coupon result into a CouponRedeemData
        /// through ConvertList and ReadCouponRedeemData.
        /// </summary>
        private static RedeemCouponsResponse DecodeRedeemCouponsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.RedeemCouponsResponse.GetRootAsRedeemCouponsResponse(bytes);

            return new RedeemCouponsResponse
            {
                locale = table.Locale,
                localizedError = table.LocalizedError,
                redeemCouponResults = ConvertList(table.RedeemCouponResultsLength, table.RedeemCouponResults,
                    ReadCouponRedeemData)
            };
        }

        /// <summary>
        /// Builds the model for one coupon result in order: scalar and string fields first, then
        /// the optional invoice, then the three granted vectors.
        /// </summary>
        private static CouponRedeemData ReadCouponRedeemData(com.daldedor.studio.contracts.client_commerce.CouponRedeemData table)
        {
            var couponRedeemData = new CouponRedeemData
            {
                couponCode = table.CouponCode,
                productId = table.ProductId,
                redemptionSuccessful = table.RedemptionSuccessful,
                totalRedeemed = table.TotalRedeemed,
                redemptionLimit = table.RedemptionLimit,
                localizedName = table.LocalizedName,
                localizedError = table.LocalizedError,
                productLocId = table.ProductLocId,
                grantedProductLocId = table.GrantedProductLocId,
                codeGroupName = table.CodeGroupName
            };

            // invoice is assigned only when present; otherwise the field keeps whatever the
            // model's own initialization gives it.
            if (table.Invoice.HasValue)
            {
                var grantedInvoice = table.Invoice.Value;

                couponRedeemData.invoice = DecodeItemGrantInvoiceInfo(grantedInvoice);
            }

            // The granted vectors always produce lists, which are empty when nothing of that kind
            // was granted.
            couponRedeemData.grantedCurrency = ConvertList(table.GrantedCurrencyLength, table.GrantedCurrency, 
                arg => new PlayerCurrency(arg.Name, arg.Count));
            
            couponRedeemData.grantedItems = ConvertList(table.GrantedItemsLength, table.GrantedItems, 
                ConvertPlayerItem);

            // Each granted collection converts its own item vector with the same ConvertPlayerItem
            // used for loose items, giving a two-level nested list alongside the collection's id,
            // name and metadata.
            couponRedeemData.grantedCollections = ConvertList(table.GrantedCollectionsLength, table.GrantedCollections, 
                arg => new PlayerCollection(arg.Id, arg.Name, ConvertList(arg.ItemsLength, arg.Items, ConvertPlayerItem), arg.Metadata));

            return couponRedeemData;
        }
        
        /// <summary>
        /// Copies hi, lo and count into the commerce model item. The parameter is the generated
        /// contract PlayerItem, while the return type is spelled in full because the alias
        /// PlayerItem names the contract type.
        /// </summary>
        private static Platform.Sdk.Models.Commerce.PlayerItem ConvertPlayerItem(com.daldedor.studio.contracts.client_commerce.PlayerItem arg)
        {
            return new Platform.Sdk.Models.Commerce.PlayerItem(arg.Hi, arg.Lo, arg.Count);
        }

        /// <summary>
        /// Preallocates for CouponResultsLength and reads each result with .Value, so every slot
        /// must be present. Eleven fields are copied per result.
        /// </summary>
        private static VerifyCouponsResponse DecodeVerifyCouponsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_commerce.VerifyCouponsResponse.GetRootAsVerifyCouponsResponse(bytes);
            var couponStatusData = new List<CouponStatusData>(table.CouponResultsLength);
            for (var i = 0; i < table.CouponResultsLength; i++)
            {
                var _couponStatusData = table.CouponResults(i).Value;
                var newCouponStatusData = new CouponStatusData
                {
                    couponCode = _couponStatusData.CouponCode,
                    productId = _couponStatusData.ProductId,
                    validationStatus = _couponStatusData.ValidationStatus,
                    totalRedeemed = _couponStatusData.TotalRedeemed,
                    totalAfterRedemption = _couponStatusData.TotalAfterRedemption,
                    redemptionLimit = _couponStatusData.RedemptionLimit,
                    localizedName = _couponStatusData.LocalizedName,
                    localizedError = _couponStatusData.LocalizedError,
                    productLocId = _couponStatusData.ProductLocId,
                    grantedProductLocId = _couponStatusData.GrantedProductLocId,
                    codeGroupName = _couponStatusData.CodeGroupName
                };
                couponStatusData.Add(newCouponStatusData);
            }

            // Unlike the redeem response, the per-coupon results here carry no invoice or granted
            // vectors, only status fields.
            return new VerifyCouponsResponse
            {
                couponResults = couponStatusData,
                locale = table.Locale,
                localizedError = table.LocalizedError
            };
        }
        #endregion commerce

        #region user

        /// <summary>
        /// Fills the model from the client_user UserDataGetResponse table, whose name differs from
        /// the model's. data is null when the table has no data bytes and a fresh array otherwise,
        /// via the null-conditional ToArray.
        /// </summary>
        private static DataStoreGetResponse DecodeDataStoreGetResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_user.UserDataGetResponse.GetRootAsUserDataGetResponse(bytes);
            
            return new DataStoreGetResponse
            {
                key = table.Key,
                data = table.GetDataBytes()?.ToArray(),
                version = table.Version
            };
        }
        
        /// <summary>
        /// Reads the client_user UserDataWriteResponse table and maps its Version field to the
        /// model's newVersion, alongside the key.
        /// </summary>
        private static DataStorePutResponse DecodeDataStorePutResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_user.UserDataWriteResponse.GetRootAsUserDataWriteResponse(bytes);
            
            return new DataStorePutResponse
            {
                key = table.Key,
                newVersion = table.Version
            };
        }
        #endregion user

        #region inventory

        /// <summary>
        /// Converts every counted item and keeps the inventory version alongside. An absent item
        /// slot makes ConvertList throw.
        /// </summary>
        private static GetInventoryResponse DecodeGetInventoryResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inventory.GetInventoryResponse.GetRootAsGetInventoryResponse(bytes);
            var items = ConvertList(table.ItemsLength, table.Items, ConvertCountedItem);
            return new GetInventoryResponse{items = items, version = table.Version};
        }
        
        /// <summary>
        /// Decodes one collection with its id, name, metadata and counted items; the
        /// GetCollectionResponse name here resolves to the model type through the alias.
        /// </summary>
        private static GetCollectionResponse DecodeGetCollectionResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inventory.GetCollectionResponse.GetRootAsGetCollectionResponse(bytes);
            var items = ConvertList(table.ItemsLength, table.Items, ConvertCountedItem);

            return new GetCollectionResponse {
                collectionId = table.CollectionId, 
                name = table.Name, 
                items = items, 
                metadata = table.Metadata
            };
        }
        
        /// <summary>
        /// Only the collection id is read from this response.
        /// </summary>
        private static CollectionResponse DecodeCollectionResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inventory.CollectionResponse.GetRootAsCollectionResponse(bytes);
            return new CollectionResponse { collectionId = table.CollectionId };
        }

        /// <summary>
        /// The parameter type CountedItem resolves through the using alias to the generated
        /// client_inventory struct. The return type is written in full to reach the model class of
        /// the same name. With no access modifier, this method is private like the others.
        /// </summary>
        static Platform.Sdk.Models.Inventory.CountedItem ConvertCountedItem(CountedItem ci)
        {
            return new Platform.Sdk.Models.Inventory.CountedItem
            {
                count = ci.Count,
                hi = ci.Hi,
                lo = ci.Lo
            };
        }

        /// <summary>
        /// Builds one model CollectionInfo per entry with name, id and metadata; the model type is
        /// spelled in full because the alias CollectionInfo names the contract type.
        /// </summary>
        private static ListCollectionsResponse DecodeListCollectionsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inventory.ListCollectionsResponse.GetRootAsListCollectionsResponse(bytes);
            var collections = ConvertList(table.CollectionsLength, table.Collections,
                info => new Platform.Sdk.Models.Inventory.CollectionInfo
                {
                    name = info.Name,
                    collectionId = info.CollectionId,
                    metadata = info.Metadata
                });

            return new ListCollectionsResponse {
                collections = collections
            };
        }

        /// <summary>
        /// Decodes several collections with their items and reuses GetCollectionResponse as the
        /// per-collection model, so each entry has the same shape as a single-collection fetch.
        /// </summary>
        private static CollectionDetailsResponse DecodeCollectionDetailsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inventory.CollectionDetailsResponse.GetRootAsCollectionDetailsResponse(bytes);
            
            var collections = ConvertList(table.CollectionsLength, table.Collections,
                info => {
                    // An inner ConvertList over this collection's items; an absent item or
                    // collection slot throws.
                    var itemsList = ConvertList(info.ItemsLength, info.Items, ConvertCountedItem);
                    return new GetCollectionResponse {
                        name = info.Name,
                        collectionId = info.CollectionId,
                        metadata = info.Metadata,
                        items = itemsList
                    };
                });

            return new CollectionDetailsResponse
            {
                collections = collections
            };
        }
        
        #endregion

        #region gameserver

        /// <summary>
        /// Only the game id is carried into the model.
        /// </summary>
        private static JoinGameResponse DecodeJoinGameResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_gameserver.JoinGameResponse.GetRootAsJoinGameResponse(bytes);
            return new JoinGameResponse
            {
                gameId = table.GameId
            };
        }
        
        /// <summary>
        /// Copies five strings describing the server image, commit, SDK and engine, exactly as
        /// read.
        /// </summary>
        private static ServiceInfoResponse DecodeServiceInfoResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_gameserver.ServiceInfoResponse.GetRootAsServiceInfoResponse(bytes);
            return new ServiceInfoResponse
            {
                image = table.Image,
                commit = table.Commit,
                sdkVersion = table.SdkVersion,
                engineSource = table.EngineSource,
                engineVersion = table.EngineVersion
            };
        }
        
        /// <summary>
        /// Returns null for an absent timer; otherwise copies the tag and the duration in
        /// milliseconds.
        /// </summary>
        private static GameTimer DecodeGameTimer(Nullable<com.daldedor.studio.contracts.client_gameserver.GameTimer> timer)
        {
            if(!timer.HasValue)
                return null;
            
            var t = timer.Value;
            return new GameTimer
            {
                tag = t.Tag,
                durationMilliseconds = t.DurationMilliseconds
            };
        }
		
        /// <summary>
        /// The message bytes are copied with CopyByteArray so the model holds its own array, and
        /// timers are converted in vector order.
        /// </summary>
        private static PlayerMessage DecodePlayerMessage(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_gameserver.PlayerMessage.GetRootAsPlayerMessage(bytes);

            // Null when the table has no message bytes.
            var message = CopyByteArray(table.GetMessageBytes());

            // ConvertList unwraps each timer with .Value before the lambda runs, so the lambda
            // passes a present struct, which converts implicitly to the Nullable parameter of
            // DecodeGameTimer.
            return new PlayerMessage
            {
                gameId = table.GameId,
                message = message,
                timers = ConvertList(table.TimersLength, table.Timers, arg => DecodeGameTimer(arg)),
            };
        }

        #endregion gameserver

        #region matchmaker

        /// <summary>
        /// Passes account id, token, issue time, shared context bytes and signature bytes to the
        /// constructor in that order.
        /// </summary>
        private static DirectMatchInvitation DecodeDirectMatchInvitation(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_matchmaker.DirectMatchInvitation.GetRootAsDirectMatchInvitation(bytes);
            return new DirectMatchInvitation(table.SourceAccountId, table.MmToken, table.IssuedAt, table.GetSharedContextArray(), table.GetSignatureArray());
        }
        
        /// <summary>
        /// Passes transaction id, token, region and ticket to the constructor in that order.
        /// </summary>
        private static JoinGame DecodeJoinGame(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_matchmaker.JoinGame.GetRootAsJoinGame(bytes);
            return new JoinGame(table.Txid, table.MmToken, table.Region, table.Ticket);
        }

        /// <summary>
        /// Only the transaction id is read.
        /// </summary>
        private static MatchmakingCancelled DecodeMatchmakingCancelled(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_matchmaker.MatchmakingCancelled.GetRootAsMatchmakingCancelled(bytes);
            return new MatchmakingCancelled(table.Txid);
        }

        /// <summary>
        /// Passes transaction id, message and error code, in that order.
        /// </summary>
        private static MatchmakingDenied DecodeMatchmakingDenied(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_matchmaker.MatchmakingDenied.GetRootAsMatchmakingDenied(bytes);
            return new MatchmakingDenied(table.Txid, table.Message, table.ErrorCode);
        }

        #endregion matchmaker

        #region migration

        /// <summary>
        /// Maps the wire migration status to the model enum case by case, then copies the migration
        /// invoice ids.
        /// </summary>
        private static TCGOMigrationStatusResponse DecodeTCGOMigrationStatusResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_migration.GetTCGOMigrationStatusResponse.GetRootAsGetTCGOMigrationStatusResponse(bytes);
            TCGOMigrationStatus status;
            // The explicit switch keeps the model enum independent of the wire enum's values; note
            // that MIGRATION_FAILURE maps to FAILURE.
            switch(table.Status)
            {
                case com.daldedor.studio.contracts.client_migration.PlayerDataMigrationStatus.NO_MIGRATION:
                    status = TCGOMigrationStatus.NO_MIGRATION;
                    break;
                    
                case com.daldedor.studio.contracts.client_migration.PlayerDataMigrationStatus.NOT_MIGRATED:
                    status = TCGOMigrationStatus.NOT_MIGRATED;
                    break;
                    
                case com.daldedor.studio.contracts.client_migration.PlayerDataMigrationStatus.MIGRATION_STARTED:
                    status = TCGOMigrationStatus.MIGRATION_STARTED;
                    break;
                    
                case com.daldedor.studio.contracts.client_migration.PlayerDataMigrationStatus.MIGRATED:
                    status = TCGOMigrationStatus.MIGRATED;
                    break;
                    
                case com.daldedor.studio.contracts.client_migration.PlayerDataMigrationStatus.MIGRATION_FAILURE:
                    status = TCGOMigrationStatus.FAILURE;
                    break;
                    
                // Any status outside the five listed cases stops the decode with a plain Exception
                // naming the value, instead of producing a made-up status.
                default:
                    throw new Exception(string.Format("Unknown migration status: {0}", table.Status));
            }

            var response = new TCGOMigrationStatusResponse();
            response.status = status;
            // Capacity is preset to the count, and ids are added in vector order; the list is
            // empty, not null, when there are none.
            response.migrationInvoiceIds = new List<string>(table.MigrationInvoiceIdsLength);
            for (var i = 0; i < table.MigrationInvoiceIdsLength; ++i)
            {
                response.migrationInvoiceIds.Add(table.MigrationInvoiceIds(i));
            }

            return response;
        }
        
        /// <summary>
        /// Fills the response in four parts: migrated items, granted currency, the itemsNotMigrated
        /// value as read, and the invoice ids.
        /// </summary>
        private static TCGOMigrationResponse DecodeTCGOMigrationResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_migration.MigrateTCGODataResponse.GetRootAsMigrateTCGODataResponse(bytes);
            var response = new TCGOMigrationResponse();
            response.migrationVersion = table.MigrationVersion;
            response.itemsMigrated = new List<TCGOMigrationGrantedItem>(table.ItemsMigratedLength);
            for (var i = 0; i < table.ItemsMigratedLength; ++i)
            {
                var item = new TCGOMigrationGrantedItem();
                // Read with .Value and no check, so every migrated-item slot must be present.
                var migratedItem = table.ItemsMigrated(i).Value;
                item.itemId = migratedItem.ItemId;
                item.quantity = migratedItem.Quantity;
                response.itemsMigrated.Add(item);
            }

            response.currencyGranted = new List<TCGOMigrationGrantedCurrency>(table.CurrencyGrantedLength);
            for (var i = 0; i < table.CurrencyGrantedLength; ++i)
            {
                var currency = new TCGOMigrationGrantedCurrency();
                // Same presence requirement for each granted-currency slot.
                var grantedCurrency = table.CurrencyGranted(i).Value;
                currency.currencyName = grantedCurrency.CurrencyName;
                currency.quantity = grantedCurrency.Quantity;
                response.currencyGranted.Add(currency);
            }

            // Assigned straight from the table accessor with no conversion.
            response.itemsNotMigrated = table.ItemsNotMigrated;

            // Built the same way as in the status response: preset capacity, vector order, empty
            // when none.
            response.migrationInvoiceIds = new List<string>(table.MigrationInvoiceIdsLength);
            for (var i = 0; i < table.MigrationInvoiceIdsLength; ++i)
            {
                response.migrationInvoiceIds.Add(table.MigrationInvoiceIds(i));
            }

            return response;
        }
        

        #endregion migration
        
        
        #region query

        /// <summary>
        /// The result bytes are copied out; the result is null when the table carries none.
        /// </summary>
        private static QueryResponse DecodeQueryResponse(ByteBuffer bytes)
        {
            // QueryResponse and QueryMessage are read from the client_gameserver contracts, while
            // ClaimQueryResponse below comes from client_query.
            var table = com.daldedor.studio.contracts.client_gameserver.QueryResponse.GetRootAsQueryResponse(bytes);
            
            var resultBytes = CopyByteArray(table.GetResultBytes());

            return new QueryResponse
            {
                result = resultBytes
            };
        }
        
        /// <summary>
        /// Copies the message bytes and the query id.
        /// </summary>
        private static QueryMessage DecodeQueryMessage(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_gameserver.QueryMessage.GetRootAsQueryMessage(bytes);
            
            var messageBytes = CopyByteArray(table.GetMessageBytes());

            return new QueryMessage
            {
                message = messageBytes,
                queryId = table.QueryId
            };
        }
        
        /// <summary>
        /// Copies the result bytes and the alreadyClaimed flag.
        /// </summary>
        private static ClaimQueryResponse DecodeClaimQueryResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_query.ClaimQueryResponse.GetRootAsClaimQueryResponse(bytes);
            
            var resultBytes = CopyByteArray(table.GetResultBytes());

            return new ClaimQueryResponse
            {
                result = resultBytes,
                alreadyClaimed = table.AlreadyClaimed
            };
        }
        #endregion query

        #region Profile

        /// <summary>
        /// Turns each profile entry into a ProfileKeyValue with key, data and version, and copies
        /// the owner. An absent entry makes ConvertList throw.
        /// </summary>
        private static ProfileDataGetResponse DecodeProfileDataGetResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_profile.ProfileDataGetResponse.GetRootAsProfileDataGetResponse(bytes);
            var profile = ConvertList(table.ProfileLength, table.Profile,
                value => new ProfileKeyValue { key = value.Key, data = value.Data, version = value.Version });

            return new ProfileDataGetResponse
            {
                owner = table.Owner,
                profile = profile
            };
        }

        #endregion Profile
        
        #region Config
        
        /// <summary>
        /// Shared by the single-document and multi-document decoders, so a document decodes the
        /// same way whether it arrives alone or nested. data stays null rather than empty when the
        /// document has no entries, so readers must check for null.
        /// </summary>
        private static ConfigDocumentGetResponse DecodeConfigDocumentGetResponse(com.daldedor.studio.contracts.client_config.GetConfigDocumentResponse table)
        {
            Dictionary<string, ConfigDocumentResponseValue> data = null;

            var dataLength = table.DataLength;
            if (dataLength > 0)
            {
                data = new Dictionary<string, ConfigDocumentResponseValue>();
                for (var i = 0; i < dataLength; i++)
                {
                    // Each entry is read with .Value, so every key-value slot must be present.
                    var kv = table.Data(i).Value;
                    var key = kv.Key;

                    // An entry whose value is absent is still stored, under its key, with a null
                    // value.
                    ConfigDocumentResponseValue value = null;
                    if (kv.Value.HasValue)
                    {
                        // Type and string content are copied as read; the binary content is copied
                        // with CopyByteArray and is null when absent.
                        var item = kv.Value.Value;
                        value = new ConfigDocumentResponseValue
                        {
                            contentType = item.ContentType,
                            contentString = item.ContentString,
                            contentBinary = CopyByteArray(item.GetContentBinaryBytes())
                        };
                    }

                    // Dictionary.Add throws ArgumentException on a repeated key and
                    // ArgumentNullException on a null key, so one such entry fails the whole
                    // decode.
                    data.Add(key, value);
                }
            }

            return new ConfigDocumentGetResponse
            {
                id = table.Id,
                revision = table.Revision,
                data = data,
            };
        }

        /// <summary>
        /// Roots the table at the buffer and hands it to the table overload above.
        /// </summary>
        private static ConfigDocumentGetResponse DecodeConfigDocumentGetResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_config.GetConfigDocumentResponse.GetRootAsGetConfigDocumentResponse(bytes);
            return DecodeConfigDocumentGetResponse(table);
        }

        /// <summary>
        /// Maps each key to a nested document decoded by the table overload. documents is null when
        /// there are none, and an entry with no document is kept with a null value.
        /// </summary>
        private static ConfigDocumentGetMultipleResponse DecodeConfigDocumentGetMultipleResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_config.GetConfigDocumentsResponse.GetRootAsGetConfigDocumentsResponse(bytes);

            Dictionary<string, ConfigDocumentGetResponse> documents = null;

            var documentsLength = table.DocumentsLength;
            if (documentsLength > 0)
            {
                documents = new Dictionary<string, ConfigDocumentGetResponse>();
                for (var i = 0; i < documentsLength; i++)
                {
                    var kv = table.Documents(i).Value;
                    var key = kv.Key;

                    ConfigDocumentGetResponse value = null;
                    if (kv.Value.HasValue)
                    {
                        var item = kv.Value.Value;
                        value = DecodeConfigDocumentGetResponse(item);
                    }

                    // A repeated or null key throws here, as in the single-document overload.
                    documents.Add(key, value);
                }
            }

            return new ConfigDocumentGetMultipleResponse
            {
                documents = documents
            };
        }
        #endregion Config

        #region Inbox
        
        /// <summary>
        /// Builds one InboxMessageInfo per present message and skips absent ones, then copies the
        /// paging state, hasMoreMessages and paginationContinueKey.
        /// </summary>
        private static LatestInboxMessagesResponse DecodeLatestInboxMessagesResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inbox.LatestInboxMessagesResponse.GetRootAsLatestInboxMessagesResponse(bytes);
            var inboxMessages = new List<InboxMessageInfo>();

            for (var i = 0; i < table.InboxMessagesLength; i++)
            {
                if (table.InboxMessages(i).HasValue)
                {
                    var inboxMessageInfo = table.InboxMessages(i).Value;
                    // type is converted by InboxMessageTypeConverter.transform; the other fields
                    // are copied as read.
                    var inboxMessageInfoItem = new InboxMessageInfo
                    {
                        messageId = inboxMessageInfo.MessageId,
                        recipientId = inboxMessageInfo.RecipientId,
                        createdOn = inboxMessageInfo.CreatedOn,
                        senderId = inboxMessageInfo.SenderId,
                        expiresOn = inboxMessageInfo.ExpiresOn,
                        receivedOn = inboxMessageInfo.ReceivedOn,
                        seenOn = inboxMessageInfo.SeenOn,
                        type = InboxMessageTypeConverter.transform(inboxMessageInfo.Type)
                    };

                    // data stays null when the message has no entries; otherwise it is a string
                    // map filled in order, where a repeated key makes Add throw.
                    Dictionary<string, string> data = null;
                    var dataLength = inboxMessageInfo.DataLength;
                    if (dataLength > 0)
                    {
                        data = new Dictionary<string, string>();
                        for (var j = 0; j < dataLength; ++j)
                        {
                            // Each data slot is read with .Value, so every slot must be present.
                            var kv = inboxMessageInfo.Data(j).Value;
                            data.Add(kv.Key, kv.Value);
                        }
                    }

                    inboxMessageInfoItem.data = data;

                    inboxMessages.Add(inboxMessageInfoItem);
                }
            }

            return new LatestInboxMessagesResponse
            {
                inboxMessages = inboxMessages,
                hasMoreMessages = table.HasMoreMessages,
                paginationContinueKey = table.PaginationContinueKey,
            };
        }

        /// <summary>
        /// Uses the same per-message mapping as the list decoder, but for a single message; the two
        /// copies need matching changes.
        /// </summary>
        private static GetInboxMessageResponse DecodeGetInboxMessageResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_inbox.GetInboxMessageResponse.GetRootAsGetInboxMessageResponse(bytes);
            // .Value throws InvalidOperationException when the response carries no message info.
            var _inboxMessageInfo = table.InboxMessageInfo.Value;

            var inboxMessageInfo = new InboxMessageInfo
            {
                messageId = _inboxMessageInfo.MessageId,
                recipientId = _inboxMessageInfo.RecipientId,
                createdOn = _inboxMessageInfo.CreatedOn,
                senderId = _inboxMessageInfo.SenderId,
                expiresOn = _inboxMessageInfo.ExpiresOn,
                receivedOn = _inboxMessageInfo.ReceivedOn,
                seenOn = _inboxMessageInfo.SeenOn,
                type = InboxMessageTypeConverter.transform(_inboxMessageInfo.Type)
            };

            // Same rule as in the list decoder: null when there are no entries, and Add throws on
            // a repeated key.
            Dictionary<string, string> data = null;
            var dataLength = _inboxMessageInfo.DataLength;
            if (dataLength > 0)
            {
                data = new Dictionary<string, string>();
                for (var j = 0; j < dataLength; ++j)
                {
                    var kv = _inboxMessageInfo.Data(j).Value;
                    data.Add(kv.Key, kv.Value);
                }
            }

            inboxMessageInfo.data = data;            

            return new GetInboxMessageResponse
            {
                inboxMessageInfo = inboxMessageInfo
            };
        }

        /// <summary>
        /// No fields are read, and an empty model is returned.
        /// </summary>
        private static MarkReceivedResponse DecodeMarkReceivedResponse(ByteBuffer bytes)
        {
            return new MarkReceivedResponse();
        }
                
        /// <summary>
        /// No fields are read, as in DecodeMarkReceivedResponse.
        /// </summary>
        private static MarkSeenResponse DecodeMarkSeenResponse(ByteBuffer bytes)
        {
            return new MarkSeenResponse();
        }
        #endregion Inbox

        #region Routing

        /// <summary>
        /// Passes the route and service group to the constructor.
        /// </summary>
        private static QueryRouteResponse DecodeQueryRouteResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_routing.QueryRouteResponse.GetRootAsQueryRouteResponse(bytes);
            return new QueryRouteResponse(table.Route, table.ServiceGroup);
        }
        #endregion Routing

        #region Friends

        /// <summary>
        /// Skips absent friend entries and absent profile entries, so both lists can be shorter
        /// than their vector lengths.
        /// </summary>
        private static GetAllFriendsResponse DecodeGetAllFriendsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.GetAllFriendsResponse.GetRootAsGetAllFriendsResponse(bytes);
            var friendInfos = new List<FriendInfo>();

            for (var i = 0; i < table.FriendInfosLength; i++)
            {
                if (table.FriendInfos(i).HasValue)
                {
                    var friendInfo = table.FriendInfos(i).Value;
                    var friendInfoItem = new FriendInfo
                    {
                        friendAccountId = friendInfo.FriendAccountId,
                        friendScreenName = friendInfo.FriendScreenName,
                        friendshipId = friendInfo.FriendshipId
                    };

                    var friendProfileData = new List<FriendProfileData>();
                    // Each present profile entry is decoded by DecodeFriendProfileData, the same
                    // helper used for friend requests.
                    for (var j = 0; j < friendInfo.FriendProfileDataLength; j++)
                    {
                        if (friendInfo.FriendProfileData(j).HasValue)
                        {
                            friendProfileData.Add(DecodeFriendProfileData(friendInfo.FriendProfileData(j).Value));
                        }
                    }

                    friendInfoItem.friendProfileData = friendProfileData;
                    // The wire field Online is stored in isOnline here, but in online on
                    // FriendRequestInfo.
                    friendInfoItem.isOnline = friendInfo.Online;
                    // signedAccountId is explicitly set to null when absent, and decoded from
                    // account id, issue time and signature otherwise.
                    if (friendInfo.SignedAccountId.HasValue)
                    {
                        friendInfoItem.signedAccountId = DecodeSignedAccountId(friendInfo.SignedAccountId.Value);
                    }
                    else
                    {
                        friendInfoItem.signedAccountId = null;
                    }

                    friendInfos.Add(friendInfoItem);
                }
            }

            return new GetAllFriendsResponse { friendInfos = friendInfos };
        }

        /// <summary>
        /// Passes the online flag and the account guid to the constructor.
        /// </summary>
        private static GetFriendOnlineStatusResponse DecodeGetFriendOnlineStatusResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.GetFriendOnlineStatusResponse.GetRootAsGetFriendOnlineStatusResponse(bytes);
            return new GetFriendOnlineStatusResponse(table.Online, table.DorbevioAccountGuid);
        }

        /// <summary>
        /// Incoming and outgoing requests are decoded by the same helper into separate lists, and
        /// each list skips absent entries.
        /// </summary>
        private static GetAllFriendRequestsResponse DecodeGetAllFriendRequestsResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.GetAllFriendRequestsResponse.GetRootAsGetAllFriendRequestsResponse(bytes);

            var incomingRequests = new List<FriendRequestInfo>();
            for (var i = 0; i < table.IncomingFriendRequestsLength; i++)
            {
                if (table.IncomingFriendRequests(i).HasValue)
                {
                    incomingRequests.Add(DecodeFriendRequestInfo(table.IncomingFriendRequests(i).Value));
                }
            }

            var outgoingRequests = new List<FriendRequestInfo>();
            for (var i = 0; i < table.OutgoingFriendRequestsLength; i++)
            {
                if (table.OutgoingFriendRequests(i).HasValue)
                {
                    outgoingRequests.Add(DecodeFriendRequestInfo(table.OutgoingFriendRequests(i).Value));
                }
            }

            return new GetAllFriendRequestsResponse
            {
                incomingFriendRequests = incomingRequests,
                outgoingFriendRequests = outgoingRequests
            };
        }

        /// <summary>
        /// Copies account id, screen name, request id, profile data, online flag and the optional
        /// signed account id for one request.
        /// </summary>
        private static FriendRequestInfo DecodeFriendRequestInfo(com.daldedor.studio.contracts.client_friend.FriendRequestInfo clientFriendRequestInfo)
        {
            var friendRequestInfo = new FriendRequestInfo();
            friendRequestInfo.friendAccountId = clientFriendRequestInfo.FriendAccountId;
            friendRequestInfo.friendScreenName = clientFriendRequestInfo.FriendScreenName;
            friendRequestInfo.friendRequestId = clientFriendRequestInfo.FriendRequestId;

            var friendProfileData = new List<FriendProfileData>();
            for (var i = 0; i < clientFriendRequestInfo.FriendProfileDataLength; i++)
            {
                if (clientFriendRequestInfo.FriendProfileData(i).HasValue)
                {
                    friendProfileData.Add(DecodeFriendProfileData(clientFriendRequestInfo.FriendProfileData(i).Value));
                }
            }
            friendRequestInfo.friendProfileData = friendProfileData;
            friendRequestInfo.online = clientFriendRequestInfo.Online;

            // Unlike the friends decoder, nothing is assigned when the signed id is absent, so the
            // new object's default stays.
            if (clientFriendRequestInfo.SignedAccountId.HasValue)
            {
                friendRequestInfo.signedAccountId = DecodeSignedAccountId(clientFriendRequestInfo.SignedAccountId.Value);
            }

            return friendRequestInfo;
        }

        /// <summary>
        /// Builds the model from account id, issue time and signature bytes, in that order.
        /// </summary>
        private static SignedAccountId DecodeSignedAccountId(com.daldedor.studio.contracts.client_signeddata.SignedAccountId signedAccountId)
        {
            return new SignedAccountId(signedAccountId.AccountId, signedAccountId.IssuedAt,
                signedAccountId.GetSignatureArray());
        }

        /// <summary>
        /// Copies key, data and version into a new model.
        /// </summary>
        private static FriendProfileData DecodeFriendProfileData(com.daldedor.studio.contracts.client_friend.FriendProfileData clientFriendProfileData)
        {
            var friendProfileData = new FriendProfileData();
            friendProfileData.key = clientFriendProfileData.Key;
            friendProfileData.data = clientFriendProfileData.Data;
            friendProfileData.version = clientFriendProfileData.Version;
            return friendProfileData;
        }

        /// <summary>
        /// Skips absent blocked entries and keeps only the account id and screen name of each.
        /// </summary>
        private static GetAllBlockedResponse DecodeGetAllBlockedResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.GetAllBlockedResponse.GetRootAsGetAllBlockedResponse(bytes);
            var blockedInfos = new List<BlockedInfo>();

            for (var i = 0; i < table.BlockedInfosLength; i++)
            {
                if (table.BlockedInfos(i).HasValue)
                {
                    var blockedInfo = table.BlockedInfos(i).Value;
                    var blockedInfoItem = new BlockedInfo
                    {
                        blockedAccountId = blockedInfo.BlockedAccountId,
                        blockedScreenName = blockedInfo.BlockedScreenName
                    };

                    blockedInfos.Add(blockedInfoItem);
                }
            }

            return new GetAllBlockedResponse { blockedInfos = blockedInfos };
        }

        /// <summary>
        /// This decoder and the next three friend-action decoders read only the message string.
        /// </summary>
        private static AcceptFriendRequestResponse DecodeAcceptFriendRequestResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.AcceptFriendRequestResponse.GetRootAsAcceptFriendRequestResponse(bytes);
            return new AcceptFriendRequestResponse { message = table.Message };
        }

        private static BlockFriendRequestResponse DecodeBlockFriendRequestResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.BlockFriendRequestResponse.GetRootAsBlockFriendRequestResponse(bytes);
            return new BlockFriendRequestResponse { message = table.Message };
        }

        private static RejectFriendRequestResponse DecodeRejectFriendRequestResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.RejectFriendRequestResponse.GetRootAsRejectFriendRequestResponse(bytes);
            return new RejectFriendRequestResponse { message = table.Message };
        }

        private static SendFriendRequestResponse DecodeSendFriendRequestResponse(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_friend.SendFriendRequestResponse.GetRootAsSendFriendRequestResponse(bytes);
            return new SendFriendRequestResponse { message = table.Message };
        }

        /// <summary>
        /// No fields are read; DecodeUnblockUserResponse below does the same.
        /// </summary>
        private static RemoveFriendResponse DecodeRemoveFriendResponse(ByteBuffer bytes)
        {
            return new RemoveFriendResponse();
        }

        private static UnblockUserResponse DecodeUnblockUserResponse(ByteBuffer bytes)
        {
            return new UnblockUserResponse();
        }
        #endregion

        #region SignedData

        /// <summary>
        /// Passes the matchmaking token, issue time, context bytes and signature bytes to the
        /// constructor in that order.
        /// </summary>
        private static SignedMatchContext DecodeSignedMatchContext(ByteBuffer bytes)
        {
            var table = com.daldedor.studio.contracts.client_signeddata.SignedMatchContext.GetRootAsSignedMatchContext(bytes);
            return new SignedMatchContext(table.MmToken, table.IssuedAt, table.GetMatchContextArray(), table.GetSignatureArray());
        }

        #endregion SignedData
    }
}
