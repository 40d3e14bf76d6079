/*
 * Holds one stored parameter row, keyed by paramid and tagged with LevelController.currentLevel
 * when constructed, with typed slots for a float, date, string, int, bool and an arbitrary object.
 * Fill reads a SQLite row back by column position, and the query-part properties turn the fields
 * into SQL text for the update and insert statements built elsewhere. The object slot is stored as
 * text: DBController serializes it using the type name kept beside it, and the same name is
 * resolved on load to deserialize it. Dates pass through SerializedDate as a quoted, fixed-format
 * string.
 */
using Mono.Data.Sqlite;
using Sqo.Attributes;
using System;
using System.Globalization;
using System.Data;
using System.Text;
using UnityEngine;

[Serializable]
public class DBParametrData : DBDataAbstract
{
    [IndexAttribute]
    public int paramid;

    public float FloatValue;
    public DateTime DateTimeValue;
    [TextAttribute]
    public string StringValue;
    public int IntValue;
    public bool BoolValue;

    public object ObjectValue;
    [IgnoreAttribute]
    public string ObjectValueType;

    public DBParametrData(int paramid)
        : base(LevelController.currentLevel)
    {
        this.paramid = paramid;
    }

    public DBParametrData()
        : base(LevelController.currentLevel)
    {

    }

    public void SetObjectContinedObject(object o, string type){
        if (o == null)
        {
            this.ObjectValue = null;
            this.ObjectValueType = null;
        }
        ObjectValue = o;
        ObjectValueType = type;
    }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);
        // Ordinals follow the CREATE TABLE order for DBParametrData, where ParamID is column 2 and
        // ObjectValueType column 9.
        paramid = reader.GetInt32(2);
        FloatValue = reader.GetFloat(3);
        // The setter parses the column text back into DateTimeValue; the stored text has no
        // quotes, because the quotes the getter adds act as SQL literal delimiters on write.
        SerializedDate = reader.GetString(4);
        StringValue = reader.GetString(5);
        IntValue = reader.GetInt32(6);
        BoolValue = reader.GetBoolean(7);
        var value = reader[8] as string;
        ObjectValueType = reader.GetString(9);
        // The object is rebuilt only when both the serialized text and its type name are
        // non-empty; otherwise ObjectValue keeps whatever it held.
        if (reader[8] != null)
            if (!string.IsNullOrEmpty(ObjectValueType) && !string.IsNullOrEmpty(reader.GetString(8)))
                ObjectValue = DBController.DeserializeObject(reader.GetString(8), Type.GetType(ObjectValueType));
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        // Format argument 0 is level, and arguments 1 to 8 follow the fields in this order; the
        // single-quoted slots receive text that EscapeSql has already processed.
        get { return base.ReadyToFillParamsStringQueryPart + "ParamID = {1}, FloatValue = {2}, DateTimeValue = {3}, StringValue = '{4}', IntValue = {5}, BoolValue = {6}, ObjectValue = '{7}',ObjectValueType = '{8}'"; }
    }

    /// <summary>
    /// The getter wraps the date in single quotes so it can go straight into SQL; the setter
    /// expects the unquoted text read back from the column.
    /// </summary>
    [IgnoreAttribute]
    public string SerializedDate { get { return "'" + DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss") + "'"; } set { DateTimeValue = DateTime.Parse(value); } }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // Invariant culture keeps FloatValue's decimal separator a dot whatever the device
            // locale, and the bool becomes 1 or 0 for the BOOLEAN column.
            return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, paramid, FloatValue, SerializedDate, EscapeSql(StringValue), IntValue, BoolValue ? 1 : 0, ObjectValue == null || ObjectValueType == null ? null : EscapeSql(DBController.SerializeObject(ObjectValue, Type.GetType(ObjectValueType))), ObjectValueType);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get { return base.ParamsListStringQueryPart + " ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, ObjectValue,ObjectValueType"; }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            // StringValue is quoted here rather than in the template, while the object and type
            // slots are quoted by the template, so a null object is written as two empty quotes.
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, {4}, {5}, '{6}', '{7}'", paramid, FloatValue, SerializedDate, "'" + EscapeSql(StringValue) + "'", IntValue, BoolValue ? 1 : 0, ObjectValue == null || ObjectValueType == null ? null : EscapeSql(DBController.SerializeObject(ObjectValue, Type.GetType(ObjectValueType))), ObjectValueType);
        }
    }

    /// <summary>
    /// Doubling each single quote embeds it in a quoted SQL literal, so it's becomes it''s; a null
    /// stays null and formats as empty text.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

}
