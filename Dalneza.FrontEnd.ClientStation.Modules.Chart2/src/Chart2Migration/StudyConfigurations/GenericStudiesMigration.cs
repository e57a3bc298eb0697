/*
 * Converts the saved settings of legacy chart studies into new study configuration state, with one
 * class per study identifier. Classes deriving from PeriodicStudyConfiguration<int> only pass the
 * base a study id, a PeriodPropertyMetadata built from the period property id, the legacy key
 * "_period" and three numbers, and a part name. The other classes override ConfigureStudy. They
 * read values from settings.BaseInfo and settings.DrawingInfo, resolve source fields against
 * parentState through StudyMigrationHelper, and fill state.Configuration and
 * state.DisplaySeriesPartConfigurations. Each override first replaces state.Configuration with a
 * new StudyConfigurationState, so every later assignment lands on that fresh object.
 */
using DravaRia.Analysis.Metadata;
using DravaRia.Analysis.Metadata.PIV;
using DravaRia.Common;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.DataManager;
using static Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Settings;
using System.Collections.Generic;
using System.Windows.Media;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{	
	#region RNG

	/// <summary>
	/// Builds the RNG study mostly from fixed values; only the line width and the offset come from
	/// the legacy settings.
	/// </summary>
	internal class RNGConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("RNG");
			var metadata = new RNG();
			var properties = new List<StudyPropertyNameValue>();
			// Period 10 and EMAPeriod 1 are written as constants, so whatever period the legacy
			// study had is not carried over.
			properties.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, 10));
			properties.Add(new StudyPropertyNameValue("EMAPeriod", 1));
			state.Configuration.PropertyValues = properties.ToArray();

			var fields = new List<StudyFieldNameValue>();
			// The close, high and low inputs are bound directly to the standard field names
			// instead of being resolved through parentState, unlike most studies here.
			fields.Add(new StudyFieldNameValue(StudyBase.CloseSourceField, FieldNames.Close));
			fields.Add(new StudyFieldNameValue(StudyBase.HighSourceField, FieldNames.High));
			fields.Add(new StudyFieldNameValue(StudyBase.LowSourceField, FieldNames.Low));
			state.Configuration.SourceFields = fields.ToArray();

			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "RNG");
			// This list replaces the part configurations assigned on the line above, so the stored
			// result is the single line built here.
			var pathStyles = new List<DisplaySeriesPartConfigurationState>();
			// The colour is fixed to black; only the width is read, from the legacy "_weight"
			// drawing entry.
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("RNG", Colors.Black, settings.DrawingInfo["_weight"].AsInt32()));
			state.DisplaySeriesPartConfigurations = pathStyles.ToArray();

			// A fresh RNG metadata instance supplies the LineValues that become the fixed
			// horizontal lines.
			state.Configuration.FixedValueLines = StudyMigrationHelper.CreateFixedLinesFromMetadata(metadata.Metadata.LineValues);
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}

	#region SMA

	/// <summary>
	/// Passes the period property id, legacy key "_period" and the values 10, 1 and 1024 to the
	/// shared periodic-study migration.
	/// </summary>
	internal class SMAConfiguration : PeriodicStudyConfiguration<int> {
		public SMAConfiguration() : base("SMA", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "SMA") {
		}
	}
	#endregion

	#region MEMA

	/// <summary>
	/// Same period metadata as SMA, under the MEMA study id and part name.
	/// </summary>
	internal class MEMAConfiguration : PeriodicStudyConfiguration<int> {
		public MEMAConfiguration() : base("MEMA", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "MEMA") {
		}
	}
	#endregion

	#region MFI

	/// <summary>
	/// Reuses the source-field mapping inherited from ADConfiguration and adds a period property
	/// read by the shared helper.
	/// </summary>
	internal class MFIConfiguration : ADConfiguration {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("MFI");
			state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
			// CreateADSourceFields receives parentState so the inherited mapping can resolve the
			// legacy fields against the parent series.
			state.Configuration.SourceFields = CreateADSourceFields(settings, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "MFI");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region MJR

	internal class MJRConfiguration : PeriodicStudyConfiguration<int> {
		/// <summary>
		/// Unlike the other periodic studies in this file, MJR passes the values 14 and 2 where the
		/// others pass 10 and 1.
		/// </summary>
		public MJRConfiguration() : base("MJR", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 14, 2, 1024), "MJR") {
		}
	}
	#endregion

	#region MKB

	/// <summary>
	/// MKB carries no study properties; only close, high and low sources, one line part and the
	/// offset are migrated.
	/// </summary>
	internal class MKBConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("MKB");
			var properties = new List<StudyPropertyNameValue>();
			// The list is never filled, so PropertyValues becomes an empty array rather than null.
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "MKB");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region MMA

	/// <summary>
	/// Same period metadata as SMA, under the MMA study id and part name.
	/// </summary>
	internal class MMAConfiguration : PeriodicStudyConfiguration<int> {
		public MMAConfiguration() : base("MMA", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "MMA") {
		}
	}
	#endregion

	#region MOM

	/// <summary>
	/// Same period metadata as SMA, under the MOM study id and part name.
	/// </summary>
	internal class MOMConfiguration : PeriodicStudyConfiguration<int> {
		public MOMConfiguration() : base("MOM", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "MOM") {
		}
	}
	#endregion

	#region OBV

	/// <summary>
	/// OBV has no properties and takes exactly two inputs: a close-type field resolved from the
	/// legacy source and the fixed volume field.
	/// </summary>
	internal class OBVConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("OBV");
			state.Configuration.PropertyValues = new StudyPropertyNameValue[0];
			var fields = new List<StudyFieldNameValue>();
			// Only the first legacy source field is used, so settings.SourceFields must contain at
			// least one entry. CreateField chooses among FieldNames.CloseFields with the help of
			// parentState.
			fields.Add(StudyMigrationHelper.CreateField(FieldNames.Close, FieldNames.CloseFields, settings.SourceFields[0], parentState));
			fields.Add(new StudyFieldNameValue(StudyBase.VolumeSourceField, FieldNames.Volume));
			state.Configuration.SourceFields = fields.ToArray();
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "OBV");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}

	#endregion

	#region OSC

	/// <summary>
	/// Maps the legacy "_longPeriod" and "_shortPeriod" base settings one-to-one onto the
	/// LongPeriod and ShortPeriod properties.
	/// </summary>
	internal class OSCConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("OSC");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue("LongPeriod", settings.BaseInfo["_longPeriod"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("ShortPeriod", settings.BaseInfo["_shortPeriod"].AsInt32()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "OSC");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region PCH

	/// <summary>
	/// PCH takes its period from the shared helper, high and low sources, and draws as a band
	/// rather than a line.
	/// </summary>
	internal class PCHConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("PCH");
			state.Configuration.PropertyValues = StudyMigrationHelper.CreateStudyPropertiesWithPeriod(settings);
			state.Configuration.SourceFields = StudyMigrationHelper.CreateHLSourceFields(true, settings.SourceFields, parentState);

			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateBandPartConfiguration(settings, "PCH");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region PIV

	/// <summary>
	/// Pivot points store only a timescale property. The seven output lines each get a named part
	/// that shares the single "_weight" width.
	/// </summary>
	internal class PIVConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("PIV");
			var properties = new List<StudyPropertyNameValue>();
			// The legacy setting holds the timescale in minutes; it is converted to the
			// PivotTimescale enum and stored as that enum's integer value.
			PivotTimescale pivotTimescale = MinuitesToPivotTimescale(settings.BaseInfo["_timescale"].AsInt32());
			properties.Add(new StudyPropertyNameValue("PivotTimescale", (int)pivotTimescale));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

			// Five legacy colours feed seven lines. ResistanceThree and ResistanceTwo share
			// "_firstLineColor", and SupportTwo and SupportThree share "_fifthLineColor".
			var pathStyles = new List<DisplaySeriesPartConfigurationState>();
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("ResistanceThree", settings.DrawingInfo["_firstLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("ResistanceTwo", settings.DrawingInfo["_firstLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("ResistanceOne", settings.DrawingInfo["_secondLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("Pivot", settings.DrawingInfo["_thirdLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("SupportOne", settings.DrawingInfo["_fourthLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("SupportTwo", settings.DrawingInfo["_fifthLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("SupportThree", settings.DrawingInfo["_fifthLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			// No Offset or FixedValueLines are assigned for this study, so those parts of the
			// configuration keep whatever StudyConfigurationState sets by default.
			state.DisplaySeriesPartConfigurations = pathStyles.ToArray();
		}

		/// <summary>
		/// Compares the stored minutes against each TimePeriod's AsMinutes value in order, from one
		/// minute up to monthly, and returns the matching PivotTimescale on the first equality. A
		/// value that matches none of the eleven periods falls through to Daily. Daily is therefore
		/// both an exact match and the default.
		/// </summary>
		private static PivotTimescale MinuitesToPivotTimescale(int minutes) {
			if (minutes == TimePeriod.OneMinute.AsMinutes()) {

				return PivotTimescale.OneMinute;
			}

			if (minutes == TimePeriod.FiveMinutes.AsMinutes()) {

				return PivotTimescale.FiveMinutes;
			}

			if (minutes == TimePeriod.TenMinutes.AsMinutes()) {

				return PivotTimescale.TenMinutes;
			}

			if (minutes == TimePeriod.FifteenMinutes.AsMinutes()) {

				return PivotTimescale.FifteenMinutes;
			}

			if (minutes == TimePeriod.ThirtyMinutes.AsMinutes()) {

				return PivotTimescale.ThirtyMinutes;
			}

			if (minutes == TimePeriod.OneHour.AsMinutes()) {

				return PivotTimescale.OneHour;
			}

			if (minutes == TimePeriod.FourHours.AsMinutes()) {

				return PivotTimescale.FourHours;
			}

			if (minutes == TimePeriod.EightHours.AsMinutes()) {

				return PivotTimescale.EightHours;
			}

			if (minutes == TimePeriod.Daily.AsMinutes()) {

				return PivotTimescale.Daily;
			}

			if (minutes == TimePeriod.Weekly.AsMinutes()) {

				return PivotTimescale.Weekly;
			}

			if (minutes == TimePeriod.Monthly.AsMinutes()) {

				return PivotTimescale.Monthly;
			}

			// Fallback for any minute count that has no matching TimePeriod.
			return PivotTimescale.Daily;
		}
	}
	#endregion

	#region POSC

	/// <summary>
	/// Maps "_fastPeriod" to LongPeriod and "_slowPeriod" to ShortPeriod, then uses the default
	/// source field and a single line part.
	/// </summary>
	internal class POSCConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("POSC");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue("LongPeriod", settings.BaseInfo["_fastPeriod"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("ShortPeriod", settings.BaseInfo["_slowPeriod"].AsInt32()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "POSC");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region PSAR

	/// <summary>
	/// Parabolic SAR reads its three acceleration values as doubles and is drawn as points rather
	/// than a line.
	/// </summary>
	internal class PSARConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("PSAR");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue("AccelerationStart", settings.BaseInfo["_startFactor"].AsDouble()));
			properties.Add(new StudyPropertyNameValue("AccelerationStep", settings.BaseInfo["_accelerationStep"].AsDouble()));
			properties.Add(new StudyPropertyNameValue("AccelerationLimit", settings.BaseInfo["_accelerationLimit"].AsDouble()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

			var partStyles = new List<DisplaySeriesPartConfigurationState>();
			// The point part takes its colour from "_mainColor" and its size from "_weight".
			partStyles.Add(StateMigrationHelpers.ConfigurePointSeries("PSAR", settings.DrawingInfo["_mainColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));

			state.DisplaySeriesPartConfigurations = partStyles.ToArray();

			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region RAVI

	/// <summary>
	/// Uses the same fast/slow-to-long/short property mapping as POSC, with its own study id and
	/// part name.
	/// </summary>
	internal class RAVIConfiguration : StudyConfigurationFactory {

		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("RAVI");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue("LongPeriod", settings.BaseInfo["_fastPeriod"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("ShortPeriod", settings.BaseInfo["_slowPeriod"].AsInt32()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "RAVI");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region RMI

	/// <summary>
	/// Migrates both the period and the "_shift" setting, then attaches the horizontal reference
	/// lines defined by the RMI metadata.
	/// </summary>
	internal class RMIConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("RMI");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("Shift", settings.BaseInfo["_shift"].AsInt32()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "RMI");
			// A new RMI instance is created only to read its metadata LineValues for the fixed
			// lines.
			var values = new RMI().Metadata.LineValues;
			state.Configuration.FixedValueLines = StudyMigrationHelper.CreateFixedLinesFromMetadata(values);
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region ROC

	internal class ROCConfiguration : PeriodicStudyConfiguration<int> {
		public ROCConfiguration() : base("ROC", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "ROC") {
		}
	}
	#endregion

	#region ROS

	/// <summary>
	/// ROS reads its period from "_ratioPeriod", uses open, close, high and low sources, and draws
	/// two lines, ARatio and BRatio.
	/// </summary>
	internal class ROSConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("ROS");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_ratioPeriod"].AsInt32()));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateOCHLSourceFields(true, settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.Create2LinesPartConfiguration(settings, "ARatio", "BRatio");
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}

	#endregion

	#region RSI

	/// <summary>
	/// RSI migrates the period and a calculation-method flag, then adds the fixed reference lines
	/// from the RSI metadata.
	/// </summary>
	internal class RSIConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("RSI");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue(PeriodicStudyMetadataBase.PeriodPropertyId, settings.BaseInfo["_period"].AsInt32()));
			// A true "_isWilder" setting becomes method 0, and false becomes 1.
			properties.Add(new StudyPropertyNameValue("CalculationMethod", settings.BaseInfo["_isWilder"].AsBoolean() ? 0 : 1));
			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateDefaultSourceField(settings.SourceFields, parentState);
			state.DisplaySeriesPartConfigurations = StudyMigrationHelper.CreateLinePartConfiguration(settings, "RSI");
			var values = new RSI().Metadata.LineValues;
			state.Configuration.FixedValueLines = StudyMigrationHelper.CreateFixedLinesFromMetadata(values);
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region RSL

	internal class RSLConfiguration : PeriodicStudyConfiguration<int> {
		public RSLConfiguration() : base("RSL", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "RSL") {
		}
	}
	#endregion

	#region STB

	/// <summary>
	/// STB combines an SMA period, an ATR period and a double coefficient, and draws one line plus
	/// one two-colour band.
	/// </summary>
	internal class STBConfiguration : StudyConfigurationFactory {
		public override void ConfigureStudy(ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState) {
			state.Configuration = new StudyConfigurationState("STB");
			var properties = new List<StudyPropertyNameValue>();
			properties.Add(new StudyPropertyNameValue("SMAPeriod", settings.BaseInfo["_maPeriod"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("ATRPeriod", settings.BaseInfo["_atrPeriod"].AsInt32()));
			properties.Add(new StudyPropertyNameValue("Coefficient", settings.BaseInfo["_cf"].AsDouble()));
			// The ATR calculation method is always written as 1; no legacy setting is read for it.
			properties.Add(new StudyPropertyNameValue("ATRCalculationMethod", 1));

			state.Configuration.PropertyValues = properties.ToArray();
			state.Configuration.SourceFields = StudyMigrationHelper.CreateCHLSourceFields(true, settings.SourceFields, parentState);

			var pathStyles = new List<DisplaySeriesPartConfigurationState>();
			// The centre line uses "_thirdLineColor", while the band below takes "_firstLineColor"
			// and "_secondLineColor" for its two sides. All parts share the "_weight" width.
			pathStyles.Add(StateMigrationHelpers.ConfigureLineSeries("STB Band", settings.DrawingInfo["_thirdLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			pathStyles.Add(StateMigrationHelpers.ConfigureBandSeries("STB Up/Down", settings.DrawingInfo["_firstLineColor"].ConvertColor(), settings.DrawingInfo["_secondLineColor"].ConvertColor(), settings.DrawingInfo["_weight"].AsInt32()));
			state.DisplaySeriesPartConfigurations = pathStyles.ToArray();
			state.Configuration.Offset = StudyMigrationHelper.GetOffset(settings);
		}
	}
	#endregion

	#region STDEV

	/// <summary>
	/// Same period metadata as SMA, under the STDEV study id and part name.
	/// </summary>
	internal class STDEVConfiguration : PeriodicStudyConfiguration<int> {
		public STDEVConfiguration() : base("STDEV", new PeriodPropertyMetadata<int>(PeriodicStudyMetadataBase.PeriodPropertyId, "_period", 10, 1, 1024), "STDEV") {
		}
	}
	#endregion
	#endregion
}
