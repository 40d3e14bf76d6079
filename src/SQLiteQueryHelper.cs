/*
 * Builds SQL text for SQLiteController from format templates and from each record's own query-part
 * properties, and holds the fixed schema and the table-clearing script. Table names come from the
 * record type's name, with DBDateItem mapped to DBDataItem. Values are written into the text
 * instead of bound as parameters, so each record class must quote and escape its own values. The
 * insert template appends a last_insert_rowid select, so one command both writes the row and
 * returns its new OID.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class SQLiteQueryHelper : MonoBehaviour
{
    /// <summary>
    /// {0} is the column list and {1} the table; SELECT_COUNT wraps the same column list in
    /// count().
    /// </summary>
    const string SELECT = "SELECT {0} FROM {1}";
    const string SELECT_COUNT = "SELECT count({0}) FROM {1}";
    const string DELETE = "DELETE FROM {0} WHERE {1} = {2}";
    /// <summary>
    /// Arguments come in the order table, OID, SET list, which is why {2} appears before {1} in the
    /// text.
    /// </summary>
    const string UPDATE = "UPDATE {0} set {2} where OID = {1}";
    /// <summary>
    /// Two statements in one command; the trailing select lets ExecuteScalar return the id of the
    /// inserted row as an int.
    /// </summary>
    const string INSERT = "INSERT into {0} ({1}) VALUES ({2});SELECT CAST(last_insert_rowid() AS int)";
	
	/// <summary>
	/// Inside count() this gives count(* ), which counts all rows.
	/// </summary>
	const string ALL = "* ";
	const string ID_PROP = "OID";

	/// <summary>
	/// Empties each listed table in one multi-statement command; for AUTOINCREMENT tables the
	/// stored sequence is kept, so new OIDs continue upward.
	/// </summary>
	public const string DROP_TABLES = "DELETE FROM DBAchievementData;DELETE FROM DBDataBox;DELETE FROM DBDataEnemy;DELETE FROM DBDataItem;DELETE FROM DBDataKey;DELETE FROM DBDataStone;DELETE FROM DBDataUseableItem;DELETE FROM DBDataUBlock;DELETE FROM DBParametrData;DELETE FROM DBDataTunnel";
    /// <summary>
    /// With IF NOT EXISTS on every statement, running the array again on an existing file changes
    /// nothing; the column order here sets the ordinals that Fill overrides read.
    /// </summary>
    public static string[] CREATE_TABLES =
        {
            "CREATE TABLE IF NOT EXISTS [DBAchievementData] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[AchievementGuid] TEXT  NULL,[CurrentStageIndex] INTEGER  NULL,[Progress] FLOAT  NULL,[Status] INTEGER  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataBox] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Guid] TEXT  NULL,[IsClosed] BOOLEAN  NULL,[Type] INTEGER  NULL,[InGround] BOOLEAN  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataEnemy] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[State] INTEGER  NULL,[StartPositionX] FLOAT  NULL,[StartPositionY] FLOAT  NULL,[FloatValue] FLOAT  NULL,[Type] INTEGER  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataItem] ([OID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,[Level] INTEGER DEFAULT '0' NOT NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Guid] TEXT  NULL,[ItemType] INTEGER  NULL,[State] INTEGER  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataKey] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Guid] TEXT  NULL)",
            "CREATE TABLE IF NOT EXISTS [DBDataStone] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Circle] BOOLEAN  NULL,[Sprite] TEXT  NULL,[IsAdmin] BOOLEAN  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataUseableItem] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Guid] TEXT  NULL,[Type] INTEGER  NULL,[BoolValue] BOOLEAN  NULL,[IntValue] INTEGER  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBParametrData] ([OID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,[Level] INTEGER  NULL,[ParamID] INTEGER  NOT NULL,[FloatValue] FLOAT  NULL,[DateTimeValue] TEXT  NULL,[StringValue] TEXT  NULL,[IntValue] INTEGER  NULL,[BoolValue] BOOLEAN  NULL,[ObjectValue] TEXT  NULL,[ObjectValueType] TEXT  NULL);",
            "CREATE TABLE IF NOT EXISTS [DBDataUBlock] ([OID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,[Level] INTEGER  NULL,[PositionX] INTEGER  NULL,[PositionY] INTEGER  NULL,[IsDigable] BOOLEAN  NULL,[BlockType] INTEGER  NULL,[Flags] TEXT  NULL,[RndSprites] TEXT  NULL)",
            "CREATE TABLE IF NOT EXISTS [DBDataTunnel] ([OID] INTEGER  NOT NULL PRIMARY KEY,[Level] INTEGER  NULL,[Type] INTEGER  NULL,[PositionX] FLOAT  NULL,[PositionY] FLOAT  NULL,[Class] INTEGER  NULL,[ByedTypes] TEXT  NULL)"     
        };

	public static string BuildGetAllObjectsQuery<T>()
	{
		return string.Format(SELECT, ALL, GetTableName<T>());
	}
	
	public static string BuildGetAnyObjectsQuery<T>()
	{
		return string.Format(SELECT_COUNT, ALL, GetTableName<T>());
	}

	/// <summary>
	/// Table names equal class names, so renaming a record class points it at a different table;
	/// DBDateItem is the one name mapped by hand.
	/// </summary>
	private static string GetTableName<T>()
	{
		if (typeof(T) == typeof(DBDateItem))
			return "DBDataItem";
		return typeof(T).Name;
	}
	
	public static string BuildUpdateQuery<T>(T o) where T : DBDataAbstract
	{
		// The record supplies its own SET clause, already formatted and escaped.
		return string.Format(UPDATE, GetTableName<T>(), o.OID, o.UpdateParamsStringQueryPart);
	}
	
	public static string BuildInsertQuery<T>(T o) where T : DBDataAbstract
	{
		return string.Format(INSERT, GetTableName<T>(), o.ParamsListStringQueryPart, o.ParamsFillListStringQueryPart);
	}

	public static string GetTableName(object o)
	{
		if (o.GetType() == typeof(DBDateItem))
			return "DBDataItem";
		return o.GetType().Name;
	}

	public static string BuildDeleteObjectQuery(object o)
	{
		// The as-cast gives null for an object that is not a DBDataAbstract, so reading OID throws
		// and the caller's catch logs it.
		return string.Format(DELETE, GetTableName(o), ID_PROP, (o as DBDataAbstract).OID);
	}
}
