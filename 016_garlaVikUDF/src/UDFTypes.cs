using System;

namespace garlaVik.UDF
{
	/// <summary>
	/// Kinds of modules that fields can be loaded for.
	/// </summary>
	public enum ModuleTypes
	{
		UNKNOWN = 0,
		FACT = 1,
		DIMENSION = 2,
		NOT_IMPLEMENTED = 3
	}

	/// <summary>
	/// Numeric values are stored in the XRUDF AttributeType column, so they must not change.
	/// </summary>
	public enum MetaAttributeTypes
	{
		UNKNOWN = -1,
		DIMENSION_ATTRIBUTE = 0,
		FACT_LIGHT_DIMENSION = 1,
		FACT_MEASURE = 2
	}

	public enum UDFAttributeTypes
	{
		UNKNOWN = 0,
		PROGRAM_SELECTED_DIMENSION_ATTRIBUTE = 1,
		PROGRAM_SELECTED_FACT_LIGHT_DIMENSION = 2,
		PROGRAM_SELECTED_FACT_DIMENSION = 3,
		PROGRAM_SELECTED_FACT_MEASURE = 4,
		USER_SELECTED_FACT_LIGHT_DIMENSION = 5,
		USER_SELECTED_FACT_DIMENSION = 6,
		USER_SELECTED_FACT_MEASURE = 7,
		USER_SELECTED_UNDESCIDED = 8
	}

	/// <summary>
	/// Field data type as seen by the UDF layer; TEXT is a memo field, mapped to VARCHAR in meta
	/// data.
	/// </summary>
	public enum UDFDataTypes
	{
		UNKNOWN = 0,
		VARCHAR = 1,
		DATETIME = 2,
		DOUBLE = 3,
		TEXT = 4,
		BINARY = 5
	}

	/// <summary>
	/// Edit state of a field row, used to decide whether to add, change or remove the record when
	/// saving.
	/// </summary>
	public enum UDFEditTypes
	{
		UNKNOWN = 0,
		UNALTERED = 1,
		ALTERED = 2,
		DELETED = 3,
		ADDED = 4
	}

	/// Delegate for database updated event.
	public delegate void DatabaseUpdatedEventHandler();
	/// Delegate for saving meta data event.
	public delegate void SavingMetaDataEventHandler();
	/// Delegate for finished loading event.
	public delegate void FinishedLoadingUdfsForModuleEventHandler(string moduleName);
	/// Delegate for udfs saved event.
	public delegate void UdfsSavedEventHandler(int noOfUdfsSaved);
	/// Delegate for udfs loaded event.
	public delegate void UdfsLoadedEventHandler(int noOfUdfsLoaded);
	/// Delegate for starting to save udfs event.
	public delegate void StartingToSaveUdfsEventHandler(int noOfUdfsToSave, int noOfViewsToClear);
	/// Delegate for starting to load udfs event.
	public delegate void StartingToLoadUdfsEventHandler(int noOfModulesToLoad);
}
