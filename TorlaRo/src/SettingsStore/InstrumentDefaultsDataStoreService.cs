using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
	/// <summary>
	/// Implements an Instrument data store (amount, price distance etc.)
	/// </summary>
	public class InstrumentDefaultsDataStoreService : IInstrumentDefaultsDataStoreService, IClientStationService, IDisposable, ISettingsStoreConsumer
	{
		/// <summary>
		/// InstrumentDefaultsDataStoreService constructor
		/// </summary>
		internal InstrumentDefaultsDataStoreService()
		{
			HasChanges = false;
			_dsClientData = new DataSet();
			CreateClientDataTables();
			CreateDefaultDataTables();
		}

		/// <summary>
		/// Shell defaults service.
		/// </summary>
		IShell Shell { get; set; }

		/// <summary>
		/// Does the data set have unsaved changes (not written to the xml)?
		/// </summary>
		public bool HasChanges { get; private set; }

		/// <summary>
		/// ReadXml interface implementation. Called by the mediator when the data should be read, and when it should be fully restored
		/// </summary>
		/// <param name="reader">If a valid reader object, the dataset should be read from it. Otherwise, a full restore should be performed to the state prior to the last ReadXml call.</param>
		public void ReadXml(XmlReader reader)
		{
			// A non-null reader replaces all client rows with the file contents. IgnoreSchema
			// keeps the table layout built in the constructor and drops elements that match no
			// known column.
			if (reader != null)
			{
				_dsClientData.Clear();
				_dsClientData.ReadXml(reader, XmlReadMode.IgnoreSchema);
			}
			else
			{
				// A null reader means a restore of the state kept in memory. If any table still
				// holds rows, the data is marked as changed so the mediator writes it out again.
				foreach (DataTable dt in _dsClientData.Tables)
				{
					if (dt.Rows.Count <= 0) continue;
					HasChanges = true;
					break;
				}
			}

			// Change tracking is attached only once data has been read, so loading a file does not
			// itself set HasChanges.
			SubscribeToChanges();
		}

		/// <summary>
		/// WriteXml Interface implementation. Will be called by the mediator when the service should write out its data.
		/// </summary>
		/// <param name="writer">The stream to write to.</param>
		public void WriteXml(XmlWriter writer)
		{
			_dsClientData.WriteXml(writer, XmlWriteMode.IgnoreSchema);
			// After a full write the file matches memory, so the flag is cleared.
			HasChanges = false;
		}

		// Creating the DataSet structure
		private void CreateDefaultDataTables()
		{
			_dsDefaultData = new DataSet(DataSet) { Locale = CultureInfo.InvariantCulture };

			var instrumentTable = new DataTable(InstrumentTable);
			instrumentTable.Columns.Add("UIC", typeof(int));
			instrumentTable.Columns.Add("OptionRootId", typeof(int));
			instrumentTable.Columns.Add("InstrumentType", typeof(int));
			AddAmountColumns(instrumentTable);
			AddPriceDistanceColumns(instrumentTable);

			var baseCurrencyTable = new DataTable(BaseCurrencyTable);
			baseCurrencyTable.Columns.Add("InstrumentType", typeof(int));
			baseCurrencyTable.Columns.Add("BaseCurrency", typeof(string));
			AddAmountColumns(baseCurrencyTable);

			var exchangesTable = new DataTable(ExchangesTable);
			exchangesTable.Columns.Add("InstrumentType", typeof(int));
			exchangesTable.Columns.Add("Exchange", typeof(string));
			AddAmountColumns(exchangesTable);

			var instrumentTypesTable = new DataTable(InstrumentTypesTable);
			instrumentTypesTable.Columns.Add("InstrumentType", typeof(int));
			AddAmountColumns(instrumentTypesTable);
			AddPriceDistanceColumns(instrumentTypesTable);

			_dsDefaultData.Tables.Add(instrumentTable);
			_dsDefaultData.Tables.Add(baseCurrencyTable);
			_dsDefaultData.Tables.Add(exchangesTable);
			_dsDefaultData.Tables.Add(instrumentTypesTable);
		}

		static void AddAmountColumns(DataTable table)
		{
			table.Columns.Add("Amounts", typeof(string));
			table.Columns.Add("DefaultAmount", typeof(string));
			table.Columns.Add("IncrementSize", typeof(string));
			table.Columns.Add("UseIncrement", typeof(bool));
			table.Columns.Add("AmountFormat", typeof(int));

			table.Columns.Add("NominalValues", typeof(string));
			table.Columns.Add("DefaultNominalValue", typeof(string));
			table.Columns.Add("NominalValueUseIncrement", typeof(string));
			table.Columns.Add("NominalValueIncrementSize", typeof(string));

			table.Columns.Add("DefaultCurrencyPerTick", typeof(string));
			table.Columns.Add("CurrencyPerTickUseIncrement", typeof(string));
			table.Columns.Add("CurrencyPerTickIncrementSize", typeof(string));
		}

		static void AddPriceDistanceColumns(DataTable table)
		{
			table.Columns.Add("TakeProfitDistance", typeof(double));
			table.Columns.Add("TakeProfitDistanceFormat", typeof(int));
			table.Columns.Add("StopLossDistance", typeof(double));
			table.Columns.Add("StopLossDistanceFormat", typeof(int));
			table.Columns.Add("EntryDistance", typeof(double));
			table.Columns.Add("EntryDistanceFormat", typeof(int));
			table.Columns.Add("StopLimitPriceDistance", typeof(double));
			table.Columns.Add("StopLimitPriceDistanceFormat", typeof(int));
			table.Columns.Add("TrailingStepSize", typeof(double));
			table.Columns.Add("TrailingStepSizeFormat", typeof(int));
			table.Columns.Add("TrailingStopPriceThreshold", typeof(double));
			table.Columns.Add("TrailingStopPriceThresholdFormat", typeof(int));
			table.Columns.Add("DefaultStopOrderType", typeof(int));
			table.Columns.Add("PrefillRelatedOrdersForOrders", typeof(bool));
			table.Columns.Add("PrefillRelatedOrdersForTrades", typeof(bool));
			table.Columns.Add("MaxSlippage", typeof(double));
			table.Columns.Add("MaxSlippageFormat", typeof(int));
			table.Columns.Add("UseMaxSlippage", typeof(bool));
		}

		void CreateClientDataTables()
		{
			var instrumentTable = new DataTable(InstrumentTable);
			instrumentTable.Columns.Add("UIC", typeof(int));
			instrumentTable.Columns.Add("OptionRootId", typeof(int));
			instrumentTable.Columns.Add("InstrumentType", typeof(int));
			AddAmountColumns(instrumentTable);

			var instrumentTypesTable = new DataTable(InstrumentTypesTable);
			instrumentTypesTable.Columns.Add("InstrumentType", typeof(int));
			AddPriceDistanceColumns(instrumentTypesTable);

			var instrumentTablePrice = new DataTable(InstrumentTablePrice);
			instrumentTablePrice.Columns.Add("UIC", typeof(int));
			instrumentTablePrice.Columns.Add("OptionRootId", typeof(int));
			instrumentTablePrice.Columns.Add("InstrumentType", typeof(int));
			AddPriceDistanceColumns(instrumentTablePrice);

			_dsClientData.Locale = CultureInfo.InvariantCulture;
			_dsClientData.Tables.Add(instrumentTable);
			_dsClientData.Tables.Add(instrumentTypesTable);
			_dsClientData.Tables.Add(instrumentTablePrice);
		}

		void SubscribeToChanges()
		{
			foreach (DataTable dt in _dsClientData.Tables)
			{
				dt.ColumnChanged += t_ColumnChanged;
				dt.RowChanged += t_RowChanged;
				dt.RowDeleted += t_RowDeleted;
				dt.TableCleared += t_TableCleared;
				dt.TableNewRow += t_TableNewRow;
			}
		}

		void UnsubscribeFromChanges()
		{
			foreach (DataTable dt in _dsClientData.Tables)
			{
				dt.ColumnChanged -= t_ColumnChanged;
				dt.RowChanged -= t_RowChanged;
				dt.RowDeleted -= t_RowDeleted;
				dt.TableCleared -= t_TableCleared;
				dt.TableNewRow -= t_TableNewRow;
			}
		}

		void t_TableNewRow(object sender, DataTableNewRowEventArgs e)
		{
			HasChanges = true;
		}

		void t_TableCleared(object sender, DataTableClearEventArgs e)
		{
			HasChanges = true;
		}

		void t_RowDeleted(object sender, DataRowChangeEventArgs e)
		{
			HasChanges = true;
		}

		void t_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			HasChanges = true;
		}

		void t_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			HasChanges = true;
		}

		/// <summary>
		/// IClientStationService.RegisterServices implementation, used by the shell to register services
		/// </summary>
		public void RegisterServices(IClientStationServices services)
		{
		}

		/// <summary>
		/// IService.Initialize implementation, used by the shell to initialize the service.
		/// </summary>
		/// <param name="shell">Shell instace.</param>
		public void Initialize(IShell shell)
		{
			// A second call is ignored once a shell is set.
			if (Shell != null)
				return;

			Shell = shell;
			if (Shell.Services != null)
			{
				_settingsStoreService = Shell.Services.GetService<ISettingsStore>();
			}

			// Without the settings store nothing is registered and the shipped defaults are not
			// loaded, so every default lookup returns null.
			if (_settingsStoreService == null)
			{
				ClientStation.Log.Warn("InstrumentDefaultsDataStoreService.Initialize: Unexpected: Could not get ISettingsStore service.");
				return;
			}

			_settingsStoreService.Register(SettingsNode.ClientAmounts, this); // register to the mediator
			// Defaults must be loaded before FixMissingClientFields, which copies missing client
			// values from the default tables.
			LoadDefaultData();
			FixMissingClientFields();
		}

		/// <summary>
		/// IDisposable implementation. Called when the shell is about to close, allow the service to release its resources.
		/// </summary>
		public void Dispose()
		{
			// Teardown only happens if Initialize got as far as finding the settings store.
			if (_settingsStoreService != null)
			{
				_settingsStoreService.UnRegister(SettingsNode.ClientAmounts);
				UnsubscribeFromChanges();
				_dsClientData.Dispose();
			}

			Shell = null;
		}

		/// <summary>
		/// Deletes all Amount data records
		/// </summary>
		public void ResetAllClientAmounts()
		{
			if (_dsClientData == null)
				return;

			try
			{
				if (_dsClientData.Tables.Contains(InstrumentTable))
				{
					_dsClientData.Tables[InstrumentTable].Rows.Clear();
					_dsClientData.AcceptChanges();
				}
			}
			catch (Exception e)
			{
				if (Util.IsCriticalException(e)) throw;

				ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to delete all records in Amount data client file", e);
				throw new ClientStationException(ClientStation.Strings.AmountErrorDeletingAll, e);
			}
		}

		/// <summary>
		/// Retrieves a defults AmountData for a specific instrument.
		/// </summary>
		/// <param name="instrument">The instrument for which to retrieve the data</param>
		/// <remarks>If the instrument is an option, the defaults are retrieved for its option root</remarks>
		/// <returns>The requested AmountData, or null if the defaults data for the instrument cannot be found.</returns>
		public AmountData GetDefaultAmountData(InstrumentData instrument)
		{
			// Options share one record with their option root, so the lookup key is the root.
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataRow dataRow = SearchForDataRow(instrument, _dsDefaultData.Tables[InstrumentTable]);
			return dataRow == null ? null : ConvertAmountDataRow(dataRow);
		}
		public AmountData GetDefaultAmountDataByBaseCurrency(InstrumentData instrument)
		{
			if (instrument == null || !instrument.IsValid) return null;
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);

			// Base currency defaults exist only for stock, CFD and FX types. Any other type
			// returns null, and the caller falls back to the instrument level.
			if ((instrument.Type & StockCfdAndFxTypes) == InstrumentTypes.Undefined)
				return null; // we deal with the base currency only for some instrument types

			// The first three characters of the symbol are used as the base currency. A symbol
			// shorter than three characters throws here.
			string basePart = instrument.Symbol.Substring(0, 3);
			DataRow row = SearchDefaultBaseCurrency(instrument.Type, basePart);

			// The fallback order is the exact type first. FX subtypes other than plain Fx then try
			// Fx, and Cfd then tries Stock.
			if (row == null && ((instrument.Type & FxTypes) != 0
				&& instrument.Type != InstrumentTypes.Fx))
				row = SearchDefaultBaseCurrency(InstrumentTypes.Fx, basePart);
			else if (row == null && instrument.Type == InstrumentTypes.Cfd)
				row = SearchDefaultBaseCurrency(InstrumentTypes.Stock, basePart);

			// if no Base Currency match is found, the defaults are taken from the other Instrument level defaults
			return row == null ? null : ConvertAmountDataRow(row);
		}
		public AmountData GetDefaultAmountDataByExchange(InstrumentData instrument)
		{
			if (instrument == null || !instrument.IsValid) return null;
			if (_dsDefaultData == null) return null;

			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);

			// The exchange name is quoted so that an apostrophe in it cannot end the filter
			// literal.
			string searchstr = "InstrumentType = " + (int)instrument.Type + " and Exchange = '" + EscapeFilterValue(instrument.Exchange.ExchangeName) + "'";
			DataRow row = SearchForDataRow(searchstr, _dsDefaultData.Tables[ExchangesTable]);

			// if no Exchange match is found, the defaults are taken from the other Instrument level defaults
			return row == null ? null : ConvertAmountDataRow(row);
		}
		/// <summary>
		/// Retrieves a defults AmountData for a specific instrument type.
		/// </summary>
		/// <param name="type">The instrument type for which to retrieve the data</param>
		/// <returns>The requested AmountData, or null if the defaults data for the instrument cannot be found.</returns>
		public AmountData GetDefaultAmountData(InstrumentTypes type)
		{
			if (_dsDefaultData == null) return null;
			DataRow dataRow = SearchForDataRow(type, _dsDefaultData.Tables[InstrumentTypesTable]);

			// FX subtypes fall back to Fx and then to Stock, and plain Fx goes straight to Stock.
			// A Cfd falls back to Stock. Any other type returns null when it has no row of its
			// own.
			if (dataRow == null && (type & FxTypes) != 0)
			{
				if (type != InstrumentTypes.Fx)
					dataRow = SearchForDataRow(InstrumentTypes.Fx, _dsDefaultData.Tables[InstrumentTypesTable]);

				if (dataRow == null)
					dataRow = SearchForDataRow(InstrumentTypes.Stock, _dsDefaultData.Tables[InstrumentTypesTable]);
			}
			else if (dataRow == null && type == InstrumentTypes.Cfd)
			{
				dataRow = SearchForDataRow(InstrumentTypes.Stock, _dsDefaultData.Tables[InstrumentTypesTable]);
			}

			return dataRow == null ? null : ConvertAmountDataRow(dataRow);
		}

		/// <summary>
		/// Retrieves a AmountData for a specific instrument, as defined by the user
		/// </summary>
		/// <param name="instrument">The instrument for which to retrieve the data</param>
		/// <remarks>If the instrument is an option, the defaults are retrieved for its option root</remarks>
		/// <returns>The requested AmountData, or null if the defaults data for the instrument cannot be found.</returns>
		public AmountData GetAmountData(InstrumentData instrument)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataRow dataRow = SearchForDataRow(instrument, _dsClientData.Tables[InstrumentTable]);
			return dataRow == null ? null : ConvertAmountDataRow(dataRow);
		}

		/// <summary>
		/// Updates the user defined Amount data for the given instrument
		/// </summary>
		/// <param name="instrument">The instrument for which to update the data</param>
		/// <param name="data">The amount data</param>
		/// <remarks>If the instrument is an option, the amount data is updated for its option root</remarks>
		public void UpdateAmountData(InstrumentData instrument, AmountData data)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataTable table = _dsClientData.Tables[InstrumentTable];
			DataRow dataRow = SearchForDataRow(instrument, table);

			// If a row for this instrument already exists, it is edited in place, so there is at
			// most one client row per instrument key.
			if (dataRow != null) // update record
			{
				try
				{
					UpdateAmountDataRow(dataRow, data);
				}
				catch (ClientStationException ex)
				{
					// RejectChanges rolls back every pending change in the client data set, not
					// only this row. OnDataSetHandlingFailed always throws, so the AcceptChanges
					// below is never reached after a failure.
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}
			else // create new record
			{
				try
				{
					// The row is keyed either by OptionRootId for options and roots or by UIC for
					// other instruments. This must match the key used by
					// SearchForDataRow(InstrumentData, ...), or the row will never be found again.
					var row = table.NewRow();
					
					if (instrument.IsOption || instrument.IsOptionRoot)
						row["OptionRootId"] = instrument.OptionRootId;
					else
						row["UIC"] = instrument.Uic;
					
					row["InstrumentType"] = instrument.Type;
					UpdateAmountDataRow(row, data);
					// The row is added only after every field is set. A failure before this point
					// leaves the table unchanged.
					table.Rows.Add(row);
				}
				catch (ClientStationException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}

			// save the record
			try
			{
				// AcceptChanges commits the edit in memory. Writing to disk happens later through
				// WriteXml, and HasChanges has already been raised by the table events.
				_dsClientData.AcceptChanges();
			}
			catch (ClientStationException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
			catch (UnauthorizedAccessException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
		}

		/// <summary>
		/// Deletes the record with user defined Amount data for the given instrument
		/// </summary>
		/// <param name="instrument">The instrument for which to delete the data</param>
		/// <remarks>If the instrument is an option, the amount data is deleted for its option root</remarks>
		public void DeleteAmountData(InstrumentData instrument)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataRow dataRow = SearchForDataRow(instrument, _dsClientData.Tables[InstrumentTable]);

			if (dataRow != null)
			{
				try
				{
					// Removing the row and accepting at once means that deleted rows are never
					// written out.
					_dsClientData.Tables[InstrumentTable].Rows.Remove(dataRow);
					_dsClientData.AcceptChanges();
				}
				catch (Exception e)
				{
					if (Util.IsCriticalException(e)) throw;

					ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to delete record in Amount data client file", e);
					throw new ClientStationException(ClientStation.Strings.AmountErrorDeleting, e);
				}
			}
		}

		/// <summary>
		/// Retrieves a defults PriceDistanceData for a specific instrument type.
		/// </summary>
		/// <param name="type">The instrument type for which to retrieve the data</param>
		/// <returns>The requested PriceDistanceData, or null if the defaults data for the instrument cannot be found.</returns>
		public PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes type)
		{
			DataRow dataRow = SearchForDataRow(type, _dsDefaultData.Tables[InstrumentTypesTable]);

			// Price distance defaults for a Cfd fall back only to Stock. Unlike the amount lookup,
			// there is no FX chain here.
			if (dataRow == null && type == InstrumentTypes.Cfd)
				dataRow = SearchForDataRow(InstrumentTypes.Stock, _dsDefaultData.Tables[InstrumentTypesTable]);

			return dataRow == null ? null : ConvertPriceDistanceDataRow(dataRow);
		}

		/// <summary>
		/// Retrieves a defults PriceDistanceData for a specific instrument, including the instrument level defaults
		/// </summary>
		/// <param name="instrument">The instrument for which to retrieve the data</param>
		/// <remarks>If the instrument is an option, the defaults are retrieved for its option root</remarks>
		/// <returns>The requested PriceDistanceData, or null if the defaults data for the instrument cannot be found.</returns>
		public PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataRow dataRow = SearchForDataRow(instrument, _dsDefaultData.Tables[InstrumentTable]);
			return dataRow == null ? null : ConvertPriceDistanceDataRow(dataRow);
		}

		/// <summary>
		/// Retrieves the user defined PriceDistanceData by trade group for a specific instrument type.
		/// </summary>
		/// <param name="type">The instrument type for which to retrieve the data</param>
		/// <returns>The requested PriceDistanceData, or null if the defaults data for the instrument cannot be found.</returns>
		public PriceDistanceData GetPriceDistanceData(InstrumentTypes type)
		{
			DataRow dataRow = SearchForDataRow(type, _dsClientData.Tables[InstrumentTypesTable]);
			// User price distances per type use the same Cfd to Stock fallback as the defaults.
			if (dataRow == null && type == InstrumentTypes.Cfd)
				dataRow = SearchForDataRow(InstrumentTypes.Stock, _dsClientData.Tables[InstrumentTypesTable]);

			return dataRow == null ? null : ConvertPriceDistanceDataRow(dataRow);
		}

		/// <summary>
		/// Retrieves the user defined PriceDistanceData for a specific instrument.
		/// </summary>
		/// <param name="instrument">The instrument for which to retrieve the data</param>
		/// <returns>The requested PriceDistanceData, or null if the defaults data for the instrument cannot be found.</returns>
		public PriceDistanceData GetPriceDistanceData(InstrumentData instrument)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			// Per-instrument price distances are kept in InstrumentPrice, separate from the amount
			// rows in Instrument.
			DataRow dataRow = SearchForDataRow(instrument, _dsClientData.Tables[InstrumentTablePrice]);
			return dataRow == null ? null : ConvertPriceDistanceDataRow(dataRow);
		}

		/// <summary>
		/// Updates the user defined Price Distance data for the given instrument type
		/// </summary>
		/// <param name="instrumentType">The instrument type for which to save the data</param>
		/// <param name="data">The data to save</param>
		public void UpdatePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data)
		{
			DataTable table = _dsClientData.Tables[InstrumentTypesTable];
			DataRow dataRow = SearchForDataRow(instrumentType, table);

			// The client table holds at most one row per instrument type, because an existing row
			// is updated instead of adding a new one.
			if (dataRow != null) // update record
			{
				try
				{
					UpdatePriceDistanceDataRow(dataRow, data);
				}
				catch (ClientStationException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}
			else // create new record
			{
				try
				{
					var row = table.NewRow();
					// Only the type is keyed here. Per-instrument overrides live in
					// InstrumentPrice.
					row["InstrumentType"] = instrumentType;
					UpdatePriceDistanceDataRow(row, data);
					table.Rows.Add(row);
				}
				catch (ClientStationException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}

			// save the record
			try
			{
				_dsClientData.AcceptChanges();
			}
			catch (ClientStationException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
			catch (UnauthorizedAccessException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
		}

		/// <summary>
		/// Updates the user defined Price Distance data for the given instrument
		/// </summary>
		/// <param name="instrument">The instrument for which to save the data</param>
		/// <param name="data">The data to save</param>
		public void UpdatePriceDistanceData(InstrumentData instrument, PriceDistanceData data)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataTable table = _dsClientData.Tables[InstrumentTablePrice];
			DataRow dataRow = SearchForDataRow(instrument, table);

			if (dataRow != null) // update record
			{
				try
				{
					UpdatePriceDistanceDataRow(dataRow, data);
				}
				catch (ClientStationException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}
			else // create new record
			{
				try
				{
					DataRow row = table.NewRow();
					// The key must match SearchForDataRow(InstrumentData, ...): OptionRootId for
					// options and roots, otherwise UIC.
					if (instrument.IsOption || instrument.IsOptionRoot)
						row["OptionRootId"] = instrument.OptionRootId;
					else
						row["UIC"] = instrument.Uic;
					row["InstrumentType"] = instrument.Type;
					UpdatePriceDistanceDataRow(row, data);
					table.Rows.Add(row);
				}
				catch (ClientStationException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (ArgumentException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
				catch (IOException ex)
				{
					_dsClientData.RejectChanges();
					OnDataSetHandlingFailed(ex);
				}
			}

			// save the record
			try
			{
				_dsClientData.AcceptChanges();
			}
			catch (ClientStationException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
			catch (UnauthorizedAccessException)
			{
				_dsClientData.RejectChanges();
				throw;
			}
		}

		/// <summary>
		/// Deletes the user defined Price Distance data for the given instrument type
		/// </summary>
		/// <param name="instrumentType">The instrument type for which to save the data</param>
		public void DeletePriceDistanceData(InstrumentTypes instrumentType)
		{
			DataRow dataRow = SearchForDataRow(instrumentType, _dsClientData.Tables[InstrumentTypesTable]);

			if (dataRow != null)
			{
				try
				{
					_dsClientData.Tables[InstrumentTypesTable].Rows.Remove(dataRow);
					_dsClientData.AcceptChanges();
				}
				catch (Exception e)
				{
					if (Util.IsCriticalException(e)) throw;

					ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to delete record in Price Distance data client file", e);
					throw new ClientStationException(ClientStation.Strings.AmountErrorDeleting, e);
				}
			}
		}

		/// <summary>
		/// Deletes the user defined Price Distance data for the given instrument
		/// </summary>
		/// <param name="instrument">The instrument for which to delete the data</param>
		/// <remarks>If the instrument is an option, the data is deleted for its option root</remarks>
		public void DeletePriceDistanceData(InstrumentData instrument)
		{
			instrument = ClientStation.Shell.Instruments.GetOptionRootOrInstrument(instrument);
			DataRow dataRow = SearchForDataRow(instrument, _dsClientData.Tables[InstrumentTablePrice]);

			if (dataRow != null)
			{
				try
				{
					_dsClientData.Tables[InstrumentTablePrice].Rows.Remove(dataRow);
					_dsClientData.AcceptChanges();
				}
				catch (Exception e)
				{
					if (Util.IsCriticalException(e)) throw;

					ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to delete record in Price Distance data client file", e);
					throw new ClientStationException(ClientStation.Strings.AmountErrorDeleting, e);
				}
			}
		}

		// Load Default Amount file
		void LoadDefaultData()
		{
			// The file name is resolved only once from the module item, and later calls reuse it.
			if (string.IsNullOrEmpty(_defaultDataFileName))
			{
				var moduleItem = Shell.Modules.GetModuleItem("CS.Shell.DefaultAmounts", false, null, false);
				if (moduleItem != null)
				{
					_defaultDataFileName = moduleItem.FileName;
				}
			}

			if (string.IsNullOrEmpty(_defaultDataFileName))
			{
				ClientStation.Log.Warn("InstrumentDefaultsDataStoreService.LoadDefaultData() - Couldn't find any module for 'Default Amount' file");
				return;
			}

			// The name from the module is relative to the application folder.
			var baseDir = Application.StartupPath;
			var filename = Path.Combine(baseDir, _defaultDataFileName);

			try
			{
				// A missing file is not an error. The default tables stay empty, and all default
				// lookups return null.
				if (File.Exists(filename))
				{
					_dsDefaultData.ReadXml(filename, XmlReadMode.IgnoreSchema);
				}
			}
			catch (ArgumentException ex)
			{
				// OnFileLoadFailed logs the error and then throws a ClientStationException, so a
				// corrupt defaults file stops Initialize.
				OnFileLoadFailed(filename, ex);
			}
			catch (IOException ex)
			{
				OnFileLoadFailed(filename, ex);
			}
			catch (XmlException ex)
			{
				OnFileLoadFailed(filename, ex);
			}
		}

		// Fill in missing client values
		void FixMissingClientFields()
		{
			if (_dsClientData == null) return;

			// Price distance records
			foreach (DataRow clientRow in _dsClientData.Tables[InstrumentTypesTable].Rows)
			{
				var type = DataHelper.SafeGetValue(clientRow, "InstrumentType", InstrumentTypes.Undefined);

				// For option types the prefill flags are always forced off, whatever was saved.
				if ((type & OptionTypes) != 0)
				{
					clientRow.BeginEdit();
					clientRow["PrefillRelatedOrdersForOrders"] = false;
					clientRow["PrefillRelatedOrdersForTrades"] = false;
					clientRow.EndEdit();
				}

				// A row saved without a stop order type gets it from the defaults, along with the
				// trailing step size and its format, which are taken as a group. If there is no
				// default row for the type, the slippage repair below is also skipped for this
				// row.
				if (Convert.IsDBNull(clientRow["DefaultStopOrderType"]))
				{
					var defaultRow = SearchForDataRow(type, _dsDefaultData.Tables[InstrumentTypesTable]);
					if (defaultRow == null) continue;

					clientRow.BeginEdit();
					clientRow["DefaultStopOrderType"] = defaultRow["DefaultStopOrderType"];
					clientRow["TrailingStepSizeFormat"] = defaultRow["TrailingStepSizeFormat"];
					clientRow["TrailingStepSize"] = defaultRow["TrailingStepSize"];
					clientRow.EndEdit();
				}

				var slippageFormat = DataHelper.SafeGetValue(clientRow, "MaxSlippageFormat", DistanceFormat.Undefined);
				// && binds tighter than ||. The slippage is reset when its format is Undefined, or
				// when it is PriceCurrency for a type outside stock, CFD and FX.
				if (slippageFormat == DistanceFormat.Undefined || slippageFormat == DistanceFormat.PriceCurrency && (type & StockCfdAndFxTypes) == 0)
				{
					var defaultRow = SearchForDataRow(type, _dsDefaultData.Tables[InstrumentTypesTable]);
					if (defaultRow != null)
					{
						clientRow.BeginEdit();
						clientRow["MaxSlippage"] = defaultRow["MaxSlippage"];
						clientRow["MaxSlippageFormat"] = defaultRow["MaxSlippageFormat"];
						clientRow["UseMaxSlippage"] = defaultRow["UseMaxSlippage"];
						clientRow.EndEdit();
					}
				}
			}

			// Price distance data records
			foreach (DataRow clientRow in _dsClientData.Tables[InstrumentTablePrice].Rows)
			{
				var type = DataHelper.SafeGetValue(clientRow, "InstrumentType", InstrumentTypes.Undefined);
				var slippageFormat = DataHelper.SafeGetValue(clientRow, "MaxSlippageFormat", DistanceFormat.Undefined);
				if (slippageFormat == DistanceFormat.Undefined || slippageFormat == DistanceFormat.PriceCurrency && (type & StockCfdAndFxTypes) == 0)
				{
					// Per-instrument rows are repaired from the type level defaults, because the
					// defaults have no per-instrument price table.
					var defaultRow = SearchForDataRow(type, _dsDefaultData.Tables[InstrumentTypesTable]);
					if (defaultRow != null)
					{
						clientRow.BeginEdit();
						clientRow["MaxSlippage"] = defaultRow["MaxSlippage"];
						clientRow["MaxSlippageFormat"] = defaultRow["MaxSlippageFormat"];
						clientRow["UseMaxSlippage"] = defaultRow["UseMaxSlippage"];
						clientRow.EndEdit();
					}
				}
			}
		}

		// Searches for the first row that matches the given criteria
		DataRow SearchForDataRow(string searchstr, DataTable table)
		{
			if (String.IsNullOrEmpty(searchstr) || table == null)
				return null;

			// Every search returns null until the default data set exists, even a search in a
			// client table.
			if (_dsDefaultData == null)
				return null;

			DataRow datarow = null;
			try
			{
				// Only the first match is used. Any duplicate rows are ignored.
				var dataRows = table.Select(searchstr);
				if (dataRows != null && dataRows.Length > 0)
					datarow = dataRows[0];
			}
			catch (Exception e)
			{
				if (Util.IsCriticalException(e)) throw;

				// OnDataSetSearchFailed always throws, so a malformed filter surfaces as a
				// ClientStationException rather than as a null result.
				OnDataSetSearchFailed(searchstr, e);
				return null;
			}

			return datarow;
		}

		// Searches for the first Base Curency row that matches the given type
		DataRow SearchDefaultBaseCurrency(InstrumentTypes type, string basepart)
		{
			if ((type & StockCfdAndFxTypes) == InstrumentTypes.Undefined
				|| String.IsNullOrEmpty(basepart))
			{
				return null;
			}

			if (_dsDefaultData == null)
				return null;

			// The type is written with the invariant culture so that the filter parses the same in
			// every locale.
			var searchstr = "InstrumentType = " + ((int) type).ToString(CultureInfo.InvariantCulture) + " and BaseCurrency = '" + EscapeFilterValue(basepart) + "'";
			return SearchForDataRow(searchstr, _dsDefaultData.Tables[BaseCurrencyTable]);
		}

		// Searches for the first row that matches the given InstrumentType
		DataRow SearchForDataRow(InstrumentTypes instrumentType, DataTable table)
		{
			var searchstr = "InstrumentType = " + ((int)instrumentType).ToString(CultureInfo.InvariantCulture);
			return SearchForDataRow(searchstr, table);
		}

		// Searches for the first row that matches the condition
		DataRow SearchForDataRow(InstrumentData instrument, DataTable table)
		{
			if (instrument == null || !instrument.IsValid)
				return null;

			var type = (int) instrument.Type;
			var uic = instrument.Uic;
			var optionRootId = instrument.OptionRootId;

			// The key is the InstrumentType together with either OptionRootId (for options and
			// option roots) or UIC. The same UIC under another type is a different record.
			var searchstr = (instrument.IsOption || instrument.IsOptionRoot) ? ("InstrumentType = " + type.ToString(CultureInfo.InvariantCulture) +
				" and OptionRootId = " + optionRootId.ToString(CultureInfo.InvariantCulture))
				: ("InstrumentType = " + type.ToString(CultureInfo.InvariantCulture) +
				" and UIC = " + uic.ToString(CultureInfo.InvariantCulture));
			return SearchForDataRow(searchstr, table);
		}

		// Quotes a string literal for use in a DataTable filter expression
		static string EscapeFilterValue(string value)
		{
			// Doubling single quotes is the escape for DataTable filter literals. For example,
			// O'Hare becomes O''Hare.
			return value == null ? null : value.Replace("'", "''");
		}

		void UpdateAmountDataRow(DataRow dr, AmountData data)
		{
			string amounts;
			// Lists are stored as one invariant string separated by semicolons, because the column
			// is a string column.
			Double2String(data.GetAmounts(AmountInputFormat.AmountText), out amounts);

			string nominals;
			Double2String(data.GetAmounts(AmountInputFormat.AmountValue), out nominals);

			dr["Amounts"] = amounts;
			// These scalar values are stored in string columns and are read back through
			// SafeGetValue as doubles and bools.
			dr["DefaultAmount"] = data.GetDefaultAmount(AmountInputFormat.AmountText);
			dr["IncrementSize"] = data.GetIncrement(AmountInputFormat.AmountText);
			dr["UseIncrement"] = data.GetUseIncrement(AmountInputFormat.AmountText);
			dr["AmountFormat"] = data.AmountFormat;

			dr["NominalValues"] = nominals;
			dr["DefaultNominalValue"] = data.GetDefaultAmount(AmountInputFormat.AmountValue);
			dr["NominalValueIncrementSize"] = data.GetIncrement(AmountInputFormat.AmountValue);
			dr["NominalValueUseIncrement"] = data.GetUseIncrement(AmountInputFormat.AmountValue);

			dr["DefaultCurrencyPerTick"] = data.GetDefaultAmount(AmountInputFormat.AmountNominalValueMargin);
			dr["CurrencyPerTickIncrementSize"] = data.GetIncrement(AmountInputFormat.AmountNominalValueMargin);
			dr["CurrencyPerTickUseIncrement"] = data.GetUseIncrement(AmountInputFormat.AmountNominalValueMargin);
		}

		void UpdatePriceDistanceDataRow(DataRow dr, PriceDistanceData data)
		{
			dr["EntryDistance"] = data.EntryDistance;
			dr["EntryDistanceFormat"] = (int)data.EntryDistanceFormat;
			dr["TakeProfitDistance"] = data.TakeProfitDistance;
			dr["TakeProfitDistanceFormat"] = (int)data.TakeProfitDistanceFormat;
			dr["StopLossDistance"] = data.StopLossDistance;
			dr["StopLossDistanceFormat"] = (int)data.StopLossDistanceFormat;
			dr["StopLimitPriceDistance"] = data.StopLimitPriceDistance;
			dr["StopLimitPriceDistanceFormat"] = (int)data.StopLimitPriceDistanceFormat;
			dr["TrailingStepSize"] = data.TrailingStepSize;
			dr["TrailingStepSizeFormat"] = (int)data.TrailingStepSizeFormat;
			dr["TrailingStopPriceThreshold"] = data.TrailingStopPriceThreshold;
			dr["TrailingStopPriceThresholdFormat"] = (int)data.TrailingStopPriceThresholdFormat;
			// The stop type is stored as its integer value, matching the int column.
			dr["DefaultStopOrderType"] = (int)data.DefaultStopType();
			dr["PrefillRelatedOrdersForOrders"] = data.PrefillRelatedOrdersForOrders;
			dr["PrefillRelatedOrdersForTrades"] = data.PrefillRelatedOrdersForTrades;
			dr["MaxSlippageFormat"] = data.MaxSlippageFormat;
			dr["MaxSlippage"] = data.MaxSlippage;
			dr["UseMaxSlippage"] = data.UseMaxSlippage;
		}

		static void OnFileLoadFailed(string filename, Exception e)
		{
			ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to load data from file: \"" + filename + "\"", e);
			throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AmountErrorLoadingFile1, filename), e);
		}
		static void OnDataSetHandlingFailed(Exception e)
		{
			ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to update DataSet", e);
			throw new ClientStationException(ClientStation.Strings.AmountErrorUpdating, e);
		}
		static void OnDataSetSearchFailed(string searchExpr, Exception e)
		{
			ClientStation.Log.Warn("InstrumentDefaultsDataStoreService - Failed to search in data, expression : \"" + searchExpr + "\"", e);
			throw new ClientStationException(ClientStation.Strings.AmountErrorSearching, e);
		}

		static bool Double2String(double[] amountString, out string amount)
		{
			// The output is always assigned. A null input gives an empty string and false.
			amount = "";
			if (amountString == null)
				return false;

			var count = amountString.Length;
			// Values are joined with the invariant culture. For example, {1000, 2500.5} becomes
			// "1000;2500.5".
			for (var i = 0; i < count; i++)
			{
				amount += amountString[i].ToString(CultureInfo.InvariantCulture);
				if (i < count - 1)
					amount += ";";
			}

			return true;
		}

		static bool String2Double(string amountString, out double[] amounts, int maxAmountItems = 0)
		{
			// Empty or null input gives an empty array and false.
			amounts = new double[0];
			var doubles = new List<double>();
			if (string.IsNullOrEmpty(amountString))
				return false;

			var strings = amountString.Split(';');
			var count = strings.Length;
			for (var i = 0; i < count; i++)
				doubles.Add(Convert.ToDouble(strings[i], CultureInfo.InvariantCulture));

			// A positive maxAmountItems keeps only that many leading values. For example, "1;2;3"
			// with a maximum of 2 gives {1, 2}. Zero keeps all the values.
			amounts = doubles.GetRange(0, maxAmountItems > 0 ? Math.Min(maxAmountItems, doubles.Count) : doubles.Count).ToArray();
			return true;
		}

		static AmountData ConvertAmountDataRow(DataRow dr)
		{
			var amounts = DataHelper.SafeGetValue(dr, "Amounts", string.Empty);
			var defaultAmount = DataHelper.SafeGetValue(dr, "DefaultAmount", 0d);
			var incrementSize =  DataHelper.SafeGetValue(dr, "IncrementSize", 0d);
			var useIncrement = DataHelper.SafeGetValue(dr, "UseIncrement", false);
			var inputFormat = DataHelper.SafeGetValue(dr, "AmountFormat", AmountInputFormat.AmountText);
			// A stored Undefined format is treated as text input.
			if (inputFormat == AmountInputFormat.Undefined)
				inputFormat = AmountInputFormat.AmountText;

			var nominals = DataHelper.SafeGetValue(dr, "NominalValues", string.Empty);
			var defaultNominal = DataHelper.SafeGetValue(dr, "DefaultNominalValue", 0d);
			var incrementNominal = DataHelper.SafeGetValue(dr, "NominalValueIncrementSize", 0d);
			var useIncrementNominal = DataHelper.SafeGetValue(dr, "NominalValueUseIncrement", false);

			var defaultCurrencyPerTick = DataHelper.SafeGetValue(dr, "DefaultCurrencyPerTick", 0d);
			var incrementCurrencyPerTick = DataHelper.SafeGetValue(dr, "CurrencyPerTickIncrementSize", 0d);
			var useIncrementCurrencyPerTick = DataHelper.SafeGetValue(dr, "CurrencyPerTickUseIncrement", false);

			double[] amountsDouble;
			// Text amount lists are capped at MaxDefaultAmountItems (10). Nominal value lists are
			// not capped.
			String2Double(amounts, out amountsDouble, MaxDefaultAmountItems);
			double[] nominaldoubles;
			String2Double(nominals, out nominaldoubles);

			// CurrencyPerTick has no list of values, only a default, an increment and a flag.
			var info = new Dictionary<AmountInputFormat, AmountSetupInfo>
			{
				{AmountInputFormat.AmountText, new AmountSetupInfo(amountsDouble, defaultAmount, incrementSize, useIncrement)},
				{AmountInputFormat.AmountValue, new AmountSetupInfo(nominaldoubles, defaultNominal, incrementNominal, useIncrementNominal) },
				{AmountInputFormat.AmountNominalValueMargin, new AmountSetupInfo(null, defaultCurrencyPerTick, incrementCurrencyPerTick, useIncrementCurrencyPerTick) },
			};

			return new AmountData(info, inputFormat);
		}

		static PriceDistanceData ConvertPriceDistanceDataRow(DataRow dr)
		{
			var entryDistance = DataHelper.SafeGetValue(dr, "EntryDistance", 0d);
			// Missing columns fall back to Points for entry, take profit and stop loss, and to
			// Ticks for stop limit and the trailing values.
			var entryDistanceFormat = DataHelper.SafeGetValue(dr, "EntryDistanceFormat", (int)DistanceFormat.Points);

			var takeProfitDistance = DataHelper.SafeGetValue(dr, "TakeProfitDistance", 0d);
			var takeProfitDistanceFormat = DataHelper.SafeGetValue(dr, "TakeProfitDistanceFormat", (int)DistanceFormat.Points);

			var stopLossDistance = DataHelper.SafeGetValue(dr, "StopLossDistance", 0d);
			var stopLossDistanceFormat = DataHelper.SafeGetValue(dr, "StopLossDistanceFormat", (int)DistanceFormat.Points);

			var stopLimitPriceDistance = DataHelper.SafeGetValue(dr, "StopLimitPriceDistance", 0d);
			var stopLimitPriceDistanceFormat = DataHelper.SafeGetValue(dr, "StopLimitPriceDistanceFormat", (int)DistanceFormat.Ticks);

			var trailingStepSize = DataHelper.SafeGetValue(dr, "TrailingStepSize", 0d);
			var trailingStepSizeFormat = DataHelper.SafeGetValue(dr, "TrailingStepSizeFormat", (int)DistanceFormat.Ticks);

			var trailingStopPriceThreshold = DataHelper.SafeGetValue(dr, "TrailingStopPriceThreshold", 0d);
			var trailingStopPriceThresholdFormat = DataHelper.SafeGetValue(dr, "TrailingStopPriceThresholdFormat", (int)DistanceFormat.Ticks);

			var defaultStopOrderType = DataHelper.SafeGetValue(dr, "DefaultStopOrderType", (int)OrderType.Undefined);
			var prefillOrders = DataHelper.SafeGetValue(dr, "PrefillRelatedOrdersForOrders", false);
			var prefillTrades = DataHelper.SafeGetValue(dr, "PrefillRelatedOrdersForTrades", false);
			// If slippage is missing, it defaults to 3.0 in Price format and is switched off.
			var slippageValue = DataHelper.SafeGetValue(dr, "MaxSlippage", 3.0);
			var slippageFormat = DataHelper.SafeGetValue(dr, "MaxSlippageFormat", (int)DistanceFormat.Price);
			var useMaxSlippage  = DataHelper.SafeGetValue(dr, "UseMaxSlippage", false);

			var item = new PriceDistanceData((DistanceFormat)entryDistanceFormat, entryDistance, (DistanceFormat)takeProfitDistanceFormat, takeProfitDistance,
				(DistanceFormat)stopLossDistanceFormat, stopLossDistance, (DistanceFormat)stopLimitPriceDistanceFormat, stopLimitPriceDistance,
				(DistanceFormat)trailingStepSizeFormat, trailingStepSize, (DistanceFormat)trailingStopPriceThresholdFormat, trailingStopPriceThreshold,
				(OrderType)defaultStopOrderType, prefillOrders, prefillTrades, (DistanceFormat)slippageFormat, slippageValue, useMaxSlippage);
			// The result is read only, so callers cannot change a value built from a shared row.
			item.MakeReadOnly();
			return item;
		}

		#region fields

		DataSet _dsDefaultData;
		readonly DataSet _dsClientData;
		ISettingsStore _settingsStoreService;
		string _defaultDataFileName = string.Empty;

		static class ColumnNames
		{
			public const string BaseCurrency = "BaseCurrency";
			public const string Uic = "UIC";
			public const string OptionRootId = "OptionRootId";
			public const string Exchange = "Exchange";
			public const string InstrumentType = "InstrumentType";

			public const string Amounts = "Amounts";
			public const string DefaultAmount = "DefaultAmount";
			public const string IncrementSize = "IncrementSize";
			public const string UseIncrement = "UseIncrement";

			public const string NominalValues = "NominalValues";
			public const string DefaultNominalValue = "DefaultNominalValue";
			public const string NominalValueIncrementSize = "NominalValueIncrementSize";
			public const string NominalValueUseIncrement = "NominalValueUseIncrement";

			public const string DefaultCurrencyPerTick = "DefaultCurrencyPerTick";
			public const string CurrencyPerTickIncrementSize = "CurrencyPerTickIncrementSize";
			public const string CurrencyPerTickUseIncrement = "CurrencyPerTickUseIncrement";

			public const string AmountFormat = "AmountFormat";
			public const string EntryDistance = "EntryDistance";
			public const string EntryDistanceFormat = "EntryDistanceFormat";
			public const string StopLimitPriceDistance = "StopLimitPriceDistance";
			public const string StopLimitPriceDistanceFormat = "StopLimitPriceDistanceFormat";
			public const string TrailingStepSize = "TrailingStepSize";
			public const string TrailingStepSizeFormat = "TrailingStepSizeFormat";
			public const string TrailingStopPriceThreshold = "TrailingStopPriceThreshold";
			public const string TrailingStopPriceThresholdFormat = "TrailingStopPriceThresholdFormat";
			public const string TakeProfitDistance = "TakeProfitDistance";
			public const string TakeProfitDistanceFormat = "TakeProfitDistanceFormat";
			public const string StopLossDistance = "StopLossDistance";
			public const string StopLossDistanceFormat = "StopLossDistanceFormat";
			public const string DefaultStopOrderType = "DefaultStopOrderType";

			public const string PrefillRelatedOrdersForOrders = "PrefillRelatedOrdersForOrders";
			public const string PrefillRelatedOrdersForTrades = "PrefillRelatedOrdersForTrades";
			public const string MaxSlippage = "MaxSlippage";
			public const string MaxSlippageFormat = "MaxSlippageFormat";
			public const string UseMaxSlippage = "UseMaxSlippage";
		}
		const string DataSet = "AmountData";
		/// <summary>
		/// This is the upper limit on the number of text amounts returned per record.
		/// </summary>
		const int MaxDefaultAmountItems = 10;
		const string InstrumentTable = "Instrument";
		const string BaseCurrencyTable = "BaseCurrencies";
		const string ExchangesTable = "Exchanges";
		const string InstrumentTypesTable = "InstrumentTypes";
		const string InstrumentTablePrice = "InstrumentPrice";

		/// <summary>
		/// These are flag masks over InstrumentTypes, tested with bitwise AND against an
		/// instrument's type.
		/// </summary>
		const InstrumentTypes FxTypes = InstrumentTypes.ForexOptionsAll;
		const InstrumentTypes StockCfdAndFxTypes = InstrumentTypes.Stock | InstrumentTypes.Cfd | FxTypes;
		const InstrumentTypes OptionTypes = InstrumentTypes.ContractOptionsAll;

		#endregion
	}
}
