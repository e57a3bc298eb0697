/*
 * Keeps the client-side instrument catalogue for a connection and answers lookups against it by
 * uic, option root, symbol, ISIN, instrument group or stored persist data. A catalogue is built
 * off the calling thread by InstrumentBuilder when connection, client-list or instrument-file
 * triggers find every prerequisite present. The finished result is installed on the connection's
 * synchronizing object thread, stored in _cache, and announced through InstrumentCacheUpdated
 * after net positions are requested. Options are not part of the built catalogue: they are fetched
 * on demand from the option cache, turned into InstrumentData with tick schemes from the shared
 * static manager, and then added to the uic and symbol maps. Lookups that miss can fall back to a
 * rolled contract or to a related base, derived or sibling instrument, depending on the
 * InstrumentOptions flags.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	//========================================================================
	class InstrumentCache : ConnectionSubObject, IInstrumentCache
	{
		//--------------------------------------------------------------------
		private const string ContinuousFuturesSuffix = "c1";
		/// <summary>A static object used as a return object if the search of an instrument fails.</summary>
		private static readonly InstrumentData NoInstrument = InstrumentData.NoInstrument;

		//--------------------------------------------------------------------
		private InstrumentCacheData _cache;
		/// <summary>Since the options are not to be cached and we need some temporary storage for converting
		/// an option to an instrument we have this option cache.</summary>
		private readonly ISynchronousOptionCache _optionCache;

		/// <summary>
		/// Set through InstrumentFilesReady and reset by InvalidateCachedData; it is one of the
		/// prerequisites InitiateRefreshCachedData checks before it starts a build.
		/// </summary>
		private bool _instrumentFilesReady;
		/// <summary>
		/// True when the last installed build result was null or marked incomplete; the public
		/// getters then answer as if there were no cache, even though _cache may still hold the
		/// incomplete data.
		/// </summary>
		private bool _instrumentCacheBuildingFailed;
		/// <summary>
		/// Handle of the build in flight, or null when none runs; InitiateRefreshCachedData refuses
		/// to start a second build while it is set, and the completion callback takes and clears it
		/// on the synchronizing thread.
		/// </summary>
		private IAsyncResult _newCacheDataAsyncResult = null;
		/// <summary>
		/// Source of net positions; RequestNetPositions uses it after each cache install, and its
		/// updates refill the positions instrument groups.
		/// </summary>
		private IPositionsAndOrdersCache _positionsAndOrdersCache;
		/// <summary>
		/// Can be null when the connection offers no client information service; then net positions
		/// are requested by the connection's client id and no client list is required before
		/// building.
		/// </summary>
		private IClientInformation _clientInformation;

		/// <summary>
		/// Shared by all instances and passed to the builder; option instruments built in
		/// ToInstrumentData also take their dynamic tick size schemes from it.
		/// </summary>
		private static DynamicTickSizeSchemeManager s_tickSchemeManager;
		/// <summary>
		/// Number of live instances, changed with Interlocked so concurrent construction and
		/// disposal keep it consistent; when it drops to zero in Dispose the manager is released.
		/// </summary>
		private static int s_tickSchemeManagerUsers;

		#region Constructors

		//========================================================================
		delegate InstrumentCacheData RefreshCacheDelegate(InstrumentBuilder.InstrumentCacheInputData icid);

		//====================================================================
		public InstrumentCache(IConnectionInternal connection) : this(connection, ((IServiceProviderExt)connection).GetService<IOptionCache>())
		{
		}

		//====================================================================
		internal InstrumentCache(IConnectionInternal connection, IOptionCache optionCache)
			: base(connection)
		{

			// Because base(connection) runs before the constructor body, this check only guards
			// the code below it, not the base constructor.
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			// Create static objects.
			s_tickSchemeManager = new DynamicTickSizeSchemeManager();
			Interlocked.Increment(ref s_tickSchemeManagerUsers);
			
			// Subscribe to build new instruments when the connection has been made and we have an instrument list.
			this.Connection.InstrumentBitmapUpdated += Connection_InstrumentBitmapUpdated;
			this.Connection.ModuleListUpdated += Connection_ModuleListUpdated;
			this.Connection.ForexDmaInstrumentListUpdated += Connection_ForexDmaInstrumentListUpdated;

			// Client information is optional; when present, accounts and clients are refreshed at
			// once so the client list that InitiateRefreshCachedData waits for starts loading, and
			// ClientInformation_ClientsUpdated retries a build when it arrives.
			this._clientInformation = ((IServiceProviderExt)this.Connection).GetService<IClientInformation>();
			if (this._clientInformation != null)
			{
				this._clientInformation.RefreshAccounts(null);
				this._clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
			}
			// Provides the net positions that fill PositionsInstrumentGroups after each cache
			// install.
			this._positionsAndOrdersCache = ((IServiceProviderExt)this.Connection).GetService<IPositionsAndOrdersCache>();

			// Every option lookup in this class, in GetOptionInstrument and GetRolledOption, goes
			// through this TimeOutOptionCache wrapper around the given option cache.
			this._optionCache = new TimeOutOptionCache(optionCache);
		}

		//====================================================================
		/// <summary>
		/// Constructor to create from given cache.
		/// </summary>
		internal InstrumentCache(IConnectionInternal connection, IOptionCache optionCache, InstrumentCacheData cache)
			: this(connection, optionCache)
		{
			// Installs the given data at once instead of waiting for a background build, so the
			// failure flag is set, net positions are requested and InstrumentCacheUpdated is
			// raised during construction; handlers attached after construction do not see that
			// first event.
			InsertInstrumentCache(cache);
		}

		#endregion Constructors

		#region Connection Members

		//====================================================================
		/// <summary>
		/// Disposer
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// With the handlers cleared, a build that completes later cannot notify former
				// subscribers; the completion callback also returns early once IsDisposed is set.
				InstrumentCacheUpdated = null;
				_cache = null;

				if (this.Connection != null)
				{
					// Unhooks the same three connection handlers added in the constructor, so
					// connection events no longer start builds for this instance.
					this.Connection.InstrumentBitmapUpdated -= Connection_InstrumentBitmapUpdated;
					this.Connection.ModuleListUpdated -= Connection_ModuleListUpdated;
					this.Connection.ForexDmaInstrumentListUpdated -= Connection_ForexDmaInstrumentListUpdated;
				}
				if (this._clientInformation != null)
				{
					// Releases the subscriptions registered with this instance as owner before the
					// reference is dropped.
					this._clientInformation.UnsubscribeAll(this);
					this._clientInformation = null;
				}
				if (this._positionsAndOrdersCache != null)
				{
					this._positionsAndOrdersCache.UnsubscribeAll(this);
					this._positionsAndOrdersCache = null;
				}
				// The tick scheme manager is static and shared. It is cleared when the last
				// instance is disposed, and each constructor replaces it.
				if (Interlocked.Decrement(ref s_tickSchemeManagerUsers) == 0)
				{
					s_tickSchemeManager = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns false for every message type: this object reacts to connection and cache events,
		/// not to routed messages.
		/// </summary>
		public override bool IsMessageTypeSupported(MessageTypes type)
		{
			return false;
		}
		#endregion Connection Members

		#region Connection Treatment Members

		//====================================================================
		public override bool TreatMessage(MitsMessage message)
		{
			// Consumes no message, for the same reason.
			return false;
		}

		#endregion Connection Treatment Members
		#region Properties

		//====================================================================
		#region InstrumentCacheUpdated

		public event EventHandler InstrumentCacheUpdated;

		#endregion InstrumentCacheUpdated

		//--------------------------------------------------------------------
		#region Instruments

		//====================================================================
		public InstrumentDataList Instruments
		{
			get
			{
				// CheckState runs before the readiness test; until a complete cache is installed
				// the getter returns null, so callers must read null as not loaded rather than as
				// an empty list.
				CheckState();
				// Check if cache is ready.
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return this._cache.Instruments;
			}
		}

		#endregion Instruments
		//--------------------------------------------------------------------
		#region Property InstrumentsLegalTradeTypes

		//====================================================================
		public InstrumentTypes InstrumentsLegalTradeTypes
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					// Zero stands for no legal trade types while the cache is missing or its build
					// failed.
					return 0;
				}
				return _cache.InstrumentsLegalTradeTypes;
			}
		}


		#endregion Property InstrumentsLegalTradeTypes
		//--------------------------------------------------------------------
		#region Exchanges List

		//====================================================================
		public ExchangeDataList Exchanges
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return _cache.Exchanges;
			}
		}

		#endregion Exchanges List
		//--------------------------------------------------------------------
		#region Sectors List

		//====================================================================
		public SectorDataList Sectors
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return _cache.Sectors;
			}
		}

		#endregion Sectors List
		//--------------------------------------------------------------------
		#region InstrumentGroups (Indicies)

		//====================================================================
		public InstrumentGroupList InstrumentGroups
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return _cache.InstrumentGroups;
			}
		}
		//--------------------------------------------------------------------
		public InstrumentGroupList PositionsInstrumentGroups
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				// These are the groups that PositionsAndOrdersCache_NetPositionsCacheUpdated
				// refills through PositionsUpdate; the list itself belongs to the installed
				// catalogue.
				return _cache.PositionsInstrumentGroups;
			}
		}
		#endregion InstrumentGroups (Indicies)

		//--------------------------------------------------------------------
		#region LegalOptionStrategyTypes

		//====================================================================
		public ForexOptionStrategyTypes LegalOptionStrategyTypes
		{
			get
			{
				var types = ForexOptionStrategyTypes.None;
				// Check if cache is ready.
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return types;
				}
				// Scans every cached instrument and ORs in a whole strategy family as soon as one
				// instrument qualifies, so the result is None, one of the two families, or both.
				foreach (var i in _cache.Instruments)
				{
					// The backspread family needs an instrument tradable both as WarrantsOnStocks
					// and as FsbWarrant and carrying at least one backspread flag; one such flag
					// is enough to enable all of AllCompoundBackspread.
					if (i.IsTradableAs(InstrumentTypes.WarrantsOnStocks) && i.IsTradableAs(InstrumentTypes.FsbWarrant) && (i.ForexOptionStrategyTypes & ForexOptionStrategyTypes.AllCompoundBackspread) > 0)
					{
						types |= ForexOptionStrategyTypes.AllCompoundBackspread;
					}
					// Likewise, any single multileg flag on an instrument tradable as
					// FxVanillaOption enables all of AllMultileg.
					if (i.IsTradableAs(InstrumentTypes.FxVanillaOption) && (i.ForexOptionStrategyTypes & (ForexOptionStrategyTypes.AllMultileg)) > 0)
					{
						types |= ForexOptionStrategyTypes.AllMultileg;
					}
				}
				return types;
			}
		}
		#endregion LegalOptionStrategyTypes

		//========================================================================
		#region TradeRegions

		//====================================================================
		public TradeRegionList TradeRegions
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return this._cache.TradeRegions;
			}
		}

		#endregion TradeRegions

		//--------------------------------------------------------------------
		#region InstrumentGroupCollections

		//====================================================================
		public InstrumentGroupCollectionList InstrumentGroupCollections
		{
			get
			{
				CheckState();
				// Check if cache is ready
				if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
				{
					return null;
				}
				return this._cache.InstrumentGroupCollections;
			}
		}

		#endregion InstrumentGroupCollections
		//--------------------------------------------------------------------
		#region IsInstrumentDataReady

		//====================================================================
		public bool IsInstrumentDataReady
		{
			get
			{
				// Ready only means a cache object is present; it can be present yet incomplete,
				// which HasInstrumentCacheBuildingFailed reports, so the getters test both.
				return !this.IsDisposed && _cache != null;
			}
		}

		#endregion IsInstrumentDataReady

		//--------------------------------------------------------------------
		#region HasInstrumentCacheBuildingFailed

		//====================================================================
		public bool HasInstrumentCacheBuildingFailed
		{
			get
			{
				return !this.IsDisposed && _instrumentCacheBuildingFailed;
			}
		}

		#endregion HasInstrumentCacheBuildingFailed

		//--------------------------------------------------------------------
		#region InstrumentFilesReady

		//====================================================================
		public bool InstrumentFilesReady
		{
			get
			{
				return this._instrumentFilesReady;
			}
			set
			{
				// Only a change triggers InitiateRefreshCachedData; setting false also calls it,
				// but the build then stops at its InstrumentFilesReady prerequisite.
				if (value != this._instrumentFilesReady)
				{
					this._instrumentFilesReady = value;
					InitiateRefreshCachedData();
				}
			}
		}

		#endregion InstrumentFilesReady

		#endregion Properties

		#region Methods

		//--------------------------------------------------------------------
		#region GetInstruments

		//====================================================================
		public InstrumentData GetInstrument(InstrumentPersistData persistData, TradeRegion tradeRegion, InstrumentTypes typeFilter, InstrumentOptions options)
		{
			if (persistData == null)
			{
				throw new ArgumentNullException("persistData");
			}

			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				// Returns the shared NoInstrument sentinel rather than null when the cache is not
				// usable.
				return NoInstrument;
			}			

			// Delegates to the list form with a one-item list; a group entry can expand to several
			// instruments there, and only the first of them is returned.
			var instrumentList = GetInstruments(new List<InstrumentPersistData>() { persistData }, tradeRegion, typeFilter, options);			
			if (instrumentList.Count > 0)
			{
				return instrumentList[0];
			}				
			else
			{
				return NoInstrument;
			}
		}


		//====================================================================
		public InstrumentDataList GetInstruments(IEnumerable<InstrumentPersistData> persistDataList, TradeRegion tradeRegion, InstrumentTypes typeFilter, InstrumentOptions options)
		{
			if (persistDataList == null)
			{
				throw new ArgumentNullException("persistDataList", "persistDataList is a null reference");
			}

			CheckState();
			// The result grows in input order; a group entry can add zero, one or many instruments
			// and a plain entry zero or one, so its indexes do not line up with persistDataList.
			var result = new InstrumentDataList();

			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				// When the cache is unusable the result holds exactly one NoInstrument, however
				// many entries were asked for.
				result.Add(NoInstrument);
				return result;
			}

			// The three option flags are decoded once: only tradable instruments, allow the type
			// to be remapped when it is not a tradable type, and accept continuous instruments as
			// a tradable alternative when they are not tradable.
			bool instrumentsOnlyTradable = (options & InstrumentOptions.FilterOnlyTradableInstruments) == InstrumentOptions.FilterOnlyTradableInstruments;
			bool isPersisMappingAllowed = (options & InstrumentOptions.AllowAlternativeInstrumentOnMiss) == InstrumentOptions.AllowAlternativeInstrumentOnMiss;
			bool allowTradeableInInactiveMarket = ((options & InstrumentOptions.AllowTradableInstAlternativeWhenNotTradable) == InstrumentOptions.AllowTradableInstAlternativeWhenNotTradable);


			foreach (InstrumentPersistData instrPersistData in persistDataList)
			{
				// Each entry is read through IInstrumentPersistDataAccess; group entries are
				// resolved against the instrument groups, plain entries by uic, option root and
				// the types stored in the persist id.
				var instrumentPersistDataAccess = instrPersistData as IInstrumentPersistDataAccess;
				if (instrumentPersistDataAccess.HasGroupOrGroupCollection)
				{
					// For a group collection the trade region picks the group, and the
					// collection's fallback group is used when none matches the region.
					var instrumentGroup = GetInstrumentGroup(instrPersistData, tradeRegion);
					if (instrumentGroup != null && instrumentGroup.InstrumentList.Count > 0)
					{
						var persistId1 = instrumentPersistDataAccess.GroupPersistId1;
						var persistId2 = instrumentPersistDataAccess.GroupPersistId2;

						// The tradable and smart mode filters are packed into the two stored group
						// ids and decide which members count when walking the group.
						var useTradable = PersistHelper.GetGroupFilterIsTradable(persistId1, persistId2);
						var useSmartMode = PersistHelper.GetGroupFilterIsSmartMode(persistId1, persistId2);

						// With a valid stored index the entry stands for one member of the group,
						// identified by its position among the members that pass the stored type
						// filter and tradability rules.
						if (PersistHelper.HasValidIndexInGroup(persistId1, persistId2))
						{
							// Get the index.
							int groupIndex = instrumentPersistDataAccess.FilterIndex;
							InstrumentTypes groupTypeFilter = instrumentPersistDataAccess.FilterType;

							// The loop counts groupIndex down over qualifying members and stops on
							// the one reached at zero. With FilterIndex 2 and qualifying members
							// at positions 0, 3 and 5, the count goes 2 to 1 at position 0, 1 to 0
							// at position 3, and position 5 is taken, so indexToUse is 5; with too
							// few qualifying members groupIndex stays above zero and indexToUse
							// stays -1.
							int indexToUse = -1;
							for (int i = 0; i < instrumentGroup.InstrumentList.Count; i++)
							{
								InstrumentData currentInstrument = instrumentGroup.InstrumentList[i];

								if (groupTypeFilter == InstrumentTypes.None || groupTypeFilter == InstrumentTypes.EnableAll || AndFilterAndInstrumentType(groupTypeFilter, currentInstrument.InstrumentTypes) != InstrumentTypes.None)
								{
									InstrumentTypes typeToUse;

									// A concrete single type from the stored filter is used for
									// the tradability test; a missing, all-enabling or combined
									// filter, or a non-tradable type when remapping is allowed,
									// falls back to the member's own primary Type.
									if (groupTypeFilter == InstrumentTypes.None || groupTypeFilter == InstrumentTypes.EnableAll || Instrument.IsCombinedInstrumentTypes(groupTypeFilter) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(groupTypeFilter)))
									{
										typeToUse = currentInstrument.Type;
									}
									else
									{
										typeToUse = groupTypeFilter;
									}

									// A member counts when no tradable filter is stored, when it
									// is tradable as that type, or in smart mode when it is a
									// continuous future or a continuous instrument with a tradable
									// series.
									if (!useTradable || currentInstrument.IsTradableAs(typeToUse) || (useSmartMode && (currentInstrument.InstrumentCategory == InstrumentCategory.ContinuousFuture || currentInstrument.IsContinuousInstrumentWithTradableSeries)))
									{
										if (groupIndex == 0)
										{
											indexToUse = i;
											break;
										}
										else
										{
											groupIndex--;
										}
									}
								}
							}
							if (groupIndex <= 0)
							{
								if (indexToUse >= 0)
								{
									// Without GetRelatedInstrumentIfNoActiveMarket the chosen
									// member is returned wrapped in new group persist data; with
									// it, the member is resolved to a plain uic-based instrument
									// instead.
									if ((options & InstrumentOptions.GetRelatedInstrumentIfNoActiveMarket) != InstrumentOptions.GetRelatedInstrumentIfNoActiveMarket)
									{
										// The index is recomputed against the caller's typeFilter:
										// starting at -1, it is raised once for each member up to
										// indexToUse that passes, so it ends as the chosen
										// member's position among accepted members. If positions
										// 0, 3 and 5 pass, it ends at 2.
										groupIndex = -1;
										InstrumentData relatedInstrument = null;
										InstrumentTypes instrumentType = InstrumentTypes.None;
										// The loop's last pass handles the chosen member itself,
										// so relatedInstrument and instrumentType left after it
										// describe that member; instrumentType is None when that
										// member was rejected, and then nothing is added.
										for (int i = 0; i <= indexToUse; i++)
										{
											relatedInstrument = instrumentGroup.InstrumentList[i];
											instrumentType = InstrumentTypes.None;

											if (!useTradable || relatedInstrument.IsTradableAs(instrumentPersistDataAccess.FilterType))
											{
												// Type resolution cascade, used in the other
												// branches too: intersect the caller's filter with
												// all types the member has; if that is combined or,
												// with remapping allowed, not tradable, intersect
												// the caller's filter with the stored filter; if
												// still unusable, intersect with the member's
												// primary Type; last, let GetPreferredInstrumentType
												// pick one from the first intersection.
												if (typeFilter != InstrumentTypes.None && typeFilter != InstrumentTypes.EnableAll)
												{
													instrumentType = AndFilterAndInstrumentType(typeFilter, relatedInstrument.InstrumentTypes);
													if (instrumentType == InstrumentTypes.None)
													{
														continue;
													}
													if (Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
													{
														instrumentType = typeFilter & instrumentPersistDataAccess.FilterType;
													}
												}
												else
												{
													instrumentType = typeFilter & instrumentPersistDataAccess.FilterType;
												}

												if (instrumentType == InstrumentTypes.None || Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
												{
													instrumentType = AndFilterAndInstrumentType(typeFilter, relatedInstrument.Type);
													if (instrumentType == InstrumentTypes.None || Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
													{
														instrumentType = InstrumentData.GetPreferredInstrumentType(AndFilterAndInstrumentType(typeFilter, relatedInstrument.InstrumentTypes));
													}
												}

												// A member not tradable as the resolved type is
												// rejected when only tradable instruments are
												// wanted, unless the tradable-alternative flag, the
												// stored tradable filter and a continuous category
												// all allow it.
												if (instrumentsOnlyTradable && !relatedInstrument.IsTradableAs(instrumentType))
												{
													if (!((allowTradeableInInactiveMarket) && (useTradable) && (relatedInstrument.InstrumentCategory == InstrumentCategory.ContinuousFuture || relatedInstrument.IsContinuousInstrumentWithTradableSeries)))
													{
														instrumentType = InstrumentTypes.None;
														continue;
													}
												}

												// Add to result.
												groupIndex++;
											}
										}
										// Only an accepted chosen member is emitted. Its new group
										// id keeps the upper 32 bits of the stored id and puts the
										// recomputed index in the lower 32 bits, so with
										// groupIndex 2 the low word becomes 2.
										if (instrumentType != InstrumentTypes.None)
										{
											// Update group id.
											long persistId = ((persistId1 & unchecked((long)0xFFFFFFFF00000000)) | (UInt32)groupIndex);

											// Update filter
											InstrumentGroupAttributes useGroupTypeFilter = PersistHelper.GetGroupAttributes(persistId1, persistId2);
											// The stored attributes are rewritten so the new
											// persist data records the tradable and smart mode
											// settings used for this lookup: the stored ones,
											// widened by the caller's options.
											if (instrumentsOnlyTradable || useTradable)
											{
												useGroupTypeFilter |= InstrumentGroupAttributes.SetFilterIsTradable;
											}
											else
											{
												useGroupTypeFilter &= (~InstrumentGroupAttributes.SetFilterIsTradable);
											}

											if (allowTradeableInInactiveMarket || useSmartMode)
											{
												useGroupTypeFilter |= InstrumentGroupAttributes.SetFilterIsSmartMode;
											}
											else
											{
												useGroupTypeFilter &= (~InstrumentGroupAttributes.SetFilterIsSmartMode);
											}

											// The filter word carries the attributes in its upper
											// 32 bits and the caller's typeFilter in its lower 32
											// bits.
											long filter = (((Int64)useGroupTypeFilter) << 32) | ((UInt32)typeFilter);

											// Add to result.
											var groupInstrumentPersistData = InstrumentPersistData.CreateFromGroupPersistIds(persistId, filter);
											// When the resolved type does not cover the member's
											// whole primary Type, the copy is narrowed to that
											// type; otherwise it keeps its own type.
											if ((instrumentType & relatedInstrument.Type) != relatedInstrument.Type)
											{
												// It has been fitlered, i.e. use Filter version of constructor.
												relatedInstrument = new InstrumentData(relatedInstrument, groupInstrumentPersistData, instrumentType);
											}
											else
											{
												// Not filitered, i.e. use non Filter version of constructor.
												relatedInstrument = new InstrumentData(relatedInstrument, groupInstrumentPersistData);
											}
											result.Add(relatedInstrument);
										}
									}
									else
									{
										// Use the related instrument recursively, expensive, but should be rare.
										InstrumentData relatedInstrument = instrumentGroup.InstrumentList[indexToUse];
										InstrumentTypes instrumentType;
										if (typeFilter != InstrumentTypes.None && typeFilter != InstrumentTypes.EnableAll)
										{
											instrumentType = AndFilterAndInstrumentType(typeFilter, relatedInstrument.InstrumentTypes);
											if (instrumentType == InstrumentTypes.None)
											{
												// If the chosen member has none of the filtered
												// types and tradable alternatives are allowed, a
												// related base, derived or sibling instrument takes
												// its place; without one the entry is skipped.
												var relatedInstrument2 = allowTradeableInInactiveMarket ? GetRelatedInstrument(relatedInstrument, typeFilter, options) : null;
												if (relatedInstrument2 == null)
												{
													continue;
												}
												relatedInstrument = relatedInstrument2;
											}

											if (Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
											{
												instrumentType = typeFilter & instrumentPersistDataAccess.FilterType;
											}
										}
										else
										{
											instrumentType = typeFilter & instrumentPersistDataAccess.FilterType;
										}

										if (instrumentType == InstrumentTypes.None || Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
										{
											instrumentType = AndFilterAndInstrumentType(typeFilter, relatedInstrument.Type);
											if (instrumentType == InstrumentTypes.None || Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
											{
												instrumentType = InstrumentData.GetPreferredInstrumentType(AndFilterAndInstrumentType(typeFilter, relatedInstrument.InstrumentTypes));
											}
										}

										// Only a usable single type is looked up by uic and option
										// root; the result is a plain instrument, not bound to the
										// group.
										if ((instrumentType != InstrumentTypes.None) && (!Instrument.IsCombinedInstrumentTypes(instrumentType)) && (!isPersisMappingAllowed || Instrument.IsTradableInstrumentType(instrumentType)))
										{
											relatedInstrument = GetInstrumentOrOptionRoot(relatedInstrument.OptionRootId, relatedInstrument.Uic, instrumentType);
											result.Add(relatedInstrument);
										}
									}
								}
							}
						}
						else
						{
							// Must iterate the instrument group since this is a user defined instrument group.
							int groupIndex = 0;
							// For a group without a stored index every qualifying member is
							// returned; groupIndex counts only members added, so each one gets its
							// position within this result as its stored index.
							for (int i = 0; i < instrumentGroup.InstrumentList.Count; i++)
							{
								InstrumentData currentInstrument = instrumentGroup.InstrumentList[i];

								// Skips members that fail the stored tradable filter, with the
								// same smart mode exception for continuous instruments.
								if (!(!useTradable || currentInstrument.IsTradable || ((useTradable && useSmartMode) && (currentInstrument.InstrumentCategory == InstrumentCategory.ContinuousFuture || currentInstrument.IsContinuousInstrumentWithTradableSeries))))
								{
									continue;
								}

								InstrumentTypes typeToUse;
								if (typeFilter != InstrumentTypes.None && typeFilter != InstrumentTypes.EnableAll)
								{
									typeToUse = AndFilterAndInstrumentType(typeFilter, currentInstrument.InstrumentTypes);
									if (typeToUse == InstrumentTypes.None)
									{
										// A member lacking every filtered type may be swapped for
										// a related instrument when
										// GetRelatedInstrumentIfNoActiveMarket is set; the
										// intersection is then recomputed for the replacement, and
										// the member is dropped if it still has none.
										if ((options & InstrumentOptions.GetRelatedInstrumentIfNoActiveMarket) != InstrumentOptions.None)
										{
											InstrumentData relatedInstrument = GetRelatedInstrument(currentInstrument, typeFilter, options);
											if (relatedInstrument != null)
											{
												currentInstrument = relatedInstrument;
											}
										}
									}

									typeToUse = AndFilterAndInstrumentType(typeFilter, currentInstrument.InstrumentTypes);
									if (typeToUse == InstrumentTypes.None)
									{
										continue;
									}

									// Here a combined type, or a non-tradable type when either
									// remapping or only-tradable filtering is on, falls back to
									// the member's primary Type.
									if (Instrument.IsCombinedInstrumentTypes(typeToUse) || (isPersisMappingAllowed | instrumentsOnlyTradable) && !Instrument.IsTradableInstrumentType(typeToUse))
									{
										typeToUse = currentInstrument.Type;
									}
								}
								else
								{
									typeToUse = currentInstrument.Type;
								}

								if (instrumentsOnlyTradable && !currentInstrument.IsTradableAs(typeToUse) && (!((allowTradeableInInactiveMarket) && (useTradable && useSmartMode) && (currentInstrument.InstrumentCategory == InstrumentCategory.ContinuousFuture || currentInstrument.IsContinuousInstrumentWithTradableSeries))))
								{
									continue;
								}

								// Without the related-instrument option each member is wrapped in
								// group persist data as in the indexed branch; with it the member
								// is resolved by uic, and duplicates already in the result are
								// skipped without advancing groupIndex.
								if ((options & InstrumentOptions.GetRelatedInstrumentIfNoActiveMarket) == InstrumentOptions.None)
								{
									// Update group id.
									long persistId = ((persistId1 & unchecked((long)0xFFFFFFFF00000000)) | (UInt32)groupIndex);

									// Update filter
									InstrumentGroupAttributes useGroupTypeFilter = PersistHelper.GetGroupAttributes(persistId1, persistId2);
									if (instrumentsOnlyTradable || useTradable)
									{
										useGroupTypeFilter |= InstrumentGroupAttributes.SetFilterIsTradable;
									}
									else
									{
										useGroupTypeFilter &= (~InstrumentGroupAttributes.SetFilterIsTradable);
									}

									if (allowTradeableInInactiveMarket || useSmartMode)
									{
										useGroupTypeFilter |= InstrumentGroupAttributes.SetFilterIsSmartMode;
									}
									else
									{
										useGroupTypeFilter &= (~InstrumentGroupAttributes.SetFilterIsSmartMode);
									}

									long filter = (((Int64)useGroupTypeFilter) << 32) | ((UInt32)typeFilter);

									var groupInstrumentPersistData = InstrumentPersistData.CreateFromGroupPersistIds(persistId, filter);
									if ((typeToUse & currentInstrument.Type) != currentInstrument.Type)
									{
										// It has been fitlered, i.e. use Filter version of constructor.
										currentInstrument = new InstrumentData(currentInstrument, groupInstrumentPersistData, typeToUse);
									}
									else
									{
										// Not filitered, i.e. use non Filter version of constructor.
										currentInstrument = new InstrumentData(currentInstrument, groupInstrumentPersistData);
									}

								}
								else
								{
									currentInstrument = GetInstrumentOrOptionRoot(currentInstrument.OptionRootId, currentInstrument.Uic, typeToUse);
									if (result.Contains(currentInstrument))
									{
										continue;
									}
								}

								result.Add(currentInstrument);
								groupIndex++;
							}
						}
					}
				}
				else
				{
					// A plain entry: uic and types come from the persist id, the option root from
					// its own field.
					int uic = InstrumentPersistData.GetUic(instrumentPersistDataAccess.PersistId);
					int optionRootId = instrumentPersistDataAccess.OptionRootId;
					var instrumentType = InstrumentPersistData.GetInstrumentTypes(instrumentPersistDataAccess.PersistId);

					InstrumentData instrument = GetInstrumentOrOptionRoot(optionRootId, uic, instrumentType);
					// On a miss, unless the caller turned smart lookup off, a replacement is
					// sought in order: a series of the stored continuous instrument, a contract
					// future sharing the symbol stem, or a middle-strike put of the first expiry
					// of the option root. Each of these can yield null or NoInstrument.
					if (instrument == null || instrument.IsValid == false)
					{
						bool doNotUseSmartModeForInstrumentLookup =  ((options & InstrumentOptions.DoNotUseSmartModeForInstrumentLookup) == InstrumentOptions.DoNotUseSmartModeForInstrumentLookup);
						if (doNotUseSmartModeForInstrumentLookup == false)
						{
							if (instrumentPersistDataAccess.ContinuousUic > 0)
							{
								instrument = GetRolledInstrument(instrumentPersistDataAccess.ContinuousUic, instrumentType);
							}
							else if (!string.IsNullOrEmpty(instrumentPersistDataAccess.Symbol))
							{
								instrument = GetRolledContractFuture(instrumentPersistDataAccess.Symbol, instrumentType);
							}
							else if ((optionRootId >= 0) && (InstrumentPersistData.GetUic(instrumentPersistDataAccess.PersistId) > 0))
							{
								// Rollover option (from option root).
								instrument = GetRolledOption(optionRootId, instrumentType);
							}
						}
					}
					if (instrument != null)
					{
						// With a real filter, an instrument of none of the filtered types may be
						// replaced by a related one when tradable alternatives are allowed.
						if ((typeFilter != InstrumentTypes.None) && (typeFilter != InstrumentTypes.EnableAll))
						{
							if (((typeFilter & instrument.InstrumentTypes) == InstrumentTypes.None) || (AndFilterAndInstrumentType(typeFilter, instrument.Type) == InstrumentTypes.None))
							{
								var relatedInstrument = allowTradeableInInactiveMarket ? GetRelatedInstrument(instrument, typeFilter, options) : null;
								if (relatedInstrument != null)
								{
									instrument = relatedInstrument;
								}
							}

							if (instrument == null)
							{
								continue;
							}
						}

						var typeToUse = typeFilter;

						if ((typeToUse != InstrumentTypes.None) && ((typeToUse != InstrumentTypes.EnableAll)))
						{
							// The type is resolved against the filter as in the group branches but
							// without the stored-filter step; an unusable result skips the entry.
							instrumentType = AndFilterAndInstrumentType(typeToUse, instrument.InstrumentTypes);
							if (instrumentType == InstrumentTypes.None)
							{
								continue;
							}
							if (Instrument.IsCombinedInstrumentTypes(instrumentType) || (isPersisMappingAllowed && !Instrument.IsTradableInstrumentType(instrumentType)))
							{
								instrumentType = AndFilterAndInstrumentType(typeToUse, instrument.Type);
							}

							if ((instrumentType == InstrumentTypes.None) || Instrument.IsCombinedInstrumentTypes(instrumentType))
							{
								instrumentType = InstrumentData.GetPreferredInstrumentType(AndFilterAndInstrumentType(typeToUse, instrument.InstrumentTypes));
							}

							if (instrumentType == InstrumentTypes.None)
							{
								continue;
							}

							// When the resolved type differs from the instrument's own type, it is
							// fetched again by uic and option root with that type, except a Fund
							// whose resolved type is exactly the forward and option mask, which
							// keeps the Fund instrument.
							if ((instrumentType != instrument.Type) && ((instrument.Type != InstrumentTypes.Fund) || ((int)instrumentType != (int)(InstrumentTypes.FxForward | InstrumentTypes.FxVanillaOption | InstrumentTypes.KnockInOption | InstrumentTypes.KnockOutOption | InstrumentTypes.CompoundAmericanStyleOption | InstrumentTypes.FsbWarrant | InstrumentTypes.WarrantsOnStocks))))
							{
								instrument = GetInstrumentOrOptionRoot(optionRootId, uic, instrumentType);
							}
						}

						// The last check applies the only-tradable and tradable-alternative rules
						// through FilterInstrument, with every type allowed.
						if (instrument.IsValid && FilterInstrument(instrument, options))
						{
							result.Add(instrument);
						}
					}
				}
			}
			return result;
		}

		//====================================================================
		InstrumentTypes AndFilterAndInstrumentType(InstrumentTypes typeFilter, Dalneza.Mits2.Communication.InstrumentTypes type)
		{
			// Plain bitwise intersection, with two exceptions when the result is exactly FxJumbo:
			// an FxJumbo instrument against a filter holding all SpotFxJumbo bits but no Share
			// bits, and a SpotFxJumbo instrument against a filter whose SpotFxJumbo part is only
			// FxJumbo; both give None.
			var instrumentType = typeFilter & type;

			if (instrumentType == InstrumentTypes.FxJumbo)
			{
				if ((type == InstrumentTypes.FxJumbo) && ((typeFilter & (InstrumentTypes.SpotFxJumbo | InstrumentTypes.Share)) == InstrumentTypes.SpotFxJumbo))
				{
					return InstrumentTypes.None;
				}

				if ((type == InstrumentTypes.SpotFxJumbo) && ((typeFilter & InstrumentTypes.SpotFxJumbo) == InstrumentTypes.FxJumbo))
				{
					return InstrumentTypes.None;
				}
			}
			return instrumentType;
		}
		#endregion GetInstruments

		//--------------------------------------------------------------------
		#region GetInstrument (user friendly symbol and type)

		//====================================================================
		public InstrumentData GetInstrument(string symbol, InstrumentTypes type)
		{
			if (symbol == null)
			{
				throw new ArgumentNullException("symbol");
			}

			// The requested type is narrowed to what partner and client may see; with nothing
			// visible, NoInstrument is returned without touching the cache.
			type &= ClientVisibleInstruments;
			if (type == InstrumentTypes.None)
			{
				return NoInstrument;
			}

			var instrument = GetInstrumentOrOptionRoot(symbol, type);

			if ((instrument == null) || (instrument.IsValid == false))
			{
				// Only for option types: the root is found from the option symbol, the option is
				// fetched from the option cache by root id and symbol, and on success it is added
				// to the symbol map and, if that uic has no valid entry yet, to the uic map, so
				// the next lookup hits directly.
				if ((type & (InstrumentTypes.Option | InstrumentTypes.OptionOneStep | InstrumentTypes.CatOptionOneStep)) != 0)
				{
					// In very rare cases this is a option instrument that is a valid OptionInstrument but couldnt be found in the
					// first place. In that case we check for the optionroot and go from here.
					InstrumentData optionRoot = GetOptionRootFromOption(symbol, type);
					if (optionRoot.IsValid == false)
					{
						return NoInstrument;
					}
					instrument = GetOptionInstrument(optionRoot.OptionRootId, symbol, optionRoot.Type);
					if ((instrument != null) && (instrument.IsValid == true))
					{
						// Add to symbol map
						CacheSymbolMapHandler.AddToSymbolMap(instrument, _cache);

						// Add to Uic map if no valid instrument is found in the map:
						InstrumentData existingInstrument = CacheUicMapHandler.LookUpInUicMap(instrument.Uic, instrument.OptionRootId, instrument.Type, _cache, ClientVisibleInstruments);
						if (existingInstrument == null || existingInstrument.IsValid == false)
						{
							CacheUicMapHandler.AddToUicMap(instrument, _cache);
						}
					}
				}
			}

			// Can be null when the symbol map returns null and the type has no option bits.
			return instrument;
		}
		#endregion GetInstrument - user friendly symbol and type

		//--------------------------------------------------------------------
		#region GetInstrument (uic and type)

		//====================================================================
		public InstrumentData GetInstrument(int uic, InstrumentTypes type)
		{
			// Passing -1 as option root id makes this a plain uic lookup; it can still build an
			// option when type includes an option type.
			return (GetInstrumentOrOptionRoot(-1, uic, type));
		}

		#endregion GetInstrument

		//--------------------------------------------------------------------
		#region GetInstrumentFromIsin

		//====================================================================
		public InstrumentData GetInstrumentFromIsin(string isin, InstrumentTypes type)
		{
			if (isin == null)
			{
				throw new ArgumentNullException("isin");
			}

			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return NoInstrument;
			}
			// ISIN lookups go straight to the ISIN map; options built on demand in this class are
			// added only to the uic and symbol maps.
			return CacheIsinMapHandler.LookUpInIsinMap(isin, type, _cache, ClientVisibleInstruments);
		}

		#endregion GetInstrumentFromIsin


		//--------------------------------------------------------------------
		#region GetOptionRoot

		//====================================================================
		public InstrumentData GetOptionRoot(int optionRootId, InstrumentTypes type)
		{
			// With uic -1 the option-building fallback in GetInstrumentOrOptionRoot is skipped, so
			// only roots already in the uic map are found.
			return (GetInstrumentOrOptionRoot(optionRootId, -1, type));
		}

		#endregion GetOptionRoot

		//--------------------------------------------------------------------
		#region GetInstrumentOrOptionRoot

		//====================================================================
		public InstrumentData GetInstrumentOrOptionRoot(int optionRootId, int uic, InstrumentTypes type)
		{
			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return NoInstrument;
			}
			// The uic map is searched by uic, option root id and type, limited to client-visible
			// types.
			InstrumentData instrument = CacheUicMapHandler.LookUpInUicMap(uic, optionRootId, type, _cache, ClientVisibleInstruments);

			// A miss is filled from the option cache only for a real uic with either a known
			// option root or an option type; the built option goes into the uic map and, if no
			// valid instrument has that symbol and type, into the symbol map.
			if ((instrument == null) || (instrument.IsValid == false))
			{
				// Build instrument from option cache and add to uic map
				if ((uic >= 0) && ((optionRootId >= 0) || ((type & (InstrumentTypes.Option | InstrumentTypes.OptionOneStep | InstrumentTypes.CatOptionOneStep)) != 0)))
				{
					instrument = GetOptionInstrument(optionRootId, uic, type);
					if ((instrument != null) && (instrument.IsValid == true))
					{
						// Add to Uic Map.
						CacheUicMapHandler.AddToUicMap(instrument, _cache);
						// Add to symbol if no valid instrument is found in the map:
						InstrumentData existingInstrument = CacheSymbolMapHandler.LookUpInSymbolMap(instrument.Symbol, instrument.Type, _cache, ClientVisibleInstruments);
						if (existingInstrument == null || existingInstrument.IsValid == false)
						{
							CacheSymbolMapHandler.AddToSymbolMap(instrument, _cache);
						}
					}
				}
			}

			// Can be null when the map returns null and no option was built.
			return instrument;
		}

		#endregion GetInstrumentOrOptionRoot

		//====================================================================
		public InstrumentData DissolveInstrument(InstrumentData instrument)
		{
			// A group-bound instance, one whose persist data names a group or collection, is
			// replaced by the plain instrument with the same uic, root and type; other instances
			// are returned unchanged.
			IInstrumentPersistDataAccess dataAccess = instrument.GetPersistData() as IInstrumentPersistDataAccess;
			if (dataAccess.HasGroupOrGroupCollection)
			{
				return GetInstrumentOrOptionRoot(instrument.OptionRootId, instrument.Uic, instrument.Type);
			}
			else
			{
				return instrument;
			}
		}


		//====================================================================
		private InstrumentData GetInstrumentOrOptionRoot(string symbol, InstrumentTypes type)
		{
			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return NoInstrument;
			}
			var instrument = CacheSymbolMapHandler.LookUpInSymbolMap(symbol, type, _cache, ClientVisibleInstruments);
			return (instrument);
		}


		//====================================================================
		private InstrumentData GetOptionRootFromOption(string optionSymbol, InstrumentTypes type)
		{
			// OptionSymbolSplitter decides whether the symbol is an option symbol; its root part
			// with exchange is then looked up as a symbol, so the result is the root instrument,
			// not the option.
			OptionSymbolSplitter symSplit = new OptionSymbolSplitter(optionSymbol);
			if (symSplit.IsValidOptionSymbol)
			{
				string rootSymbol = symSplit.RootSymbolWithExchange;
				return GetInstrumentOrOptionRoot(rootSymbol, type);
			}
			return NoInstrument;
		}


		//====================================================================
		private InstrumentData GetOptionInstrument(int optionRootId, int uic, InstrumentTypes type)
		{
			// Options come from the option cache, not from _cache; NoInstrument when it holds no
			// such option.
			IOptionInfo optionInfo = _optionCache.GetOption(optionRootId, uic);
			if (optionInfo != null)
			{
				return ToInstrumentData(optionInfo, type);
			}
			return NoInstrument;
		}

		/// <summary>
		/// Same as the uic overload, but the option is searched by symbol within the option root.
		/// </summary>
		private InstrumentData GetOptionInstrument(int optionRootId, string symbol, InstrumentTypes type)
		{
			IOptionInfo optionInfo = _optionCache.GetOption(optionRootId, symbol);
			if (optionInfo != null)
			{
				return ToInstrumentData(optionInfo, type);
			}
			return NoInstrument;
		}

		//====================================================================
		/// <summary>
		/// Build an instrument containing all of the information of an option; tick scheme, expiry etc.
		/// </summary>
		private InstrumentData ToInstrumentData(IOptionInfo optionInfo, InstrumentTypes type)
		{
			if (optionInfo == null)
			{
				return NoInstrument;
			}

			// Get the root instrument.
			InstrumentData root = GetInstrumentOrOptionRoot(optionInfo.OptionRootId, -1, type);
			// The option is built on top of its root from the uic map; without a valid root no
			// option is produced. The root lookup passes uic -1, so it cannot loop back into
			// option building.
			if (root.IsValid == false)
			{
				return InstrumentData.NoInstrument;
			}
			// Create options ticksizescheme
			DynamicTickSizeScheme scheme = s_tickSchemeManager.GetDynamicTickSizeScheme(optionInfo.OptionRootId, optionInfo.Expiry.ActualDate);
			// Both the single-leg and the multi-leg tick schemes come from the shared manager,
			// keyed by option root and the expiry's actual date.
			DynamicTickSizeScheme multiLegScheme = s_tickSchemeManager.GetDynamicMultiLegTickSizeScheme(optionInfo.OptionRootId, optionInfo.Expiry.ActualDate);
			
			// Create instrument data.
			return new InstrumentData(root, optionInfo, scheme, multiLegScheme);
		}


		//====================================================================
		private InstrumentTypes GetOptionInstrumentType(string symbol)
		{
			// Tries each enum value that is a single option type; for each, a direct symbol hit
			// gives the answer, otherwise the root of the option symbol does. The comparison with
			// NoInstrument is by reference, so only the shared sentinel counts as a miss.
			foreach (InstrumentTypes instrumentType in Enum.GetValues(typeof(InstrumentTypes)))
			{
				// Only use supported instrument types for now.
				if (IsIndividualOptionType(instrumentType))
				{
					InstrumentData instrument = GetInstrumentOrOptionRoot(symbol, instrumentType);
					if (instrument != NoInstrument)
					{
						return instrument.Type;
					}
					else
					{
						InstrumentData optionRoot = GetOptionRootFromOption(symbol, instrumentType);
						if (optionRoot != NoInstrument)
						{
							return optionRoot.Type;
						}
					}
				}
			}
			// NoInstrument.Type is the answer when no option type matched.
			return NoInstrument.Type;
		}


		//====================================================================
		private static bool IsIndividualOptionType(InstrumentTypes type)
		{
			// Support for non-combined option instrument types only.
			if (!Instrument.IsCombinedInstrumentTypes(type) && (((int)type & (int)(InstrumentTypes.Option | InstrumentTypes.OptionOneStep | InstrumentTypes.CatOptionOneStep)) != 0))
			{
				return true;
			}
			return false;
		}

		//====================================================================
		internal static InstrumentData GetInstrument(int uic, InstrumentTypes type, InstrumentCacheData cache, InstrumentTypes clientVisibleInstruments)
		{
			// Static lookup against any given cache data, with no readiness check and no option
			// building.
			return CacheUicMapHandler.LookUpInUicMap(uic, -1, type, cache, clientVisibleInstruments);
		}

		//--------------------------------------------------------------------
		#region InstrumentGroups

		//====================================================================
		public InstrumentGroup GetInstrumentGroup(int instrumentGroupId)
		{
			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return null;
			}
			// Linear search by Id over InstrumentGroups; the first match wins.
			foreach (InstrumentGroup instrumentGroup in this.InstrumentGroups)
			{
				if (instrumentGroup.Id == instrumentGroupId)
				{
					// Found.
					return instrumentGroup;
				}
			}
			// Not found.
			return null;
		}

		//====================================================================
		public InstrumentGroup GetInstrumentGroup(int instrumentGroupId, int tradeRegionId)
		{
			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return null;
			}
			foreach (InstrumentGroup instrumentGroup in this.InstrumentGroups)
			{
				// This overload matches CollectionId, not Id, and returns the first group of that
				// collection in the given trade region; -1 accepts any region.
				if (instrumentGroup.CollectionId == instrumentGroupId)
				{
					if ((tradeRegionId == -1) || (instrumentGroup.TradeRegionId == tradeRegionId))
					{
						return instrumentGroup;
					}
				}
			}
			// Not found.
			return null;
		}


		//====================================================================
		public InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData)
		{
			if (persistData == null)
			{
				throw new ArgumentNullException("persistData");
			}

			// Only persist data that PersistHelper marks as a plain group yields a group;
			// collections give null here.
			if (PersistHelper.IsInstrumentGroup(persistData))
			{
				return GetInstrumentGroup(PersistHelper.GetGroupId(persistData));
			}
			return null;
		}


		//====================================================================
		public InstrumentGroup GetInstrumentGroup(InstrumentPersistData persistData, TradeRegion tradeRegion)
		{
			if (persistData == null)
			{
				throw new ArgumentNullException("persistData");
			}
			if (tradeRegion == null)
			{
				throw new ArgumentNullException("tradeRegion");
			}

			InstrumentGroup returnGroup = null;
			InstrumentGroupAttributes attribute = PersistHelper.GetGroupType(persistData);

			// A plain group resolves by id; a collection resolves to its group for the trade
			// region, then to the group named by FallbackIndicesId; any other attribute gives
			// null.
			switch (attribute)
			{
				case InstrumentGroupAttributes.IsInstrumentGroup:
					returnGroup = GetInstrumentGroup(persistData);
					break;
				case InstrumentGroupAttributes.IsInstrumentGroupCollection:
					InstrumentGroupCollection collection = GetInstrumentGroupCollection(persistData);
					if (collection != null)
					{
						returnGroup = GetInstrumentGroup(collection.Id, tradeRegion.Id);
						if (returnGroup == null)
						{
							returnGroup = GetInstrumentGroup(collection.FallbackIndicesId);
						}
					}
					break;
				default:
					break;
			}
			return returnGroup;
		}


		#endregion InstrumentGroups

		//--------------------------------------------------------------------
		#region InstrumentGroupCollections

		//====================================================================
		public InstrumentGroupCollection GetInstrumentGroupCollection(int instrumentGroupCollectionId)
		{
			CheckState();
			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return null;
			}
			// Linear search by Id over InstrumentGroupCollections; null when not found.
			foreach (InstrumentGroupCollection instrumentGroupCollection in this.InstrumentGroupCollections)
			{
				if (instrumentGroupCollection.Id == instrumentGroupCollectionId)
				{
					// Found.
					return instrumentGroupCollection;
				}
			}
			// Not found.
			return null;
		}


		//====================================================================
		public InstrumentGroupCollection GetInstrumentGroupCollection(InstrumentPersistData persistData)
		{
			if (persistData == null)
			{
				throw new ArgumentNullException("persistData");
			}

			if (PersistHelper.IsInstrumentGroupCollection(persistData))
			{
				return GetInstrumentGroupCollection(PersistHelper.GetGroupId(persistData));
			}
			return null;
		}

		#endregion InstrumentGroupCollections

		//--------------------------------------------------------------------
		#region GetDerivedInstruments

		//====================================================================
		public InstrumentDataList GetDerivedInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			CheckState();
			if (instrument == null)
			{
				throw new ArgumentNullException("instrument");
			}

			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return null;
			}
			// Derived instruments are those built on this one as base, through an option root it
			// lists, or through a strategy leg; see GetDerivedInstrumentsInternal.
			return GetDerivedInstrumentsInternal(instrument, instrumentTypesFilter, options);
		}

		#endregion GetDerivedInstruments

		//--------------------------------------------------------------------
		#region GetBaseInstruments

		//====================================================================
		public InstrumentDataList GetBaseInstruments(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			CheckState();
			if (instrument == null)
			{
				throw new ArgumentNullException("instrument");
			}

			// Check if cache is ready.
			if (!IsInstrumentDataReady || HasInstrumentCacheBuildingFailed)
			{
				return null;
			}
			return GetBaseInstrumentsInternal(instrument, instrumentTypesFilter, options);
		}

		#endregion GetBaseInstruments

		//====================================================================
		public bool FilterInstrument(InstrumentData instrument, InstrumentOptions options)
		{
			// FilterInstrument with every type allowed, so only the tradable and
			// tradable-alternative rules apply.
			return FilterInstrument(instrument, InstrumentTypes.All, options);
		}


		//====================================================================
		#region Parse contractTypes

		/// <summary>Maps contract type tags to InstrumentTypes used in the instrument class.</summary>
		/// <param name="contractType">The contractType string of the orderinfo (= string of an uint).</param>
		/// <param name="symbol">The symbol string of the order info containing fx dates or continuous serie</param>
		public InstrumentTypes GetInstrumentTypes(string contractType, string symbol, bool onlyReturnPrimaryType)
		{
			InstrumentTypes type;
			// Maps two-letter contract type tags to types; unknown tags give None, and some tags
			// depend on the symbol or on onlyReturnPrimaryType.
			switch (contractType)
			{
				case "SF":
					// The plain FX-spot has no further suffix, while the US CFD and Jumbo instruments have a suffix.
					if (string.IsNullOrEmpty(symbol))
					{
						// An empty symbol cannot tell the two spot kinds apart: a primary-only
						// request gets SpotFx, otherwise SpotFxJumbo.
						if (onlyReturnPrimaryType)
						{
							type = InstrumentTypes.SpotFx;
						}
						else
						{
							type = InstrumentTypes.SpotFxJumbo;
						}
					}
					else
					{
						// A symbol ending in ".I" is SpotFxJumbo, any other SpotFx.
						if (symbol.EndsWith(".I", StringComparison.Ordinal))
						{
							type = InstrumentTypes.SpotFxJumbo;
						}
						else
						{
							type = InstrumentTypes.SpotFx;
						}
					}
					break;
				case "SH":
					type = InstrumentTypes.Share;
					break;
				case "VT":
					// VT maps to Fund for primary-only requests and to FxForward otherwise.
					if (onlyReturnPrimaryType)
					{
						type = InstrumentTypes.Fund;
					}
					else
					{
						type = InstrumentTypes.FxForward;
					}
					break;
				case "VO":
					type = InstrumentTypes.FxVanillaOption;
					break;
				case "BI":
					type = InstrumentTypes.CompoundAmericanStyleOption;
					break;
				case "KI":
					type = InstrumentTypes.KnockInOption;
					break;
				case "KO":
					type = InstrumentTypes.KnockOutOption;
					break;
				case "NT":
					type = InstrumentTypes.WarrantsOnStocks;
					break;
				case "OT":
					type = InstrumentTypes.FsbWarrant;
					break;
				case "MF":
					type = InstrumentTypes.MceTradingAccount;
					break;
				case "CF":
					// Futures and options need a cache lookup of the symbol to tell which type it
					// is.
					type = GetFuturesInstrumentType(symbol);
					break;
				case "BO":
					type = InstrumentTypes.Bond;
					break;
				case "FF":
					type = InstrumentTypes.ContractForDifference;
					break;
				case "CO":
					type = GetOptionInstrumentType(symbol);
					// When no option type is found and the caller accepts a combined answer, all
					// three option types are returned.
					if (type == InstrumentTypes.None && !onlyReturnPrimaryType)
					{
						type = (InstrumentTypes.Option | InstrumentTypes.OptionOneStep | InstrumentTypes.CatOptionOneStep);
					}
					break;
				case "CM":
					type = InstrumentTypes.CfdOnIndex;
					break;
				default:
					type = InstrumentTypes.None;
					break;
			}
			return type;
		}


		//====================================================================
		private InstrumentTypes GetFuturesInstrumentType(string symbol)
		{
			// Use own GetInstrument method so we can search for future instrument only.
			InstrumentData instrument = GetInstrument(symbol, InstrumentTypes.ContractFutures);
			// A miss as ContractFutures is retried as ContinuousFuturesContract; since the test
			// compares by reference to NoInstrument, the type of whatever the second lookup
			// returns is used.
			if (instrument == NoInstrument)
			{
				// Use own GetInstrument method so we can search for continuous future only.
				instrument = GetInstrument(symbol, InstrumentTypes.ContinuousFuturesContract);
			}
			return instrument.Type;
		}


		#endregion Parse contractTypes


		//--------------------------------------------------------------------
		#region ClientVisibleInstruments

		private InstrumentTypes ClientVisibleInstruments
		{
			get
			{
				// Recomputed on each call from the connection's partner and client legal
				// instruments, so a change there affects the next lookup at once.
				return Dalneza.Mits2.Communication.Clients.Connection.GetClientVisibleInstruments(this.Connection.PartnerLegalInstruments, this.Connection.ClientLegalInstruments);
			}
		}

		#endregion ClientVisibleInstruments

		//--------------------------------------------------------------------
		#region GetRolledFuture, GetRolledInstrument

		//====================================================================
		private InstrumentData GetRolledContractFuture(string symbol, InstrumentTypes type)
		{
			InstrumentData bestInstrument = null;
			// Only ContractFutures symbols longer than two characters are rolled: the last two
			// characters are dropped, and candidates need the same length, the same stem and no
			// continuous suffix. For "ABC12" the stem is "ABC", so "ABC34" qualifies but "ABCc1"
			// does not.
			if (_cache != null && type == InstrumentTypes.ContractFutures && symbol != null && symbol.Length > 2)
			{
				string symbolWithoutDate = symbol.Substring(0, symbol.Length - 2);

				foreach (InstrumentData i in _cache.Instruments)
				{
					if (i.Type == InstrumentTypes.ContractFutures && i.Symbol.Length == symbolWithoutDate.Length + 2 && i.Symbol.StartsWith(symbolWithoutDate, StringComparison.Ordinal) && !i.Symbol.EndsWith(ContinuousFuturesSuffix, StringComparison.Ordinal))
					{
						// Selection rule shared with GetRolledInstrument: a tradable candidate
						// beats a non-tradable best, and within the same tradability the earlier
						// ExpiryDate wins; a tradable best is never replaced by a non-tradable
						// candidate.
						if (bestInstrument == null || bestInstrument.IsValid == false || (((i.IsTradable && (i.ExpiryDate < bestInstrument.ExpiryDate)) || ((bestInstrument.IsTradable == false) && ((i.IsTradable) || ((i.ExpiryDate < bestInstrument.ExpiryDate)))))))
						{
							bestInstrument = i;
						}
					}
				}
			}
			if (bestInstrument != null && bestInstrument.IsValid)
			{
				Log.DebugFormat("InstrumentCache - contract future rolled: {0} -> {1}", symbol, bestInstrument.Symbol);
			}
			// Null when nothing qualifies.
			return bestInstrument;
		}


		//====================================================================
		private InstrumentData GetRolledOption(int optionRootId, InstrumentTypes type)
		{
			// The root is found through the uic map only; NoInstrument when it is unknown.
			InstrumentData optionRoot = GetOptionRoot(optionRootId, type);
			if ((optionRoot != null) && (optionRoot.IsValid))
			{
				return (GetRolledOption(optionRoot));
			}
			return NoInstrument;
		}

		//====================================================================
		private InstrumentData GetRolledOption(InstrumentData optionRoot)
		{
			InstrumentData bestInstrument = InstrumentData.NoInstrument;
			if (_cache != null)
			{
				// Get only pure expiry dates, don't include weeklies
				var expiryDates = _optionCache.GetExpiryDates(optionRoot.OptionRootId, false);
				if (expiryDates != null)
				{
					List<OptionExpiryDate> expToSort = new List<OptionExpiryDate>(expiryDates);
					// The expiries are sorted and walked in that order; the first expiry with at
					// least one option is used, and later ones are not examined.
					expToSort.Sort();
					foreach (var expiry in expToSort)
					{
						var optionsInExpiry = _optionCache.GetOptionsWithExpiry(optionRoot.OptionRootId, expiry, false);
						List<double> strikes = new List<double>();
						foreach (var option in optionsInExpiry)
						{
							strikes.Add(option.Strike);
						}
						strikes.Sort();
						if (strikes.Count > 0)
						{
							// The middle strike of the sorted list is taken: with 5 strikes index
							// 2, the third; with 4 strikes also index 2, the upper of the two
							// middle ones. The put at that strike is converted with the root's
							// type.
							double strike = strikes[strikes.Count / 2];
							var option = _optionCache.GetOption(optionRoot.OptionRootId, expiry, strike, PutCallType.Put);
							bestInstrument = ToInstrumentData(option, optionRoot.Type);
							break;
						}
					}
				}
			}
			if (bestInstrument.IsValid)
			{
				Log.DebugFormat("InstrumentCache - contract option rolled: {0} -> {1}", optionRoot.Symbol, bestInstrument.Symbol);
			}
			else
			{
				Log.DebugFormat("InstrumentCache - contract option rollover FAILED for: {0}", optionRoot.Symbol);
			}
			return bestInstrument;
		}


		//====================================================================
		private InstrumentData GetRolledInstrument(int continuousUic, InstrumentTypes type)
		{
			InstrumentData bestInstrument = null;
			if (_cache != null)
			{
				if (continuousUic > 0)
				{
					foreach (InstrumentData i in _cache.Instruments)
					{
						if (i.Type == type && i.ContinuousInstrumentUic == continuousUic)
						{
							// Candidates must match the type exactly and name continuousUic as
							// their continuous instrument; the choice follows the same
							// tradable-then-earliest-expiry rule as GetRolledContractFuture.
							if (bestInstrument == null || bestInstrument.IsValid == false || (((i.IsTradable && (i.ExpiryDate < bestInstrument.ExpiryDate)) || ((bestInstrument.IsTradable == false) && ((i.IsTradable) || ((i.ExpiryDate < bestInstrument.ExpiryDate)))))))
							{
								bestInstrument = i;
							}
						}
					}
				}
			}
			if (bestInstrument != null && bestInstrument.IsValid)
			{
				Log.DebugFormat("InstrumentCache - instrument rolled: {0} -> {1}", continuousUic, bestInstrument.Symbol);
			}
			return bestInstrument;
		}

		#endregion GetRolledFuture, GetRolledInstrument

		//--------------------------------------------------------------------
		#region GetDerivedInstrumentsInternal, GetBaseInstrumentsInternal, GetDerivedInstrument, GetBaseInstrument, GetRelatedInstrument

		//====================================================================
		private static bool FilterInstrument(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			bool result = false;
			// The primary Type must overlap the filter. Without the only-tradable flag that is
			// enough; with it, a non-tradable instrument passes only when tradable alternatives
			// are allowed and it is a continuous future or a continuous instrument with a tradable
			// series.
			if ((instrument.Type & instrumentTypesFilter) != InstrumentTypes.None)
			{
				bool allowTradeableInInactiveMarket = ((options & InstrumentOptions.AllowTradableInstAlternativeWhenNotTradable) == InstrumentOptions.AllowTradableInstAlternativeWhenNotTradable);
				bool instrumentsOnlyTradable = (options & InstrumentOptions.FilterOnlyTradableInstruments) == InstrumentOptions.FilterOnlyTradableInstruments;
				if (instrumentsOnlyTradable && !instrument.IsTradable)
				{
					if (allowTradeableInInactiveMarket && (instrument.InstrumentCategory == InstrumentCategory.ContinuousFuture || instrument.IsContinuousInstrumentWithTradableSeries))
					{
						result = true;
					}
				}
				else
				{
					result = true;
				}
			}
			return result;
		}


		//====================================================================
		private InstrumentDataList GetDerivedInstrumentsInternal(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			if ((instrument == null) || (instrument.IsValid == false))
			{
				return new InstrumentDataList();
			}
			// An instrument counts as derived when its base uic and base type equal this
			// instrument's uic and type, when its option root is one of this instrument's option
			// roots and its base type matches, or when one of its strategy legs has this uic; the
			// instrument itself is excluded by reference.
			InstrumentDataList dataList = _cache.Instruments.FindAll(delegate(InstrumentData i)
			{
				if ((i.BaseInstrumentUic != -1 && ((i.BaseInstrumentUic == instrument.Uic) && (i.BaseInstrumentType == instrument.Type))) ||
					(i.OptionRootId != -1 && (i.BaseInstrumentType == instrument.Type) && instrument.OptionRootIds != null && instrument.OptionRootIds.Contains(i.OptionRootId)) ||
					(i.HasUnderlyingLegs && (i.UnderlyingLegs.Legs.Find(delegate(IStrategyLeg l) { return l.Uic == instrument.Uic; }) != null)))
				{
					if (i != instrument)
					{
						return FilterInstrument(i, instrumentTypesFilter, options);
					}
				}
				return false;
			});
			// Sorted with a comparer given this instrument's uic, continuous series uics, expiry
			// date and the cache; the ordering itself is defined by InstrumentDataComparerSymbol.
			dataList.Sort(new InstrumentDataComparerSymbol(instrument.Uic, instrument.ContinuousSeriesUics, instrument.ExpiryDate, _cache));
			return dataList;
		}


		//====================================================================
		private InstrumentDataList GetBaseInstrumentsInternal(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			if ((instrument == null) || (instrument.IsValid == false))
			{
				return new InstrumentDataList();
			}
			// Three sources are tried in order and the first that applies decides: an explicit
			// base uic gives at most one instrument, an option root gives every instrument listing
			// that root, strategy legs give one instrument per accepted leg.
			if (instrument.BaseInstrumentUic != -1)
			{
				if ((instrumentTypesFilter & instrument.BaseInstrumentType) != InstrumentTypes.None)
				{
					InstrumentData baseInstrument = GetInstrument(instrument.BaseInstrumentUic, instrument.BaseInstrumentType);
					if (baseInstrument.IsValid && FilterInstrument(baseInstrument, instrumentTypesFilter & instrument.BaseInstrumentType, options))
					{
						InstrumentDataList dataList = new InstrumentDataList();
						dataList.Add(baseInstrument);
						return dataList;
					}
				}
				// An explicit base uic ends the search even when its base is filtered out, giving
				// an empty list.
				return new InstrumentDataList();
			}
			if (instrument.OptionRootId != -1)
			{
				InstrumentDataList dataList = _cache.Instruments.FindAll(delegate(InstrumentData i)
				{
					// Candidates must be of this instrument's base type and list its option root
					// among their OptionRootIds.
					return ((instrument.BaseInstrumentType == i.Type) && (i.OptionRootIds != null) && (i.OptionRootIds.Contains(instrument.OptionRootId)) && (i != instrument) && (FilterInstrument(i, instrumentTypesFilter, options)));
				});
				dataList.Sort(new InstrumentDataComparerSymbol());
				return dataList;
			}
			if (instrument.HasUnderlyingLegs)
			{
				InstrumentDataList dataList = new InstrumentDataList();
				foreach (var leg in instrument.UnderlyingLegs.Legs)
				{
					// Legs with uic -1 are skipped; each other leg is looked up with its own type
					// and kept only when that type passes the filter.
					if (leg.Uic != -1)
					{
						if ((instrumentTypesFilter & leg.InstrumentType) != InstrumentTypes.None)
						{
							InstrumentData baseInstrument = GetInstrument(leg.Uic, leg.InstrumentType);
							if (baseInstrument.IsValid && FilterInstrument(baseInstrument, instrumentTypesFilter & leg.InstrumentType, options))
							{
								dataList.Add(baseInstrument);
							}
						}
					}
				}
				return dataList;
			}
			return new InstrumentDataList();
		}


		//====================================================================
		private InstrumentData GetDerivedInstrument(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			if (instrument == null)
			{
				return null;
			}
			InstrumentDataList relatedInstruments = GetDerivedInstrumentsInternal(instrument, instrumentTypesFilter, options);
			// Picks from the derived list in four passes of falling strictness: exact type and
			// tradable, exact type, overlapping type and tradable, any overlapping type. Within a
			// pass the list order decides; null when nothing matches.
			InstrumentData relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type == instrumentTypesFilter && i.IsTradable == true); });
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return i.Type == instrumentTypesFilter; });
			}
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type & instrumentTypesFilter) != InstrumentTypes.None && (i.IsTradable == true); });
			}
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type & instrumentTypesFilter) != 0; });
			}
			return relatedInstrument;
		}


		//====================================================================
		private InstrumentData GetBaseInstrument(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			if (instrument == null)
			{
				return null;
			}
			InstrumentDataList relatedInstruments = GetBaseInstrumentsInternal(instrument, instrumentTypesFilter, options);
			// Same four-pass preference as GetDerivedInstrument, applied to the base instruments.
			InstrumentData relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type == instrumentTypesFilter && (i.IsTradable == true)); });
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return i.Type == instrumentTypesFilter; });
			}
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type & instrumentTypesFilter) != InstrumentTypes.None && (i.IsTradable == true); });
			}
			if (relatedInstrument == null)
			{
				relatedInstrument = relatedInstruments.Find(delegate(InstrumentData i) { return (i.Type & instrumentTypesFilter) != 0; });
			}
			return relatedInstrument;
		}


		//====================================================================
		private InstrumentData GetRelatedInstrument(InstrumentData instrument, InstrumentTypes instrumentTypesFilter, InstrumentOptions options)
		{
			InstrumentData impactIndexChildInstrument;
			// An index instrument that reports a child is answered with that child before any base
			// or derived search.
			var isImpactDiceIndex = instrument.IsImpactDiceIndexInstrumentWithChildren(out impactIndexChildInstrument);
			if (isImpactDiceIndex && impactIndexChildInstrument != null)
			{
				return impactIndexChildInstrument;
			}

			// Base instruments are preferred; derived ones are tried only when no base matches.
			InstrumentData relatedInstrument = GetBaseInstrument(instrument, instrumentTypesFilter, options);
            if (relatedInstrument == null)
            {
                relatedInstrument = GetDerivedInstrument(instrument, instrumentTypesFilter, options);
            }
            if (relatedInstrument == null)
            {
                // Last come siblings: every base instrument, unfiltered, is searched for a derived
                // instrument of the filtered types minus this instrument's own Type, and the first
                // hit is used.
                InstrumentDataList baseInsts = GetBaseInstrumentsInternal(instrument, InstrumentTypes.All, 0);
                foreach (InstrumentData d in baseInsts)
                {
                    relatedInstrument = GetDerivedInstrument(d, instrumentTypesFilter & (~instrument.Type), options);
                    if (relatedInstrument != null)
                    {
                        break;
                    }
                }
            }
			return relatedInstrument;
		}

		#endregion GetDerivedInstrumentsInternal, GetBaseInstrumentsInternal, GetDerivedInstrument, GetBaseInstrument, GetRelatedInstrument

		#region Private Methods

		//--------------------------------------------------------------------
		//====================================================================
		internal override void InvalidateCachedData()
		{
			// Drops the catalogue and clears the instrument files flag, so no new build starts
			// until InstrumentFilesReady is set again, and releases the net position
			// subscriptions.
			base.InvalidateCachedData();
			this._cache = null;
			this._instrumentFilesReady = false;
			if (this._positionsAndOrdersCache != null)
			{
				this._positionsAndOrdersCache.UnsubscribeAll(this);
			}
		}

		//====================================================================
		private void OnInstrumentCacheUpdated()
		{
			// Net positions are requested before the event handlers run, so the positions groups
			// refill against the newly installed catalogue.
			RequestNetPositions();
			RaiseConnectionEvent(InstrumentCacheUpdated, "InstrumentCache.InstrumentCacheUpdated");
		}

		//====================================================================
		private void RequestNetPositions()
		{
			// Removes this callback before it is registered again below.
			this._positionsAndOrdersCache.UnsubscribeNetPositionsListUpdated(PositionsAndOrdersCache_NetPositionsCacheUpdated);
			// With exactly one account, positions are requested for that account; otherwise for
			// the connection's client id.
			if (_clientInformation != null && this._clientInformation.Accounts != null && this._clientInformation.Accounts.Count == 1)
			{
				this._positionsAndOrdersCache.RefreshNetPositionsList(this._clientInformation.Accounts[0], PositionsAndOrdersCache_NetPositionsCacheUpdated, false, -1);
			}
			else
			{
				this._positionsAndOrdersCache.RefreshNetPositionsList(this.Connection.ClientId, PositionsAndOrdersCache_NetPositionsCacheUpdated);
			}
		}

		//====================================================================
		private bool InitiateRefreshCachedData()
		{
			// At most one build runs at a time; a trigger arriving meanwhile is dropped, not
			// queued.
			if (_newCacheDataAsyncResult != null)
			{
				return false;
			}
			// Every prerequisite must hold: tradable instruments ready, a non-empty module list,
			// instrument files ready and, when client information exists, a non-empty client list.
			// The event handlers below and the InstrumentFilesReady setter all call here, so a
			// build starts once a trigger finds everything in place.
			if (Connection.TradableInstruments.IsReady == false || Connection.ModuleList == null || Connection.ModuleList.Count <= 0 || !InstrumentFilesReady || (_clientInformation != null && (_clientInformation.Clients == null || _clientInformation.Clients.Count == 0)))
			{
				return false;
			}

			// Inputs are captured here on the calling thread; the background build reads only this
			// snapshot and the shared tick scheme manager.
			InstrumentBuilder.InstrumentCacheInputData icid = new InstrumentBuilder.InstrumentCacheInputData()
			{
				Log = this.Log,
				DataPath = this.Connection.DataPath,
				TradeableInstruments = this.Connection.TradableInstruments,
				ModuleList = this.Connection.ModuleList,
				PartnerLegalInstruments = this.Connection.PartnerLegalInstruments,
				PartnerInstrumentSubTypeMask = this.Connection.PartnerInstrumentSubTypeMask,
				ClientLegalInstruments = Connection.ClientLegalInstruments,
				ForexDmaInstrumentList = this.Connection.ForexDmaInstrumentList,
				Clients = _clientInformation?.Clients,
			};

			RefreshCacheDelegate refreshCache = InternalRefreshCachedData;
			// BeginInvoke runs InternalRefreshCachedData on a thread pool thread; the delegate
			// itself is passed as state so the callback can call EndInvoke on it.
			_newCacheDataAsyncResult = refreshCache.BeginInvoke(icid, RefreshCachedDataAsyncCallback, refreshCache);

			return true;
		}

		//====================================================================
		void RefreshCachedDataAsyncCallback(IAsyncResult ar)
		{
			// Runs first on the worker thread and, after marshalling, again on the synchronizing
			// object's thread; either pass returns early once disposed.
			if (this.IsDisposed)
			{
				return;
			}
			if (this.Connection != null && this.Connection.SynchronizingObject != null)
			{
				// Called off the owner thread, it re-posts itself with the same result, so the
				// cache is only swapped on the synchronizing object's thread.
				if (this.Connection.SynchronizingObject.InvokeRequired)
				{
					// Invoke.
					this.Connection.SynchronizingObject.BeginInvoke(new AsyncCallback(RefreshCachedDataAsyncCallback), new object[] { ar });
				}
				else
				{
					// If the pending handle was already taken, the callback returns, so one build
					// is installed at most once.
					if (_newCacheDataAsyncResult == null)
					{
						return;
					}
					// Invoked
					var asyncResult = _newCacheDataAsyncResult;
					_newCacheDataAsyncResult = null;
					InstrumentCacheData newCache = null;
					try
					{
						var del = (RefreshCacheDelegate)asyncResult.AsyncState;
						// EndInvoke rethrows any builder exception; it is logged and newCache
						// stays null, which InsertInstrumentCache records as a failed build.
						newCache = del.EndInvoke(asyncResult);
					}
					catch (Exception ex)
					{
						Log.DebugFormat("InstrumentCache - cache build failed: {0}", ex.Message);
					}
					InsertInstrumentCache(newCache);
				}
			}
		}

		//====================================================================
		private bool InsertInstrumentCache(InstrumentCacheData newCacheData)
		{
			// Failure is recorded when the data is null or marked incomplete, yet the data is
			// still stored and InstrumentCacheUpdated still raised, so subscribers hear about
			// failed builds too. Returns true on failure.
			this._cache = newCacheData;
			this._instrumentCacheBuildingFailed = (this._cache == null || this._cache.Incomplete);
			OnInstrumentCacheUpdated();
			return this._instrumentCacheBuildingFailed;
		}

		//--------------------------------------------------------------------
		#region Internal Instrument Cache Refresh method

		//====================================================================
		private static InstrumentCacheData InternalRefreshCachedData(InstrumentBuilder.InstrumentCacheInputData icid)
		{
			// Static, so the worker touches no instance state; it works only from the input
			// snapshot and the shared tick scheme manager.
			var result = InstrumentBuilder.BuildInstrumentData(icid, s_tickSchemeManager);
			return result;
		}

		#endregion Internal Instrument Cache Refresh method

		#endregion Private Methods

		//--------------------------------------------------------------------
		#region Connection events thread safe invokers
		//====================================================================
		void Connection_InstrumentBitmapUpdated(object sender, EventArgs e)
		{
			// Each connection trigger only retries the build; InitiateRefreshCachedData decides
			// whether it can start.
			InitiateRefreshCachedData();
		}

		//====================================================================
		void Connection_ModuleListUpdated(object sender, EventArgs e)
		{
			InitiateRefreshCachedData();
		}


		//====================================================================
		void Connection_ForexDmaInstrumentListUpdated(object sender, EventArgs e)
		{
			InitiateRefreshCachedData();
		}

		//====================================================================
		void ClientInformation_ClientsUpdated(object sender, EventArgs e)
		{
			// A client list arriving later starts a build only while there is no usable catalogue;
			// a complete installed one is kept.
			if (IsInstrumentDataReady == false || HasInstrumentCacheBuildingFailed)
			{
				InitiateRefreshCachedData();
			}
		}
		//====================================================================
		void PositionsAndOrdersCache_NetPositionsCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			// Works only while the instance, the positions cache, the catalogue and client
			// information are all present.
			if (IsDisposed || _positionsAndOrdersCache == null || _cache == null || _clientInformation == null)
			{
				return;
			}
			// Updates for other clients are ignored.
			if (e == null || e.ClientId != _clientInformation.ClientInfo.ClientId)
			{
				return;
			}
			// If more than one account is selected, we will update the positions list with all instruments 
			if (e.Account == null || e.Account != Account.None)
			{
				return;
			}
			if (e.ClientId == 0)
			{
				return;
			}
			// get the cached netpositionslist corresponding to this ClientID
			int totalNetPositions;

			// Reads the cached list over all accounts for this client, across every instrument
			// type.
			var netPositionList = this._positionsAndOrdersCache.GetNetPositionInfoList(Account.None, null, InstrumentTypes.All, out totalNetPositions, e.ClientId);
			if (netPositionList == null)
			{
				return;
			}

			// Each positions group is rebuilt from scratch: a position is taken when its
			// instrument's whole Type lies inside the group's Type mask.
			foreach (InstrumentGroup positionsIndex in this._cache.PositionsInstrumentGroups)
			{
				InstrumentDataList newPositionsInstrumentList = new InstrumentDataList();
				foreach (NetPositionInfo netPositionInfo in netPositionList)
				{
					if (netPositionInfo != null)
					{
						// Forward and option contract types are searched as Fund instruments,
						// other types as their own type.
						var netPositionType = ((netPositionInfo.Instrument.Type & (InstrumentTypes.FxForward | InstrumentTypes.FxVanillaOption | InstrumentTypes.KnockInOption | InstrumentTypes.KnockOutOption | InstrumentTypes.CompoundAmericanStyleOption | InstrumentTypes.FsbWarrant | InstrumentTypes.WarrantsOnStocks)) != 0) ? InstrumentTypes.Fund : netPositionInfo.Instrument.Type;
						if ((netPositionInfo.Instrument.Type & positionsIndex.Type) == netPositionInfo.Instrument.Type)
						{
							// A symbol and type already taken for this group are not searched
							// again.
							if (!newPositionsInstrumentList.Exists(delegate(InstrumentData x) { return ((netPositionInfo.Instrument.Symbol == x.Symbol) && (netPositionType == x.Type)); }))
							{
								InstrumentData instrument;
								// Option positions are represented by their option root, found
								// from the option symbol.
								if ((netPositionType & (InstrumentTypes.Option | InstrumentTypes.OptionOneStep | InstrumentTypes.CatOptionOneStep)) != 0)
								{
									instrument = GetOptionRootFromOption(netPositionInfo.Instrument.Symbol, netPositionType);
								}
								else
								{
									instrument = GetInstrument(netPositionInfo.Instrument.Symbol, netPositionType);
								}
								if (instrument.IsValid == true && newPositionsInstrumentList.Contains(instrument) == false)
								{
									newPositionsInstrumentList.Add(instrument);
								}
							}
						}
					}
				}
				// Sorted by symbol and handed to the group through PositionsUpdate.
				newPositionsInstrumentList.Sort(new InstrumentDataComparerSymbol());
				positionsIndex.PositionsUpdate(newPositionsInstrumentList);
			}
		}
		#endregion
		#endregion Methods
	}

	//########################################################################
}
